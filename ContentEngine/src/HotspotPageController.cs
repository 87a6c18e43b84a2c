/*
 * Shows a hotspot as a popup made of a hologram view and a details panel, both bound to the same
 * item from the page content. DataBind quiets the AR chrome's text animation, brings the page's
 * UIs to the front in a fixed order, and binds the hologram and then the details UI. It then
 * starts their animations 0.3 seconds apart. Finish and the close button undo this: the chrome
 * animation resumes and the popup flow layer is dismissed.
 */
using System;
using System.Collections;
using PELVENIX;
using PELVENIX.Async;
using ContentEngine.Services.Navigation;
using UnityEngine;

public class HotspotPageController : PageController
{
    public override string[] UIsNeeded()
    {
        return new string[] { "HologramUI", "HotspotDetailsUI" };
    }

    public override IEnumerator DataBind(bool animated)
    {
        var data = Content;

		// Sibling UIs are found under the hologram's parent; each may be absent and is then
		// skipped.
		var arChromeUI = GetUI<HologramUI>().transform.parent.GetComponentInChildren<ARChromeUI>();
        if(arChromeUI != null)
        {
			arChromeUI.dramatizationTextAnimation.currentScanState = ARChromeUI.ScanState.idle;
        }
		
        HologramUIData uiData = new HologramUIData();
        uiData.arHotspotItem = data.item;
        
        // Later siblings draw over earlier ones. After these moves, the order from back to front
        // is hologram, details, AR chrome, video launcher, for whichever of them exist.
        GetUI<HologramUI>().transform.SetAsLastSibling();

        var hotspotDetailsUI = GetUI<HologramUI>().transform.parent.GetComponentInChildren<HotspotDetailsUI>();
        if (hotspotDetailsUI != null)
        {
            hotspotDetailsUI.transform.SetAsLastSibling();
        }
        else
        {
            Debug.Log("Uhoh This isn't ready");
        }

        if (arChromeUI != null)
        {
            arChromeUI.transform.SetAsLastSibling();
        }

        var videoui = GetUI<HologramUI>().transform.parent.GetComponentInChildren<VideoLaunchUI>();
        if (videoui != null)
        {
            videoui.transform.SetAsLastSibling();
        }

        // Each bind is awaited only if it is not already done, so the details UI is bound after
        // the hologram finishes.
        PELVENIX.Async.V3Coroutine c = ScheduleCoroutine(GetUI<HologramUI>().DataBind(uiData, animated));
        if (!c.Done())
            yield return c;

        HotspotDetailsUIData hotspotDetailsuiData = new HotspotDetailsUIData();
        hotspotDetailsuiData.arHotspot = data.item;

        PELVENIX.Async.V3Coroutine c2 = ScheduleCoroutine(GetUI<HotspotDetailsUI>().DataBind(hotspotDetailsuiData, animated));
        if (!c2.Done())
            yield return c2;

        // The details animation starts first, and the hologram follows after the 0.3 second wait.
        GetUI<HotspotDetailsUI>().mainAnimation.skipAnimations = false;
        GetUI<HotspotDetailsUI>().mainAnimation.currentScanState = ARChromeUI.ScanState.animate;
        yield return new PELVENIX.Async.V3WaitForSeconds(0.3f);

        GetUI<HologramUI>().SetSkipAnimations(false);
        GetUI<HologramUI>().currentScanState = HologramUI.ScanState.animate;

    }

    public override void Begin()
    {
        GetUI<HotspotDetailsUI>().CloseButtonClick += HandleHotspotDetailsUICloseButtonClick;
    }

    public override IEnumerator Finish()
    {
        GetUI<HotspotDetailsUI>().CloseButtonClick -= HandleHotspotDetailsUICloseButtonClick;

		// Restores the chrome text animation that DataBind set to idle, then waits for this page's
		// UIs to unload.
		var arChromeUI = GetUI<HologramUI>().transform.parent.GetComponentInChildren<ARChromeUI>();
		if (arChromeUI != null)
			arChromeUI.dramatizationTextAnimation.currentScanState = ARChromeUI.ScanState.animate;

        yield return YieldForUnloadingUIs;
        yield break;
    }
    
    public void HandleHotspotDetailsUICloseButtonClick()
    {
        App.DismissFlow(FlowLayers.Popups);

		var arChromeUI = GetUI<HologramUI>().transform.parent.GetComponentInChildren<ARChromeUI>();
		if (arChromeUI != null)
			arChromeUI.DeactivateButton();

    }

    public override Type ContentType()
    {
        return typeof(Client.Navigation.HotspotPageContent);
    }

    public override Type StateType()
    {
        return typeof(Client.Navigation.HotspotPageState);
    }

    private Client.Navigation.HotspotPageContent Content
    {
        get { return base.Content as Client.Navigation.HotspotPageContent; }
    }
    private Client.Navigation.HotspotPageState State
    {
        get { return base.State as Client.Navigation.HotspotPageState; }
    }
}
