/*
 * Animates four tick-line images between their rest positions and points 40 units up, right, down
 * or left of them, driven by the scan state inherited from AnimationBase. Each state change kills
 * the running tweens, then chains a fade and a move for each tick. Idle fades the ticks in and
 * then slides them out to their offset points; scanning, found and hidden slide them back to rest
 * and then fade them out. When skipAnimations is set, every duration and delay becomes zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class TickLinesAnimation : AnimationBase {

    [System.Serializable]
    public class TickLinesIcon {
        public Image image;
        public Vector3 originPos;
        private Vector3 offsetPosCache;

        public Tweener tweener_move;
        public Tweener tweener_fade;

        public TickLinesIcon(Image image, Vector3 offsetPosCache) {
            this.image = image;
            originPos = image.transform.localPosition;
            this.offsetPosCache = offsetPosCache;
        }

        /// <summary>
        /// The idle target is the rest position captured at construction plus the fixed offset; for
        /// example, a rest of (10,0,0) with an offset of (0,40,0) gives (10,40,0).
        /// </summary>
        public Vector3 offsetPos {
            get {
                return originPos + offsetPosCache;
            }
        }

        public void KillTweens() {
            // Kills every tween whose target is the image, and the move tween, whose target is
            // the image's transform.
            DG.Tweening.DOTween.Kill(image);
            DG.Tweening.DOTween.Kill(image.transform);
        }

    }

    public Image tick1Image;
    public Image tick2Image;
    public Image tick3Image;
    public Image tick4Image;

    public TickLinesIcon tick1;
    public TickLinesIcon tick2;
    public TickLinesIcon tick3;
    public TickLinesIcon tick4;

    float fadeSpeed = 0.2f;
    float moveSpeed = 0.2f;

    public override IdleUI.ScanState currentScanState {
        get {
            return _currentScanState;
        }
        set {
            // Setting the same state again returns before any tween is killed, so an animation
            // already in progress is not restarted.
            if(_currentScanState == value) return;
            _currentScanState = value;
            // Killing the old tweens also drops their pending OnComplete steps, so a
            // fade-then-move chain interrupted midway never reaches its second step.
            tick1.KillTweens();
            tick2.KillTweens();
            tick3.KillTweens();
            tick4.KillTweens();
            switch(value) {
                case IdleUI.ScanState.idle:
                    // Fading to full opacity happens first, and only then the move to offsetPos,
                    // so the ticks appear at rest before spreading out.
                    Fade(tick1, 1).OnComplete(() => { Move(tick1, tick1.offsetPos); });
                    Fade(tick2, 1).OnComplete(() => { Move(tick2, tick2.offsetPos) ; });
                    Fade(tick3, 1).OnComplete(() => { Move(tick3, tick3.offsetPos); });
                    Fade(tick4, 1).OnComplete(() => { Move(tick4, tick4.offsetPos); });
                    break;
                case IdleUI.ScanState.scanning:
                    // Scanning, found and hidden all run this same sequence: a return to the rest
                    // position, then a fade to transparent after a 0.2 s delay.
                    Move(tick1, tick1.originPos).OnComplete(() => {
                        Fade(tick1, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick2, tick2.originPos).OnComplete(() => {
                        Fade(tick2, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick3, tick3.originPos).OnComplete(() => {
                        Fade(tick3, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick4, tick4.originPos).OnComplete(() => {
                        Fade(tick4, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    break;
                case IdleUI.ScanState.found:
                    Move(tick1, tick1.originPos).OnComplete(() => {
                        Fade(tick1, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick2, tick2.originPos).OnComplete(() => {
                        Fade(tick2, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick3, tick3.originPos).OnComplete(() => {
                        Fade(tick3, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick4, tick4.originPos).OnComplete(() => {
                        Fade(tick4, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    break;
                case IdleUI.ScanState.hidden:
                    Move(tick1, tick1.originPos).OnComplete(() => {
                        Fade(tick1, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick2, tick2.originPos).OnComplete(() => {
                        Fade(tick2, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick3, tick3.originPos).OnComplete(() => {
                        Fade(tick3, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    Move(tick4, tick4.originPos).OnComplete(() => {
                        Fade(tick4, 0).SetDelay(skipAnimations ? 0 : 0.2f);
                    });
                    break;
            }
        }
    }

    void Awake() {
        // The wrappers are built in Awake, so each image's localPosition at that moment becomes
        // its rest position.
        tick1 = new TickLinesIcon(tick1Image, new Vector3(0,40,0));
        tick2 = new TickLinesIcon(tick2Image, new Vector3(40,0,0));
        tick3 = new TickLinesIcon(tick3Image, new Vector3(0,-40,0));
        tick4 = new TickLinesIcon(tick4Image, new Vector3(-40,0,0));
    }

    void Start() {
    }

    void Update() {
    }


    public Tweener Fade(TickLinesIcon icon, float to) {
        // The tween is stored on the icon as well as returned, so callers can chain OnComplete or
        // SetDelay on it.
        icon.tweener_fade = icon.image.DOFade(to, skipAnimations ? 0 : fadeSpeed);
        return icon.tweener_fade;
    }

    public Tweener Move(TickLinesIcon icon, Vector3 pos) {
        // Uses InOutQuint easing over moveSpeed (0.2 s), or over zero seconds when skipping.
        icon.tweener_move = icon.image.transform.DOLocalMove(pos, skipAnimations ? 0 : moveSpeed).SetEase(Ease.InOutQuint);
        return icon.tweener_move;
    }

}
