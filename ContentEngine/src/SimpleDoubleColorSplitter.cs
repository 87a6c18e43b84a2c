/*
 * Splits a root rect between two stacked images whose heights trade off as currentFill moves: at 0
 * the top image takes the root height and the bottom image 0.1, at 1 the reverse.
 * MoveToNewRandFill loops forever through random fills. MoveToNewFill kills the current fill tween
 * and tweens to a given value. The accel-data methods tween or set the fill without killing
 * anything. Kill stops the fill tween and both fade tweens. Only the vertical orientation resizes
 * anything.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SimpleDoubleColorSplitter : MonoBehaviour {

  public enum Orientation { horizontal, vertical };
  public Orientation orientation = Orientation.vertical;

  public RectTransform root;
  public Image top;
  public Image bottom;
  Tweener tweener;
  Tweener tweener_fade_top;
  Tweener tweener_fade_bottom;

  Vector2 randFillRange = new Vector2(0.5f, 1f);
  Vector2 randTimeRange = new Vector2(0.2f, 0.4f);
  Vector2 randDelayRange = new Vector2(1.3f, 4f);

  Vector2 randSmallDelayRange = new Vector2(0f, 1f);

  /// <summary>
  /// Fill starts at 1 and the setter ignores equal values, so the sizes stay as laid out until the
  /// fill first changes.
  /// </summary>
  float _currentFill = 1f;
  public float currentFill {
    get {
      return _currentFill;
    }
    set {
      if (_currentFill == value) return;
        _currentFill = value;

      if (orientation == Orientation.vertical) {
        // For a root 300 high at fill 0.25, top is Lerp(300, 0.1, 0.25) = 225.025 and bottom is
        // 75.075; the width is forced to 1.
        top.rectTransform.sizeDelta = new Vector2(1f, Mathf.Lerp(root.rect.height, 0.1f, value));
        bottom.rectTransform.sizeDelta = new Vector2(1f, Mathf.Lerp(0.1f, root.rect.height, value));
      }
    }
  }
	

	void Start () {

	}
	

	void Update () {
	}


  public void MoveToNewRandFill() {
    var skew = UnityEngine.Random.Range(randFillRange.x, randFillRange.y);
    var time = UnityEngine.Random.Range(randTimeRange.x, randTimeRange.y);
    var delay = UnityEngine.Random.Range(randDelayRange.x, randDelayRange.y);

    // Each completion starts the next round, so the loop runs until tweener is killed. Every round
    // picks a fill in 0.5–1 and a duration of 0.2–0.4 s after a 1.3–4 s delay. tweener is
    // reassigned each round, so Kill reaches the live tween.
    tweener = DOTween.To(() => currentFill, x => currentFill = x, skew, time).SetDelay(delay).SetEase(Ease.InOutQuart).OnComplete(delegate () {
      MoveToNewRandFill();
    });
  }

  public void MoveToNewFill(float to, bool skipAnimation = false) {
    var time = UnityEngine.Random.Range(randTimeRange.x, randTimeRange.y);
    var delay = UnityEngine.Random.Range(randSmallDelayRange.x, randSmallDelayRange.y);

    // The tween before it, the endless random-fill loop included, is stopped first.
    if (tweener != null) tweener.Kill();
    tweener = DOTween.To(() => currentFill, x => currentFill = x, to, skipAnimation ? 0f : time).SetDelay(skipAnimation ? 0f : delay).SetEase(Ease.InOutQuart);
  }


  /// <summary>
  /// Unlike MoveToNewFill, this neither kills the previous tween nor offers a skip. The tween is
  /// returned so the caller can chain or kill it.
  /// </summary>
  public Tweener MoveToNewFillUsingIpadAccelData(float to) {
    var time = UnityEngine.Random.Range(randTimeRange.x, randTimeRange.y);
    var delay = UnityEngine.Random.Range(randSmallDelayRange.x, randSmallDelayRange.y);

    tweener = DOTween.To(() => currentFill, x => currentFill = x, to, time).SetDelay(delay).SetEase(Ease.InOutQuart);
    return tweener;
  }

  public void SetToNewFillUsingIpadAccelData(float to) {
    // This sets the fill at once; a fill tween that is still running keeps overwriting it.
    currentFill = to;
  }

  public void Fade(float to, float time) {
    tweener_fade_top = top.DOFade(to, time);
    tweener_fade_bottom = bottom.DOFade(to, time);
  }

  public void Kill() {
    if (tweener != null) tweener.Kill();
    if (tweener_fade_top != null) tweener_fade_top.Kill();
    if (tweener_fade_bottom != null) tweener_fade_bottom.Kill();
  }
}
