/*
 * Drives a logo image's fades when the scan state changes, through an icon wrapper that is created
 * on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogoAnimation : AnimationBase2
{
    public Image logoImage;
    CustomAnimationBase.Icon _logo;

    public CustomAnimationBase.Icon logo { get {
            if (_logo == null)
                _logo = new CustomAnimationBase.Icon(logoImage, false);
            return _logo;
        }}
    public override ARChromeUI.ScanState currentScanState { get { return _currentScanState; } set {
        // Setting the same state again does nothing. Otherwise logo.Kill() runs before the new
        // Fade call, and a state with no case gets only that call.
        if (_currentScanState == value)
            return;
        _currentScanState = value;
        logo.Kill();

        switch (value)
        {
            case ARChromeUI.ScanState.idle:
                logo.Fade(0.5f, 0.3f);
                break;
            case ARChromeUI.ScanState.animate:
                logo.Fade(1, 0.3f);
                break;
            case ARChromeUI.ScanState.hidden:
                logo.Fade(0, 0.3f);
                break;
        }
    }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
