/*
 * Defines the idle page, which needs no arguments: its args serialize to an empty dictionary and
 * always validate. Its page sits on the content layer and lists a VideoPage request as downstream.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Navigation;
using Client.Data;

namespace Client.Navigation
{
    public class IdlePageArgs : PageArgs
    {
        protected override void ApplyArgs(Dictionary<string, string> args)
        {
            
        }

        protected override Dictionary<string, string> ToArgs()
        {
            return new Dictionary<string, string>();
        }
    }

    public class IdlePageContent : PageContent
    {

    }

    public class IdlePageState : PageState
    {
        
    }

    public class IdlePageProvider : BaseProvider
    {
        public IdlePageProvider(IRepo<IPoco, Guid> repo) : base(repo) { }

        public override string ID
        {
            get { return "IdlePage"; }
        }

        public override Type GetPageArgsType()
        {
            return typeof(IdlePageArgs);
        }

        /// <summary>
        /// Because null is accepted here, NavigationMap adds this provider to the root pages.
        /// </summary>
        public override bool ValidateArgs(PageArgs args)
        {
            var typedArgs = (IdlePageArgs)args;
            return true;
        }

        public override NavigationPage GetPage(PageArgs args)
        {
            var typedArgs = (IdlePageArgs)args;

            var page = new NavigationPage();
            page.Request = new PageRequest(ID, typedArgs);
            page.Name = "Idle";
            page.Content = new IdlePageContent();
            page.Context = new PageContext((int)FlowLayers.Content, null);
            // The VideoPage request is built with fresh, empty VideoPageArgs. VideoPageProvider in
            // turn names IdlePage in its own context, which ties the two pages together.
            page.Context.DownstreamPages.Add(new PageRequest("VideoPage", new VideoPageArgs()));

            return page;

        }
    }
}
