/*
 * Empty state type for the control panel page.
 */
using ContentEngine.Services.Navigation;

namespace Client.Navigation
{
	public class ControlPanelPageState : PageState
	{
	}
}
