/*
 * Turns a UI image toward a target rotation chosen by scan state and fades it in or out. The
 * currentScanState setter picks the target and starts a 0.4 s fade, or an instant one with
 * skipAnimations. Update eases localRotation toward targetRot every frame. While scanning, each
 * time a randomly drawn period runs out, Update rolls a new random target, so the image wanders.
 * The setter and Update both rely on the generators Awake builds and on originRot, the image's
 * starting rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ScanningAnimation : AnimationBase {

  float period = 1f;

  OrganicFloat lerpRotPeriod;
  OrganicFloat lerpRotSpeed;
  Quaternion originRot;
  OrganicQuaternion scanRot;
  OrganicQuaternion foundRot;
  public Image image;
  Tweener tweener_fade;

  Quaternion _targetRot;
  public Quaternion targetRot {
    get {
      return _targetRot;
    }
    set {
      if (_targetRot == value) return;
        _targetRot = value;
    }
  }

  public override IdleUI.ScanState currentScanState {
    get {
      return _currentScanState;
    }
    set {
      if (_currentScanState == value) return; {
        _currentScanState = value;

        // Only the fade tween is killed; rotation is driven by Update, so changing targetRot is
        // enough to redirect it.
        if (tweener_fade != null) tweener_fade.Kill();

        switch (value) {
          case IdleUI.ScanState.idle:
            targetRot = originRot;
            tweener_fade = image.DOFade(0f, skipAnimations ? 0f : 0.4f);
            break;

          case IdleUI.ScanState.scanning:
            targetRot = scanRot.RandOffset(image.rectTransform.localRotation);
            // Resetting the timer gives the new random target a full period before Update replaces
            // it.
            currentTime = 0f;
            tweener_fade = image.DOFade(1f, skipAnimations ? 0f : 0.4f);
            break;

          case IdleUI.ScanState.found:
            targetRot = foundRot.value;
            tweener_fade = image.DOFade(1f, skipAnimations ? 0f : 0.4f);
            break;

          case IdleUI.ScanState.hidden:
            targetRot = originRot;
            tweener_fade = image.DOFade(0f, skipAnimations ? 0f : 0.4f);
            break;
        }
      }
    }
  }

  void Awake () {
    lerpRotPeriod = new OrganicFloat(1f, new Vector2(0.8f, 1.2f));
    lerpRotSpeed = new OrganicFloat(8f);
    originRot = image.transform.localRotation;
    scanRot = new OrganicQuaternion(originRot, new Vector2(50f, 180f));
    foundRot = new OrganicQuaternion(Quaternion.Euler(0f, 0f, 197f));
  }

  void Start () {
    targetRot = originRot;
  }



  float currentTime;
	void Update () {
    currentTime += Time.deltaTime;
    var currentProgress = currentTime / period;
    // When the period runs out, the timer resets and the next period is drawn from lerpRotPeriod;
    // a new target is rolled only while scanning.
    if (currentProgress >= 1f) {
      currentTime = 0f;
      period = lerpRotPeriod.rand;
      if (currentScanState == IdleUI.ScanState.scanning) {
        targetRot = scanRot.RandOffset(image.rectTransform.localRotation);
      }
    }

    // This is an exponential approach: if lerpRotSpeed.value is 8, at 60 fps each frame covers
    // about 13% of the remaining angle.
    image.rectTransform.localRotation = Quaternion.Lerp(image.rectTransform.localRotation, targetRot, Time.deltaTime * lerpRotSpeed.value);
  }
}
