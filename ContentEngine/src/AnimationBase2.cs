/*
 * Base for animations driven by ARChromeUI.ScanState; its setter ignores assignments, so
 * subclasses override it to react to state changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimationBase2 : CustomAnimationBase
{

    #region private Variables
    public ARChromeUI.ScanState _currentScanState;
    public virtual ARChromeUI.ScanState currentScanState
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
