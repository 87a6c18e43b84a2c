/*
 * Defines the page that shows one ARHotspotItem on the popups layer. HotspotPageArgs holds the
 * item as a reference and converts it to and from a string dictionary under the key "id". The
 * provider, registered under the ID "HologramPage", accepts args only when an item is present and
 * then builds the page from the referenced item.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Navigation;
using Client.Data;
using ContentEngine.Core.References;

namespace Client.Navigation
{
    public class HotspotPageArgs : PageArgs
    {
        public ScalarReference<ARHotspotItem> item;
        protected override void ApplyArgs(Dictionary<string, string> args)
        {
            // Without an "id" key the item field stays null on fresh args, so ValidateArgs rejects
            // them. A value that is not a valid Guid makes the Guid constructor throw.
            if (args.ContainsKey("id"))
                item = new ScalarReference<ARHotspotItem>(new Guid(args["id"]));
        }

        protected override Dictionary<string, string> ToArgs()
        {
            var argD = new Dictionary<string, string>();
            // Writes the reference's CID under the same key that ApplyArgs reads, so the two
            // round-trip.
            argD["id"] = item.CID.ToString();
            return argD;
        }
    }

    public class HotspotPageContent : PageContent
    {
        public ARHotspotItem item;
    }

    public class HotspotPageState : PageState
    {
        
    }

    public class HotspotPageProvider : BaseProvider
    {
        public HotspotPageProvider(IRepo<IPoco, Guid> repo) : base(repo) { }

        public override string ID
        {
            get { return "HologramPage"; }
        }

        public override Type GetPageArgsType()
        {
            return typeof(HotspotPageArgs);
        }

        /// <summary>
        /// Null args, or args with no item id, are rejected, so this provider never becomes a root page
        /// and is only reached with an item id.
        /// </summary>
        public override bool ValidateArgs(PageArgs args)
        {
            var typedArgs = (HotspotPageArgs)args;
            if (typedArgs == null || typedArgs.item == null)
                return false;
            return true;
        }

        public override NavigationPage GetPage(PageArgs args)
        {
            var typedArgs = (HotspotPageArgs)args;

            return new NavigationPage()
            {
                Request = new PageRequest(ID, typedArgs),
                Name = "Hologram (" + typedArgs.item.Get().hologramID + ")",
                Content = new HotspotPageContent() { item = typedArgs.item.Get() },
                Context = new PageContext((int)FlowLayers.Popups, null)
            };
        }
    }
}
