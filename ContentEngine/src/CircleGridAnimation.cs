/*
 * Fades a grid image with the IdleUI scan states: it becomes visible while scanning or found and
 * transparent when idle or hidden, over one second or instantly when skipAnimations is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CircleGridAnimation : AnimationBase
{
    public Image image;
    public _2dxFX_Additive fx;

    public override IdleUI.ScanState currentScanState
    {
        get
        {
            return _currentScanState;
        }
        set
        {
            // Repeating the current state does nothing; otherwise DOKill stops a fade in progress
            // so the new fade starts from the current alpha.
            if (_currentScanState == value)
            {
                return;
            }

            _currentScanState = value;

            image.DOKill();

            switch (value)
            {
                case IdleUI.ScanState.idle:
                    image.DOFade(0f, skipAnimations ? 0f : 1f);
                    break;

                case IdleUI.ScanState.scanning:
                    image.DOFade(1f, skipAnimations ? 0f : 1f);
                    break;

                case IdleUI.ScanState.found:
                    image.DOFade(1f, skipAnimations ? 0f : 1f);
                    break;

                case IdleUI.ScanState.hidden:
                    image.DOFade(0f, skipAnimations ? 0f : 1f);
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
