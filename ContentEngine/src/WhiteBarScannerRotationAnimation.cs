/*
 * Fades a spinning white bar, its haze and a wood-grain overlay according to the scan state. The
 * bar turns every frame at targetRotSpeed. Each state change kills running tweens and pending
 * Invoke calls. Scanning fades the bar in and then the haze, while idle, found and hidden fade the
 * haze out, then the bar, and then give the bar a random turn. The wood grain's target opacity is
 * 0 for idle and hidden, 0.1 for scanning and 0.2 for found.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WhiteBarScannerRotationAnimation : AnimationBase {

    [System.Serializable]
    public class Icon {
        public Image image;
        public Vector3 originRot;

        public Tweener tweener_fade;
        public float inTime;
        public float outTime;

        /// <summary>
        /// inTime and outTime are the durations used when this image fades in and out; the current
        /// local rotation is stored as originRot.
        /// </summary>
        public Icon(Image image, float inTime, float outTime) {
            this.image = image;
            originRot = image.transform.localEulerAngles;
            this.inTime = inTime;
            this.outTime = outTime;
        }

        public void KillTweens() {
            DG.Tweening.DOTween.Kill(image);
        }
    }

    public Icon whiteBar;
    public Icon whiteHaze;
    public Image imageWhiteBar;
    public Image imageWhiteHaze;
    public Image woodGrain;

    /// <summary>
    /// In degrees per second about z. Until the first state change or SetTargetRotSpeed call,
    /// targetRotSpeed stays 1, so the bar turns at only 1 degree per second.
    /// </summary>
    float rotSpeed = -60;
    float targetRotSpeed = 1;

    public override IdleUI.ScanState currentScanState {
        get {
            return _currentScanState;
        }
        set {
            if(_currentScanState == value) return;
            _currentScanState = value;
            whiteBar.KillTweens();
            whiteHaze.KillTweens();
            DOTween.Kill(woodGrain);
            // Cancels any method scheduled with Invoke on this behaviour, so it cannot fire under
            // the new state.
            CancelInvoke();
            targetRotSpeed = rotSpeed;
            switch(value) {
                case IdleUI.ScanState.idle:
                    woodGrain.DOFade(0, skipAnimations ? 0 : 1);
                    // The haze fades before the bar, and the bar's completion picks a new random
                    // angle, so the next appearance starts from a different orientation.
                    Fade(whiteHaze, 0, skipAnimations ? 0 : whiteHaze.outTime).OnComplete(() => {
                        Fade(whiteBar, 0, skipAnimations ? 0 : whiteBar.outTime).OnComplete(RandomizeWhiteBarRotation);
                    });
                    break;
                case IdleUI.ScanState.scanning:
                    woodGrain.DOFade(0.1f, skipAnimations ? 0 : 1);
                    Fade(whiteBar, 1, skipAnimations ? 0 : whiteBar.inTime).OnComplete(() => {
                        Fade(whiteHaze, 1, skipAnimations ? 0 : whiteHaze.inTime);
                    });
                    break;
                case IdleUI.ScanState.found:
                    woodGrain.DOFade(0.2f, skipAnimations ? 0 : 1);
                    Fade(whiteHaze, 0, skipAnimations ? 0 : whiteHaze.outTime).OnComplete(() => {
                        Fade(whiteBar, 0, skipAnimations ? 0 : whiteBar.outTime).OnComplete(RandomizeWhiteBarRotation);
                    });
                    break;
                case IdleUI.ScanState.hidden:
                    woodGrain.DOFade(0, skipAnimations ? 0 : 1);
                    Fade(whiteHaze, 0, skipAnimations ? 0 : whiteHaze.outTime).OnComplete(() => {
                        Fade(whiteBar, 0, skipAnimations ? 0 : whiteBar.outTime).OnComplete(RandomizeWhiteBarRotation);
                    });
                    break;
            }
        }
    }


    void Awake() {
        whiteBar = new Icon(imageWhiteBar, 0.8f, 0.4f);
        whiteHaze = new Icon(imageWhiteHaze, 0.6f, 0.3f);
    }

    void Start() {
    }

    void Update() {
        // Rotation is scaled by frame time; for example, -60 over a 0.5 s frame gives -30 degrees.
        imageWhiteBar.transform.Rotate(0, 0, targetRotSpeed * Time.deltaTime);
    }

    public Tweener Fade(Icon icon, float endValue, float duration) {
        icon.tweener_fade = icon.image.DOFade(endValue, duration);
        return icon.tweener_fade;
    }

    public void RandomizeWhiteBarRotation() {
        // Adds a random 0–360 degree turn to the current angle rather than setting an absolute
        // one.
        imageWhiteBar.transform.Rotate(0, 0, Random.Range(0f, 360f));
    }

    public void SetTargetRotSpeed() {
        targetRotSpeed = rotSpeed;
    }
}
