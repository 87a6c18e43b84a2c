/*
 * Drives four ring images through fade and scale tweens whenever the scan state changes. Awake
 * wraps each Image in an Icon, and the currentScanState setter stops each ring's running tweens
 * and then chains new ones through Fade and Scale. Idle fades each ring in and then scales it,
 * while scanning, found and hidden each scale a ring and then fade it out. Scale works through a
 * float multiplier applied to the image's starting localScale, and Fade tweens the Image's alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FourRingsAnimation : AnimationBase
{
    public Image ringAImage;
    public Image ringBImage;
    public Image ringCImage;
    public Image ringDImage;
    Icon ringA;
    Icon ringB;
    Icon ringC;
    Icon ringD;
    float overallDelay = 0.6f;


    /// <summary>
    /// Scales through transform.localScale, unlike CustomAnimationBase.Icon, which resizes
    /// sizeDelta.
    /// </summary>
    public class Icon
    {
        public Image image;
        /// <summary>
        /// The localScale read at construction; currentScale multiplies it, so a scale of 0.5 on an
        /// origin of (2,2,1) gives (1,1,0.5).
        /// </summary>
        public Vector3 originSize;
        public Tweener tweener_fade;         
        public Tweener tweener_scale;   
        /// <summary>
        /// Starts at 1, which matches originSize as it was read.
        /// </summary>
        float _currentScale = 1.0f;
        public float inOutFadeTime;
        public float inOutScaleTime;

        public Icon(Image image, float inOutFadeTime, float inOutScaleTime)
        {
            this.image = image;
            this.originSize = image.transform.localScale;
            this.inOutFadeTime = inOutFadeTime;
            this.inOutScaleTime = inOutScaleTime;
        }

        public float currentScale
        {
            get
            {
                return _currentScale;
            }
            set
            {
                // Returning on an equal value skips writing the same localScale again.
                if (_currentScale == value)
                    return;
                _currentScale = value;
                this.image.transform.localScale = originSize * value;
            }
        }

        /// <summary>
        /// Kills all tweens targeting the Image, and the scale tween, which targets no object.
        /// </summary>
        public void KillTweens()
        {
            DOTween.Kill(this.image);
            if (tweener_scale != null) tweener_scale.Kill();
        }
    }

    public override IdleUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            // Setting the state it already holds returns before any tweens are killed, so running
            // animations are not restarted.
            if (_currentScanState == value)
                return;

            _currentScanState = value;
            
            // Killing first keeps an old chain from launching its OnComplete step against the new
            // state, because a plain DOTween kill does not fire OnComplete.
            ringA.KillTweens();
            ringB.KillTweens();
            ringC.KillTweens();
            ringD.KillTweens();

            switch (value)
            {                
                case IdleUI.ScanState.idle:

                    // In idle each ring first fades in and only then scales to 1.
                    Fade(ringA, 1.0f).OnComplete(()=> Scale(ringA, 1.0f));
                    Fade(ringB, 1.0f).OnComplete(()=> Scale(ringB, 1.0f));
                    Fade(ringC, 1.0f).OnComplete(()=> Scale(ringC, 1.0f));
                    Fade(ringD, 1.0f).OnComplete(()=> Scale(ringD, 1.0f));

                    break;
                case IdleUI.ScanState.scanning:

                    // In the other states each ring scales to 1 and then fades out after 0.2
                    // seconds; ringD fades with no delay.
                    Scale(ringA, 1.0f).OnComplete(()=> Fade(ringA, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringB, 1.0f).OnComplete(()=> Fade(ringB, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringC, 1.0f).OnComplete(()=> Fade(ringC, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringD, 1.0f).OnComplete(()=> Fade(ringD, 0.0f));
                    break;
                case IdleUI.ScanState.found:

                    // Found runs the same scale-then-fade chain as scanning.
                    Scale(ringA, 1.0f).OnComplete(()=> Fade(ringA, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringB, 1.0f).OnComplete(()=> Fade(ringB, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringC, 1.0f).OnComplete(()=> Fade(ringC, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringD, 1.0f).OnComplete(()=> Fade(ringD, 0.0f));

                    break;
                case IdleUI.ScanState.hidden:
                    // Hidden also runs the same chain, so the rings end fully transparent at scale
                    // 1.
                    Scale(ringA, 1.0f).OnComplete(()=> Fade(ringA, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringB, 1.0f).OnComplete(()=> Fade(ringB, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringC, 1.0f).OnComplete(()=> Fade(ringC, 0.0f).SetDelay((skipAnimations) ? 0.0f : 0.2f));
                    Scale(ringD, 1.0f).OnComplete(()=> Fade(ringD, 0.0f));
                    break;
            }
        }
    }

    /// <summary>
    /// The rings are built in Awake, so a state change made before Awake would hit null icons.
    /// </summary>
    void Awake()
    {
        // With 0.3 seconds for both steps, idle takes 0.6 seconds per ring, and the other states
        // take 0.3 + 0.2 + 0.3 = 0.8 seconds for rings A to C and 0.6 for ring D.
        ringA = new Icon(ringAImage, 0.3f, 0.3f);
        ringB = new Icon(ringBImage, 0.3f, 0.3f);
        ringC = new Icon(ringCImage, 0.3f, 0.3f);
        ringD = new Icon(ringDImage, 0.3f, 0.3f);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Durations drop to 0 when skipAnimations is set, so chained OnComplete steps still run in
    /// order.
    /// </summary>
    public Tweener Scale(Icon icon, float to)
    {
        // The getter and setter route every tween update through currentScale, which rewrites
        // localScale, so no transform tween is involved.
        icon.tweener_scale = DOTween.To(() => icon.currentScale, x => icon.currentScale = x, to, (skipAnimations) ? 0.0f : icon.inOutScaleTime);
        return icon.tweener_scale;
    }

    public Tweener Fade(Icon icon, float to)
    {
        // DOFade targets the Image itself, which lets DOTween.Kill(image) in KillTweens stop it.
        icon.tweener_fade = icon.image.DOFade(to, (skipAnimations) ? 0.0f : icon.inOutFadeTime);
        return icon.tweener_fade;
    }
}
