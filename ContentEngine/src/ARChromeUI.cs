/*
 * Drives a chrome overlay of hotspot buttons and child animations. DataBind gives the canvas,
 * scaler and camera to every AnimationBase2 under this object, wires each SimpleButton under
 * buttonsRoot to HandleButtonClick, and hands the leading buttons one hotspot item each. Setting
 * currentScanState or calling SetSkipAnimations passes the value on to all those animations. A
 * click clears the highlight, plays a sound and raises Click with that button's item, and
 * ActivateButtonFromData can then tint the matching button yellow. Hide undoes the wiring and
 * drops both cached lists, so the next access gathers the children again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ContentEngine.Core.References;
using Client.Data;
using PELVENIX.Async;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Payload for DataBind; VerifyDataType rejects any object whose exact runtime type differs.
/// </summary>
public class ARChromeUIData
{
    public List<ARHotspotItem> arHotspotItems;
}

public class ARChromeUI : UI
{
    public Transform nodesRoot;
    public Transform buttonsRoot;

    private List<AnimationBase2> _animations;
    /// <summary>
    /// Filled on first read from all AnimationBase2 components under this object. Hide clears it
    /// and sets it to null, so the next read collects them again.
    /// </summary>
    private List<AnimationBase2> animations
    {
        get
        {
            if (_animations == null)
            {
                _animations = base.GetComponentsInChildren<AnimationBase2>().ToList();
            }
            return _animations;
        }
        set
        {
            _animations = value;
        }
    }

    private List<SimpleButton> _butts;
    /// <summary>
    /// Cached the same way, but only from buttonsRoot. The order GetComponentsInChildren returns
    /// decides which hotspot item each button receives in DataBind.
    /// </summary>
    private List<SimpleButton> butts
    {
        get
        {
            if (_butts == null)
            {
                _butts = buttonsRoot.GetComponentsInChildren<SimpleButton>().ToList();
            }
            return _butts;
        }
        set
        {
            _butts = value;
        }
    }
    public Canvas canvas;
    public CanvasScaler canvasScaler;
    public Camera cam;
    public RectTransform rootPanel;
    public DramatizationTextAnimation dramatizationTextAnimation;

    /// <summary>
    /// Raised from HandleButtonClick with the clicked button's hotspotItem.
    /// </summary>
    public event ClickHandler Click;
    public delegate void ClickHandler(ScalarReference<ARHotspotItem> hotspotItem);

    public enum ScanState
    {
        none,
        hidden,
        idle,
        animate,
    }

    /// <summary>
    /// Starts at none, the first enum value, so assigning none before any other state is ignored by
    /// the setter's equality check.
    /// </summary>
    ScanState _currentScanState;

    public override void Init()
    {
    }

    /// <summary>
    /// The caller must set canvas, canvasScaler and cam first, because each animation's Init runs
    /// right after they are copied in. The routine finishes in one step with no wait.
    /// </summary>
    public override IEnumerator DataBind(object d, bool animated)
    {
        var data = VerifyDataType(d);

        foreach (AnimationBase2 a in animations)
        {
            a.canvas = canvas;
            a.canvasScaler = canvasScaler;
            a.cam = cam;
            a.Init();
        }

        // The handler is added to every button, once even when bound again without Hide, but only
        // the first arHotspotItems.Count buttons get data. Buttons beyond that have no hotspot item.
        for (int i = 0; i < butts.Count; i++)
        {
            // Removing the handler before adding it keeps exactly one subscription per button.
            butts[i].Click -= HandleButtonClick;
            butts[i].Click += HandleButtonClick;

            // With 3 items and 5 buttons, indexes 0 to 2 are bound. With 7 items and 5 buttons,
            // items 5 and 6 are ignored.
            if (i < data.arHotspotItems.Count)
            {
                butts[i].DataBind(new ScalarReference<ARHotspotItem>(data.arHotspotItems[i]));
            }
        }


        yield break;
    }

    /// <summary>
    /// Reverses DataBind: animations lose their canvas references and are cleaned, button handlers
    /// are removed and any highlight is cleared.
    /// </summary>
    public override IEnumerator Hide(bool animated)
    {
        foreach (AnimationBase2 a in animations)
        {
            a.canvas = null;
            a.canvasScaler = null;
            a.cam = null;
            a.Clean();
        }

        foreach(SimpleButton b in butts)
        {
            b.Click -= HandleButtonClick;
        }

        // Nulling the caches makes a later DataBind, scan state change or click lookup re-read the
        // child components.
        butts.Clear();
        butts = null;

        animations.Clear();
        animations = null;
        DeactivateButton();

        yield break;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }




    void Update()
    {


    }

    /// <summary>
    /// The highlight is cleared before Click fires, so a listener that calls ActivateButtonFromData
    /// leaves only the new button lit.
    /// </summary>
    public void HandleButtonClick(SimpleButton button)
    {
        DeactivateButton();

        AudioManager.Instance.Play("Navigation1", 0.5f, false, 1);
        if (Click != null)
        {
            Click(button.hotspotItem);
        }
    }



    /// <summary>
    /// Assigning the current state again returns early, so animations only receive real changes,
    /// applied in list order.
    /// </summary>
    public ScanState currentScanState
    {
        get
        {
            return _currentScanState;
        }
        set
        {
            if (_currentScanState == value)
                return;

            _currentScanState = value;

            for (int i = 0; i < animations.Count; i++)
            {
                AnimationBase2 a = animations[i];
                a.currentScanState = value;

            }
        }
    }

    public void SetSkipAnimations(bool param)
    {
        for (int i = 0; i < animations.Count; i++)
        {
            AnimationBase2 a = animations[i];
            a.skipAnimations = param;
        }
    }

    public void OnGUI()
    {
    }

    /// <summary>
    /// The single highlighted button; DeactivateButton resets its image to white and forgets it.
    /// </summary>
    private SimpleButton activeButt;
    public void DeactivateButton()
    {
        if (activeButt != null)
        {
            activeButt.image.color = Color.white;
            activeButt = null;
        }
    }

    /// <summary>
    /// Finds the first button whose item equals the given item by ==, tints it yellow and stops. If
    /// nothing matches, nothing changes. An earlier highlight is not reset here.
    /// </summary>
    public void ActivateButtonFromData(ScalarReference<ARHotspotItem> hotspotItem)
    {
        foreach (SimpleButton so in butts)
        {
            if (so.hotspotItem.Get() == hotspotItem.Get())
            {
                activeButt = so;
                activeButt.image.color = Color.yellow;
                break;
            }
        }
    }

    /// <summary>
    /// Compares exact types, so a subclass of ARChromeUIData is rejected as well.
    /// </summary>
    private ARChromeUIData VerifyDataType(object data)
    {
        if (data.GetType() != GetDataType())
            throw new Exception(this.GetType().ToString() + " expected an object of type " + GetDataType().ToString() + " from DataBind().");

        return (ARChromeUIData)data;
    }

    public override System.Type GetDataType()
    {
        return typeof(ARChromeUIData);
    }
}
