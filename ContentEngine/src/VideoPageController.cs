/*
 * Runs the video page. DataBind gives VideoUI the first VideoAsset in the data store, or null when
 * there is none. Begin subscribes to the video event and to the button click, and Finish removes
 * both. Either the button or a video event that reports not playing navigates back to IdlePage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Core.Assets;
using ContentEngine.Core.References;
using ContentEngine.Services.Navigation;
using UnityEngine;
using Client.Data;
using Client.Navigation;
using Client;

public class VideoPageController : PageController
{
    public override string[] UIsNeeded()
    {
        return new string[] { "VideoUI" };
    }

    public override IEnumerator DataBind(bool animated)
    {
        var data = Content;

        var ui = GetUI<VideoUI>();

        //setup data to pass into the ui
        VideoUIData uiData = new VideoUIData();
        uiData.video = ContentEngine.App.CE.Data.GetAllOfType<VideoAsset>().FirstOrDefault();

        // Yields only when the UI bind has not already completed.
        var c = ScheduleCoroutine(ui.DataBind(uiData, animated));
        if (!c.Done())
            yield return c;
    }

    public override void Begin()
    {
        GetUI<VideoUI>().OnVideoEvent += VideoPageController_OnVideoEvent;
        GetUI<VideoUI>().Click += HandleVideoUIButtonClick;
    }

    

    public override IEnumerator Finish()
    {
        GetUI<VideoUI>().OnVideoEvent -= VideoPageController_OnVideoEvent;
        GetUI<VideoUI>().Click -= HandleVideoUIButtonClick;
        yield break;
    }



    /// <summary>
    /// A false isPlaying is handled the same as a button press, so playback that stops sends the
    /// app back to IdlePage.
    /// </summary>
    private void VideoPageController_OnVideoEvent(bool isPlaying)
    {
        if (!isPlaying)
        {
            HandleVideoUIButtonClick();
        }
    }

    public void HandleVideoUIButtonClick()
    {
        App.Navigate(new PageRequest("IdlePage", null));
    }

    public override System.Type ContentType()
    {
        return typeof(VideoPageContent);
    }

    public override System.Type StateType()
    {
        return typeof(VideoPageState);
    }

    /// <summary>
    /// Cast with as, giving null when the base content is of another type.
    /// </summary>
    private VideoPageContent Content
    {
        get { return base.Content as VideoPageContent; }
    }
    private VideoPageState State
    {
        get { return base.State as VideoPageState; }
    }
}
