/*
 * Fades and scales a grid image, through an Icon created on first access, whenever the scan state
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GridlinesIdleUIAnimation : AnimationBase
{
    public Image gridImage;
    public Icon _grid;


    public Icon grid
    {
        get
        {
            if (_grid == null)
                _grid = new Icon(gridImage);
            return _grid;
        }
    }

    public override IdleUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            if (_currentScanState == value)
                return;

            _currentScanState = value;
            // Stopping the Icon's tweens first lets the new scale and fade start from the current
            // values.
            grid.Kill();

            switch (value)
            {                
                case IdleUI.ScanState.idle:
                    // Scale tweens use InOutQuart easing. Idle and scanning both settle at full
                    // size and opacity, while hidden grows to 1.2 as it fades out; a state with no
                    // case stays where the kill stopped it.
                    grid.Scale(1.0f, (skipAnimations) ? 0.0f : 0.5f).SetEase(Ease.InOutQuart);  
                    grid.Fade(1.0f, (skipAnimations) ? 0.0f : 0.3f);
                    break;
                case IdleUI.ScanState.scanning:
                    grid.Scale(1.0f, (skipAnimations) ? 0.0f : 0.5f).SetEase(Ease.InOutQuart);  
                    grid.Fade(1.0f, (skipAnimations) ? 0.0f : 0.5f);
                    break;
                case IdleUI.ScanState.hidden:
                    grid.Scale(1.2f, (skipAnimations) ? 0.0f : 0.5f).SetEase(Ease.InOutQuart);  
                    grid.Fade(0.0f, (skipAnimations) ? 0.0f : 0.5f);
                    break;
            }
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
