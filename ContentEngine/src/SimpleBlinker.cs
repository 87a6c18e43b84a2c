/*
 * Toggles a graphic's enabled flag on an uneven rhythm. After switching on it waits 1.2 s, after
 * switching off 0.3 s; the first toggle comes after 1 s. The show setter ignores unchanged values
 * and writes target.enabled directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleBlinker : MonoBehaviour {

  public MaskableGraphic target;
  bool _show;
  public bool show {
    get {
      return _show;
    }
    set {
      if (_show == value) return;
        _show = value;
      target.enabled = value;
    }
  }
  public bool doBlink = true;

  float onTime = 1.2f;
  float offTime = 0.3f;
  float period = 1f;

	void Start () {
		
	}
	

  float currentTime;
	void Update () {
    // With doBlink off, both visibility and the timer freeze where they are.
    if (!doBlink) return;

    currentTime += Time.deltaTime;
    var currentProgress = currentTime / period;

    if (currentProgress >= 1f) {
      currentTime = 0f;
      show = !show;
      if (show) {
        period = onTime;
      } else {
        period = offTime;
      }
    }
	}
}
