/*
 * Fades and resizes one image as the scan state changes, with two-second tweens on alpha and on a
 * size factor applied to the size recorded in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GreenHazeAnimation : AnimationBase
{
    public Image image;
    Vector2 originSize;
    public Tweener tweener_fade;
    public Tweener tweener_scale;

    float _size;
    /// <summary>
    /// The factor multiplies the size recorded in Awake; for example, 200x200 at 0.7 gives 140x140.
    /// _size starts at 0, so the first size tween interpolates from 0 even though the image still
    /// has its authored size.
    /// </summary>
    public float size
    {
        get
        {
            return _size;
        }
        set
        {
            if (_size == value)
                return;
            _size = value;
            image.rectTransform.sizeDelta = originSize * value;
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

            // Stopping the previous fade and scale lets the new targets take over from the current
            // values.
            if (tweener_scale != null)
                tweener_scale.Kill();
            if (tweener_fade != null)
                tweener_fade.Kill();

            switch (currentScanState)
            {                
                // Idle and hidden both fade out and shrink to 0.1; scanning goes to full size and
                // opacity, and found goes to 0.7 size at 0.8 alpha.
                case IdleUI.ScanState.idle:
                    tweener_fade = image.DOFade(0.0f, (skipAnimations) ? 0.0f : 2.0f);
                    tweener_scale = DOTween.To(() => size, x => size = x, 0.1f, (skipAnimations) ? 0.0f : 2.0f);
                    break;
                case IdleUI.ScanState.scanning:
                    
                    tweener_fade = image.DOFade(1.0f, (skipAnimations) ? 0.0f : 2.0f);
                    tweener_scale = DOTween.To(() => size, x => size = x, 1.0f, (skipAnimations) ? 0.0f : 2.0f);
                    break;
                case IdleUI.ScanState.found:
                    tweener_fade = image.DOFade(0.8f, (skipAnimations) ? 0.0f : 2.0f);
                    tweener_scale = DOTween.To(() => size, x => size = x, 0.7f, (skipAnimations) ? 0.0f : 2.0f);
                    break;
                case IdleUI.ScanState.hidden:
                    tweener_fade = image.DOFade(0.0f, (skipAnimations) ? 0.0f : 2.0f);
                    tweener_scale = DOTween.To(() => size, x => size = x, 0.1f, (skipAnimations) ? 0.0f : 2.0f);
                    break;
            }
        }
    }

    void Awake()
    {
        originSize = image.rectTransform.sizeDelta;
    }   

    void Update()
    {
	}   
}
