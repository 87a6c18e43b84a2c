using UnityEngine;
using TMPro;

/// <summary>
/// The dramatization caption of the AR chrome: dimmed while idle (and while a hotspot is open),
/// fully shown while animating, hidden otherwise.
/// </summary>
public class DramatizationTextAnimation : AnimationBase2
{
    public TextMeshProUGUI text;
    CustomAnimationBase.Icon _caption;

    public CustomAnimationBase.Icon caption { get {
            if (_caption == null)
                _caption = new CustomAnimationBase.Icon(text, false);
            return _caption;
        }}
    public override ARChromeUI.ScanState currentScanState { get { return _currentScanState; } set {
        if (_currentScanState == value)
            return;
        _currentScanState = value;
        caption.Kill();

        switch (value)
        {
            case ARChromeUI.ScanState.idle:
                caption.Fade(0.5f, skipAnimations ? 0f : 0.3f);
                break;
            case ARChromeUI.ScanState.animate:
                caption.Fade(1, skipAnimations ? 0f : 0.3f);
                break;
            case ARChromeUI.ScanState.hidden:
                caption.Fade(0, skipAnimations ? 0f : 0.3f);
                break;
        }
    }
    }
}
