/*
 * Base for animations driven by HologramUI.ScanState; its setter ignores assignments, so
 * subclasses override it to react to state changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimationBase3 : CustomAnimationBase
{

    #region private Variables
    public HologramUI.ScanState _currentScanState;
    public virtual HologramUI.ScanState currentScanState
    {
        get
        {
            return _currentScanState;
        }
        set
        {
        }
    }
    #endregion
}
