/*
 * Navigation provider for the page with ID "ControlPanelPage". It accepts any arguments and builds
 * a page named "Control Panel" with empty content on the modal flow layer. Arguments of another
 * type reach the page request as null through the as cast.
 */
using System;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services;
using ContentEngine.Services.Navigation;
using Client.Navigation;

namespace Client.Navigation
{
	public class ControlPanelPageProvider : BaseProvider
	{
		public override string ID
		{
			get { return "ControlPanelPage"; }
		}

		public ControlPanelPageProvider(IRepo<IPoco, Guid> repo) : base(repo) { }

		public override Type GetPageArgsType()
		{
			return typeof(ControlPanelPageArgs);
		}

		public override bool ValidateArgs(PageArgs args)
		{
			return true;
		}

		public override NavigationPage GetPage(PageArgs args)
		{
			var a = args as ControlPanelPageArgs;

			return new NavigationPage()
			{
				Request = new PageRequest(ID, a),
				Name = "Control Panel",
				Content = new ControlPanelPageContent(),
				Context = new PageContext((int)FlowLayers.Modals, null)
			};
		}
	}

}
