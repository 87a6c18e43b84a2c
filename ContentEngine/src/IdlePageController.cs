/*
 * Runs the idle AR page. DataBind collects every ARHotspotItem sorted by index, stacks the four
 * UIs, sets up VuforiaController from ARUI, then binds IdleUI, ARChromeUI and ARUI with timed
 * scan-state steps. Begin subscribes to hotspot clicks, video clicks and marker state, and reacts
 * at once to the current marker value. Marker changes start one routine, held in mfr or mlr, after
 * stopping any earlier one. hasFoundObjectRecently decides whether the IdleUI scanning sequence
 * plays. Finish unsubscribes, stops routines and runs the lost routine with no delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Client.Data;
using ContentEngine.Core.References;
using ContentEngine.Services.Navigation;
using Client.Navigation;
using ContentEngine.Core.Assets;
using PELVENIX.Async;
using Client;
using UnityEngine.UI;
 
public class IdlePageController : PageController
{
    /// <summary>
    /// Handles to the running found or lost routine, kept so StopRoutines can cancel them. After
    /// HandleASAStateChanged at most one of them is set.
    /// </summary>
    V3Coroutine mfr;
    V3Coroutine mlr;

    /// <summary>
    /// Every GetUI&lt;T&gt; call in this class relies on these four UIs being present.
    /// </summary>
    public override string[] UIsNeeded()
    {
        return new string[] { "IdleUI", "ARUI", "ARChromeUI", "VideoLaunchUI" };
    }

    public override IEnumerator DataBind(bool animated)
    {
        var items = ContentEngine.App.CE.Data.GetAllOfType<ARHotspotItem>().ToList();
        // Sorting by index makes ARChromeUI button i receive the item with the i-th smallest
        // index.
        items = items.OrderBy(element => element.index).ToList();


        // Each call moves its UI to the end of its siblings, so after all four VideoLaunchUI is
        // last and drawn above the others.
        GetUI<IdleUI>().transform.SetAsLastSibling();
        GetUI<ARUI>().transform.SetAsLastSibling();
        GetUI<ARChromeUI>().transform.SetAsLastSibling();
        GetUI<VideoLaunchUI>().transform.SetAsLastSibling();

        // Init vuforia
        VuforiaController.Instance.wallCamera = GetUI<ARUI>().vuforiaMimicCamera.transform;
        VuforiaController.Instance.wallTarget = GetUI<ARUI>().target;
        VuforiaController.Instance.beautifulTransform = GetUI<ARUI>().proxyCameraDefaultPosition;

        Debug.Log(VuforiaController.Instance.beautifulTransform);
        // Init runs only after the wall camera, target and default transform are assigned.
        VuforiaController.Instance.Init();

        Debug.Log("a");
        // databind all ui owned by the controller
        var ui = GetUI<IdleUI>();


        var uiData = new IdleUIData();
        var c = ScheduleCoroutine(ui.DataBind(uiData, animated));
        // Waits only when the bind coroutine has not already completed.
        if (!c.Done())
            yield return c;


        // ARChromeUI
        ARChromeUIData arChromeUIData = new ARChromeUIData();
        // ARChromeUI's DataBind copies these three values into its animations, so they must be set
        // before the bind starts.
        GetUI<ARChromeUI>().canvas = App.Renderers[GetUI<ARChromeUI>().RendererName] as Canvas;
        GetUI<ARChromeUI>().canvasScaler = GetUI<ARChromeUI>().canvas.GetComponent<CanvasScaler>();
        GetUI<ARChromeUI>().cam = GetUI<ARChromeUI>().canvas.worldCamera;
        arChromeUIData.arHotspotItems = items;

        var c2 = ScheduleCoroutine(GetUI<ARChromeUI>().DataBind(arChromeUIData, animated));
        if (!c2.Done())
            yield return c2;

        // Skip is on while the chrome moves to hidden and off again half a second later, when it
        // moves to idle.
        GetUI<ARChromeUI>().SetSkipAnimations(true);

        GetUI<ARChromeUI>().currentScanState = ARChromeUI.ScanState.hidden;
        yield return new V3WaitForSeconds(0.5f);
        GetUI<ARChromeUI>().SetSkipAnimations(false);
        GetUI<ARChromeUI>().currentScanState = ARChromeUI.ScanState.idle;

        // ARUI
        var aruiData = new ARUIData();
        aruiData.arHotspotItems = items;

        GetUI<ARUI>().canvas = App.Renderers[GetUI<ARUI>().RendererName] as Canvas;
        GetUI<ARUI>().canvasScaler = GetUI<ARUI>().canvas.GetComponent<CanvasScaler>();
        GetUI<ARUI>().cam = GetUI<ARUI>().canvas.worldCamera;

        yield return ScheduleCoroutine(GetUI<ARUI>().DataBind(aruiData, animated));

        GetUI<ARUI>().currentScanState = ARChromeUI.ScanState.none;
        GetUI<ARUI>().SetSkipAnimations(true);
        GetUI<ARUI>().currentScanState = ARChromeUI.ScanState.hidden;
        yield return new V3WaitForSeconds(0);

        GetUI<IdleUI>().SetSkipAnimations(true);
        GetUI<IdleUI>().currentScanState = IdleUI.ScanState.hidden;
        // IdleUI stays hidden for two seconds, then moves to idle, and DataBind ends one second
        // after that.
        yield return new V3WaitForSeconds(2);
        GetUI<IdleUI>().SetSkipAnimations(false);
        GetUI<IdleUI>().currentScanState = IdleUI.ScanState.idle;
        yield return new V3WaitForSeconds(1);
    }

    /// <summary>
    /// Calling the handler with the current markerIsFound starts the matching routine even if no
    /// change event ever arrives.
    /// </summary>
    public override void Begin()
    {
        GetUI<ARChromeUI>().Click += HandleARChromeUIClick;
        GetUI<ARUI>().Click += HandleARChromeUIClick;
        GetUI<VideoLaunchUI>().Click += HandleVideoLaunchButtonClick;

        HandleASAStateChanged(ActiveStateAnnouncer.instance.markerIsFound);
        ActiveStateAnnouncer.instance.StateChanged += HandleASAStateChanged;
    }

    public override IEnumerator Finish()
    {

        GetUI<ARChromeUI>().Click -= HandleARChromeUIClick;
        GetUI<ARUI>().Click -= HandleARChromeUIClick;
        GetUI<VideoLaunchUI>().Click -= HandleVideoLaunchButtonClick;

        // stop listening so we don't cause a null reference on next page etc..
        ActiveStateAnnouncer.instance.StateChanged -= HandleASAStateChanged;
        // Pending routines are stopped before the zero-delay lost routine runs, so none of them
        // runs alongside it.
        StopRoutines();
        Debug.Log("Finish");
        // With delay 0 the lost routine resets ARUI, IdleUI and ARChromeUI, clears
        // hasFoundObjectRecently and plays the signal-lost sound after a zero-second wait.
        yield return ScheduleCoroutine(MarkerLostRoutine(0));
    }

    public void StopRoutines()
    {
        if (mfr != null)
        {
            RunOnMainThread.Instance.StopCoroutine(mfr);
            mfr = null;
        }

        if (mlr != null)
        {
            RunOnMainThread.Instance.StopCoroutine(mlr);
            mlr = null;
        }
    }
    /// <summary>
    /// Both routines are cancelled first, so a marker lost midway through the found sequence stops
    /// it there. The lost branch waits 10 seconds before the chrome returns to idle.
    /// </summary>
    public void HandleASAStateChanged(bool param)
    {
        StopRoutines();
        
        if(param)
        {
            mfr = RunOnMainThread.Instance.ScheduleCoroutine(MarkerFoundRoutine());
        }
        else
        {
            mlr = RunOnMainThread.Instance.ScheduleCoroutine(MarkerLostRoutine(10f));
        }
    }

    /// <summary>
    /// Set at the end of the IdleUI sequence and cleared only after the lost delay. A marker found
    /// again within those 10 seconds skips the sequence and goes straight to the animate state.
    /// </summary>
    bool hasFoundObjectRecently = false;
    public IEnumerator MarkerFoundRoutine()
    {
        Debug.Log("MarkerFoundRoutine");

        // hide video button
        GetUI<VideoLaunchUI>().HideButton();

        // The first detection takes 3 + 1 + 0.8 = 4.8 seconds before the AR views animate.
        if(!hasFoundObjectRecently)
        {
            GetUI<IdleUI>().currentScanState = IdleUI.ScanState.scanning;
            yield return new V3WaitForSeconds(3);
            GetUI<IdleUI>().currentScanState = IdleUI.ScanState.found;
            yield return new V3WaitForSeconds(1);
            GetUI<IdleUI>().currentScanState = IdleUI.ScanState.hidden;
            yield return new V3WaitForSeconds(.8f);
            hasFoundObjectRecently = true;
        }

        GetUI<ARUI>().currentScanState = ARChromeUI.ScanState.animate;
        GetUI<ARChromeUI>().currentScanState = ARChromeUI.ScanState.animate;


        VuforiaController.Instance.CurrentLerpTarget = VuforiaController.LerpTarget.VuforiaCameraPosition;

        GetUI<ARUI>().depthMaskCircleAnimation.currentAnimationState = DepthMaskCircleAnimation.AnimationState.Open;

        // show video button
        GetUI<VideoLaunchUI>().ShowButton();
        yield return null;
    }

    public IEnumerator MarkerLostRoutine(float delay)
    {
        Debug.Log("MarkerLostRoutine");

        // show video button
        GetUI<VideoLaunchUI>().ShowButton();
        VuforiaController.Instance.CurrentLerpTarget = VuforiaController.LerpTarget.BeautifulPosition;

        GetUI<ARUI>().currentScanState = ARChromeUI.ScanState.hidden;
        GetUI<ARUI>().depthMaskCircleAnimation.currentAnimationState = DepthMaskCircleAnimation.AnimationState.Closed;

        // If the marker was never fully found, IdleUI returns to idle at once instead of after the
        // delay.
        if (!hasFoundObjectRecently)
        {
            GetUI<IdleUI>().currentScanState = IdleUI.ScanState.idle;
        }

        yield return new V3WaitForSeconds(delay);

        hasFoundObjectRecently = false;
        AudioManager.Instance.Play("signal-lost", 1, false, 1);

        GetUI<ARChromeUI>().currentScanState = ARChromeUI.ScanState.idle;
        GetUI<IdleUI>().currentScanState = IdleUI.ScanState.idle;
    }

    /// <summary>
    /// Only the message HologramPage builds a request. Fill and any other value leave it null, so
    /// no button is highlighted and nothing navigates.
    /// </summary>
    public void HandleARChromeUIClick(ScalarReference<ARHotspotItem> hotspotItem)
    {
        PageRequest request = null;

        switch (hotspotItem.Get().message)
        {
            case "HologramPage":
                request = (new PageRequest("HologramPage", new HotspotPageArgs { item = hotspotItem }));
                break;
            case "Fill":
                break;
            default:
                // do nothing
                break;
        }

        if(request != null)
        {
            // The button is highlighted before navigation starts.
            GetUI<ARChromeUI>().ActivateButtonFromData(hotspotItem);
            App.Navigate(request);
        }
        else
        {
            Debug.Log("HEY THERE IM NULL");
        }

    }

    public void HandleVideoLaunchButtonClick()
    {
        // Stopping both routines first keeps a pending marker routine from changing the video
        // button or ARUI after this navigation.
        StopRoutines();

        App.DismissFlow(FlowLayers.Popups);
        GetUI<ARUI>().depthMaskCircleAnimation.currentAnimationState = DepthMaskCircleAnimation.AnimationState.Closed;
        GetUI<ARUI>().depthMaskCircleAnimation.Finish();
        App.Navigate(new PageRequest("VideoPage", null));
    }

    public override System.Type ContentType()
    {
        return typeof(IdlePageContent);
    }

    public override System.Type StateType()
    {
        return typeof(IdlePageState);
    }
    /// <summary>
    /// Both properties cast the base value with as, so they return null when it has another type.
    /// </summary>
    private IdlePageContent Content
    {
        get { return base.Content as IdlePageContent; }
    }
    private IdlePageState State
    {
        get { return base.State as IdlePageState; }
    }
}
