using ContentEngine.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace ContentEngine.Services.Navigation
{
    public abstract class BaseProvider : IPageProvider
    {
        public IRepo<IPoco, Guid> repo;

        //identifies this provider.
        public abstract String ID { get; }

        public abstract bool ValidateArgs(PageArgs args);

        public abstract NavigationPage GetPage(PageArgs args);

        public abstract Type GetPageArgsType();

        public BaseProvider(IRepo<IPoco, Guid> repo){
            this.repo = repo;
        }
    }


    //A container for the output.
    public class NavigationPage
    {
        public string Name;
        public PageRequest Request;
        public PageContent Content;
        public PageContext Context;
    }

    //provides an extensible mechanism for passing page arguments
    public abstract class PageArgs
    {
        protected abstract Dictionary<string, string> ToArgs();
        protected abstract void ApplyArgs(Dictionary<string, string> args);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            var args = this.ToArgs();
            if (args != null)
            {
                foreach (var kv in this.ToArgs())
                {
                    if (sb.Length > 0) { sb.Append(","); }
                    sb.AppendFormat("{0}={1}", kv.Key, kv.Value);
                }
            }
            return sb.ToString();
        }
        public void ApplyString(string argsString)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            string[] toks = argsString.Split(',');
            for (int i = 0; i < toks.Length; i++)
            {
                string[] keyVal = toks[i].Split('=');
                if (keyVal.Length < 2)
                    continue;
                args.Add(keyVal[0], keyVal[1]);
            }
            this.ApplyArgs(args);
        }
    }

    //the content of the page to be displayed
    //subclass as needed to pump stuff out
    //sometimes it could be as simple as a string, 
    //but other times maybe more of a container.
    //up to you 
    //should be serializable if you want to push it back with the PageState
    public abstract class PageContent
    {
    }


    //Requests a page.  Essentially just a page type and the associated args to make it.
    //can be made from strings
    public class PageRequest
    {
        public string PageType;
        public PageArgs Args;

        public PageRequest(string pageType, PageArgs args)
        {
            this.PageType = pageType;
            this.Args = args;
        }

        public override string ToString()
        {
            if (this.Args != null)
            {
                return string.Format("{0}?{1}", this.PageType, this.Args.ToString());
            }else{
                return PageType;
            }
        }

        public static PageRequest FromString(INavigationMap map, string requestString)
        {
            string pageType = null;
            PageArgs args = null;
            string[] toks = requestString.Split('?');

            if (toks.Length >= 1 && toks.Length <= 2)
            {
                pageType = toks[0];

                if (toks.Length == 2)
                {
                    Type pageArgType = map.GetPageArgsType(pageType);
                    if (pageArgType != null)
                    {
                        args = (PageArgs)Activator.CreateInstance(pageArgType, false);
                        args.ApplyString(toks[1]);
                    }
                }
            }
            return new PageRequest(pageType, args);
        }
    }


    //provides some optional context to recreate the page
    //a group of pages are considered to be in a navigation sequence (or flow)
    public class PageContext
    {
        //layer/depth in the flow. unitless.
        // represents absolute position from root of flow and may not be sequential across generated pages
        public int FlowLayer;

        //one or several pages before this that will lead to this point
        public PageRequest UpstreamPages;

        //descendents of this page
        //does not need to be filled in, but can be used to suggest likely next requests 
        public List<PageRequest> DownstreamPages;

        public PageContext(int flowLayer, PageRequest upstreamPage)
        {
            this.FlowLayer = flowLayer;
            this.UpstreamPages = upstreamPage;
            this.DownstreamPages = new List<PageRequest>();
        }
    }


    public class ProviderNavigationMap : INavigationMap
    {
        protected Dictionary<string, IPageProvider> Providers;

        public ProviderNavigationMap()
        {
            Providers = new Dictionary<string, IPageProvider>();
            RootPages = new List<PageRequest>();
        }

        public List<PageRequest> RootPages { get; private set; }
        private IPageProvider GetProvider(string pageType)
        {
            if (Providers.ContainsKey(pageType))
            {
                return Providers[pageType];
            }
            return null;
        }

        public NavigationPage Get(PageRequest request)
        {
            // No request (a page with no upstream page) gives no page.
            IPageProvider p = request != null ? GetProvider(request.PageType) : null;
            if (p != null && p.ValidateArgs(request.Args))
            {
                return p.GetPage(request.Args);
            }
            return null;
        }

        public List<NavigationPage> Get(IList<PageRequest> requests)
        {
            return requests.Select(r => Get(r)).Where(p => p != null).ToList();
        }

        public Type GetPageArgsType(string pageType)
        {
            IPageProvider p = GetProvider(pageType);
            if (p != null)
            {
                return p.GetPageArgsType();
            }
            else
            {
                return null;
            }
        }
    }

    //params for making a page
    //a way to push the app's state into the navigation map.
    //if the current page conditional show buttons, etc., this will let you do that.
    public class PageState
    {
        //anything extra we might need
    }

}
