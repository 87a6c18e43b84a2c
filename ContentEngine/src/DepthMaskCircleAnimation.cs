using DG.Tweening;
using UnityEngine;

/// <summary>
/// The circular depth mask that opens the AR view onto the target: Open scales it up to full size,
/// Closed shrinks it to nothing.
/// </summary>
public class DepthMaskCircleAnimation : AnimationBase2
{
    public enum AnimationState
    {
        Open,
        Closed
    }

    AnimationState _currentAnimationState;
    Tweener tweener_scale;

    public AnimationState currentAnimationState { get { return _currentAnimationState; } set {
        _currentAnimationState = value;
        // The running tween is stopped first, so an earlier scale cannot keep fighting the new one.
        if (tweener_scale != null)
            tweener_scale.Kill();

        Vector3 to = value == AnimationState.Open ? Vector3.one : Vector3.zero;
        tweener_scale = DOTween.To(() => transform.localScale, x => transform.localScale = x, to, skipAnimations ? 0f : 0.5f);
    }
    }

    /// <summary>
    /// Jumps the running open or close to its end.
    /// </summary>
    public void Finish()
    {
        if (tweener_scale != null)
            tweener_scale.Kill(true);
        tweener_scale = null;
    }
}
