/*
 * Defines the floor video page, which takes no arguments and always validates, so it becomes a
 * root page. Each GetPage call looks up video assets in the repository by the "@FloorVideo" tag
 * and wraps the first one in the page content.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;
using ContentEngine.Services.Navigation;
using Client.Data;
using ContentEngine.Core.Assets;
using System.Linq;
using ContentEngine.Core.References;

namespace Client.Navigation
{
    public class VideoPageArgs : PageArgs
    {
        protected override void ApplyArgs(Dictionary<string, string> args)
        {
            
        }

        protected override Dictionary<string, string> ToArgs()
        {
            return new Dictionary<string, string>();
        }
    }

    public class VideoPageContent : PageContent
    {
        public ScalarReference<VideoAsset> Video;
    }

    public class VideoPageState : PageState
    {
        
    }

    public class VideoPageProvider : BaseProvider
    {
        public const string VideoTag = "@FloorVideo";

        public VideoPageProvider(IRepo<IPoco, Guid> repo) : base(repo) { }

        public override string ID
        {
            get { return "VideoPage"; }
        }

        public override Type GetPageArgsType()
        {
            return typeof(VideoPageArgs);
        }

        public override bool ValidateArgs(PageArgs args)
        {
            var typedArgs = (VideoPageArgs)args;
            return true;
        }

        public override NavigationPage GetPage(PageArgs args)
        {
            var typedArgs = (VideoPageArgs)args;
            // Only the first tagged video is used. If none carries the tag, FirstOrDefault returns
            // null and the reference below is built from that null.
            var content = repo.GetAllWithTag<VideoAsset>(VideoTag).FirstOrDefault();

            // This context passes an IdlePage request where IdlePage itself passes null, pairing
            // this page with the idle page that lists it downstream.
            return new NavigationPage()
            {
                Request = new PageRequest(ID, typedArgs),
                Name = "Floor Video",
                Content = new VideoPageContent() { Video = new ScalarReference<VideoAsset>(content) },
                Context = new PageContext((int)FlowLayers.Content, new PageRequest("IdlePage", new IdlePageArgs()))
            };

        }
    }
}
