/*
 * Control panel page arguments carry no values: ApplyArgs reads nothing and ToArgs returns null.
 */
using ContentEngine.App;
using ContentEngine.Services.Navigation;
using System.Collections.Generic;

namespace Client.Navigation
{
	public class ControlPanelPageArgs : PageArgs
	{

		protected override void ApplyArgs(Dictionary<string, string> args)
		{
		}

		protected override Dictionary<string, string> ToArgs()
		{
			return null;
		}
	}
}
