/*
 * Fades two sprites in or out as the scan state changes, and lets other code raise a Click event
 * for this node or destroy it through Kill.
 */
using UnityEngine;
using DG.Tweening;

public class ExampleNodeAnimation : AnimationBase2
{
    public SpriteRenderer mainButton;
    public SpriteRenderer backHaze;
    public SimpleNormalizedScreenPositionClick snspc;
    

    public override ARChromeUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            if (_currentScanState == value)
                return;

            _currentScanState = value;
            // DOTween.Kill with a target stops tweens registered on that sprite, so the new fade
            // replaces one still running.
            DOTween.Kill(mainButton);
            DOTween.Kill(backHaze);

            // Idle and hidden both fade out over 0.4 s, and only animate fades in; a state with no
            // case leaves the sprites where the kill stopped them.
            switch (value)
            {
                case ARChromeUI.ScanState.idle:
                    mainButton.DOFade(0, 0.4f);
                    backHaze.DOFade(0, 0.4f);
                    break;
                case ARChromeUI.ScanState.animate:
                    mainButton.DOFade(1, 0.4f);
                    backHaze.DOFade(1, 0.4f);
                    break;
                case ARChromeUI.ScanState.hidden:
                    mainButton.DOFade(0, 0.4f);
                    backHaze.DOFade(0, 0.4f);
                    break;
            }
        }
    }

    // Use this for initialization
    void Awake ()
    {
    }

    private void Start()
    {
    }

    // Update is called once per frame
    void Update ()
    {
	}

    public void Kill()
    {
        Destroy(this.gameObject);
    }

    public delegate void ClickHandler(ExampleNodeAnimation ena);
    public event ClickHandler Click;
    public void SimulateClick()
    {
        if (Click != null)
            Click(this);
    }
}
