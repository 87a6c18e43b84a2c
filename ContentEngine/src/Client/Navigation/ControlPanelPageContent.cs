/*
 * Empty content type that identifies the control panel page to navigation.
 */
using ContentEngine.Services.Navigation;

namespace Client.Navigation
{
	public class ControlPanelPageContent : PageContent
	{
	}
}
