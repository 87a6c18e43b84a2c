/*
 * Animates three UI images (middle, right, left) between four scan states by tweening each image's
 * alpha, local position and scale toward per-state targets built in Awake. Setting
 * currentScanState kills the running tweens on all three images, then starts a fade, move and
 * scale tween for each one; skipAnimations turns every duration into 0. In the idle and scanning
 * states, the end of each fade tween hands the image to IconFadeOutLoop and IconFadeInLoop. These
 * two call each other to pulse alpha between 0.2 and 1, staggered so the three images pulse one
 * after another. The found and hidden states start no pulse, and the kill at the start of the
 * state change has already removed the running one.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CircleHighlightIcons : AnimationBase
{
	/// <summary>
	/// These images must be assigned before Awake runs, because Awake wraps each one in an Icon and
	/// reads its transform.
	/// </summary>
	public Image middle;
	Icon middleIcon;

	public Image right;
	Icon rightIcon;

	public Image left;
	Icon leftIcon;

	/// <summary>
	/// Durations are in seconds. loopSpeed is the length of one full pulse cycle, and each step of
	/// the pulse lasts a third of it; switching to idle sets it to 1 and switching to scanning sets
	/// it to 0.7.
	/// </summary>
	float fadeSpeed = 0.1f;
	float moveSpeed = 0.2f;
	float scaleSpeed = 0.2f;
	float loopSpeed = 0.7f;

    /// <summary>
    /// Holds one image, its resting transform, a target per scan state and handles to its running
    /// tweens.
    /// </summary>
    public class Icon
    {
        /// <summary>
        /// fade is the target alpha, offset is added to originPos, and scale multiplies originSize.
        /// </summary>
        public class StatePacket
        {
            public float fade = 1f;
            public Vector3 offset = Vector3.zero;
            public float scale = 1f;
        }

        public Image image;

        /// <summary>
        /// These handles are overwritten each time a state change or a pulse step starts a new
        /// tween.
        /// </summary>
        public Tweener tweener_fade;
        public Tweener tweener_offset;
        public Tweener tweener_scale;

        public Tweener tweener_loop;

        public StatePacket idle = new StatePacket();
        public StatePacket scanning = new StatePacket();
        public StatePacket found = new StatePacket();
        public StatePacket hidden = new StatePacket();

        /// <summary>
        /// Captured when the Icon is built, and every state's offset and scale is applied relative
        /// to them, so the image must be in its resting layout at construction.
        /// </summary>
        public Vector3 originPos;
        public Vector3 originSize;

        public Icon(Image image, Vector3 idleOffset, Vector3 scanningOffset, Vector3 foundOffset, Vector3 hiddenOffset, float idleFade, float scanningFade, float foundFade, float hiddenFade, float idleScale, float scanningScale, float foundScale, float hiddenScale)
        {
            this.image = image;
            originPos = image.transform.localPosition;
            originSize = image.transform.localScale;

            idle.offset = idleOffset;
            scanning.offset = scanningOffset;
            found.offset = foundOffset;
            hidden.offset = hiddenOffset;
            
            idle.fade = idleFade;
            scanning.fade = scanningFade;
            found.fade = foundFade;
            hidden.fade = hiddenFade;

            idle.scale = idleScale;
            scanning.scale = scanningScale;
            found.scale = foundScale;
            hidden.scale = hiddenScale;
        }

        /// <summary>
        /// Starts at 0 rather than 1, so the first scale tween reads 0 as its start value and the
        /// image grows from zero size to the state's scale.
        /// </summary>
        float _currentScale = 0f;
        public float currentScale
        {
            get { return _currentScale; }
            set
            {
                // Skips the transform write when the tween repeats a value.
                if (_currentScale == value)
                    return;

                _currentScale = value;

                // Scale is relative: a value of 0.85 with an originSize of (2,2,1) gives a
                // localScale of (1.7,1.7,0.85).
                image.transform.localScale = originSize * value;
            }
        }
        
        public void KillTweens()
        {
            // Kills every tween targeting the image (fade and loop), the move tween on its
            // rectTransform, and the scale tween, which targets a getter/setter pair.
            DOTween.Kill(image);
            DOTween.Kill(image.rectTransform);
            if (tweener_scale != null) tweener_scale.Kill();
        }
    }

    public override IdleUI.ScanState currentScanState
    {
        get { return _currentScanState; }
        set
        {
            // Setting the same state again returns early, which keeps a running pulse alive
            // instead of restarting it.
            if (_currentScanState == value)
                return;

            _currentScanState = value;

            // Killing first stops the previous state's fade, move and scale tweens and any pulse,
            // so the new tweens start from where the images are now instead of competing with the
            // old ones.
            middleIcon.KillTweens();
            rightIcon.KillTweens();
            leftIcon.KillTweens();

            switch (currentScanState)
            {
                case IdleUI.ScanState.idle:

                    // The loop code reads this field when it runs, so the idle pulse uses a 1 s
                    // cycle.
                    loopSpeed = 1f;

                    // The OnComplete delays stagger the pulse. With loopSpeed 1, the middle starts
                    // at once, the right after 1 × 0.7/2.1 ≈ 0.33 s and the left after 1 ×
                    // 0.7/1.05 ≈ 0.67 s, which puts them one and two pulse steps behind.
                    middleIcon.tweener_fade = middleIcon.image.DOFade(middleIcon.idle.fade, skipAnimations ? 0 : fadeSpeed).OnComplete(() => IconFadeComplete(middleIcon, skipAnimations ? 0 : loopSpeed * 0f));
                    middleIcon.tweener_offset = middleIcon.image.rectTransform.DOLocalMove(middleIcon.originPos + middleIcon.idle.offset, skipAnimations ? 0 : moveSpeed);
                    middleIcon.tweener_scale = DOTween.To(() => middleIcon.currentScale, x => middleIcon.currentScale = x, middleIcon.idle.scale, skipAnimations ? 0 : scaleSpeed);

                    rightIcon.tweener_fade = rightIcon.image.DOFade(rightIcon.idle.fade, skipAnimations ? 0 : fadeSpeed).OnComplete(() => IconFadeComplete(rightIcon, skipAnimations ? 0 : loopSpeed * (0.7f / 2.1f)));
                    rightIcon.tweener_offset = rightIcon.image.rectTransform.DOLocalMove(rightIcon.originPos + rightIcon.idle.offset, skipAnimations ? 0 : moveSpeed);
                    rightIcon.tweener_scale = DOTween.To(() => rightIcon.currentScale, x => rightIcon.currentScale = x, rightIcon.idle.scale, skipAnimations ? 0 : scaleSpeed);

                    leftIcon.tweener_fade = leftIcon.image.DOFade(leftIcon.idle.fade, skipAnimations ? 0 : fadeSpeed).OnComplete(() => IconFadeComplete(leftIcon, skipAnimations ? 0 : loopSpeed * (0.7f / 1.05f)));
                    leftIcon.tweener_offset = leftIcon.image.rectTransform.DOLocalMove(leftIcon.originPos + leftIcon.idle.offset, skipAnimations ? 0 : moveSpeed);
                    leftIcon.tweener_scale = DOTween.To(() => leftIcon.currentScale, x => leftIcon.currentScale = x, leftIcon.idle.scale, skipAnimations ? 0 : scaleSpeed);

                    break;
                case IdleUI.ScanState.scanning:

                    // Scanning pulses faster: a 0.7 s cycle, about 0.23 s per step, with right and
                    // left starting about 0.23 s and 0.47 s after the middle.
                    loopSpeed = 0.7f;

                    middleIcon.tweener_fade = middleIcon.image.DOFade(middleIcon.scanning.fade, skipAnimations ? 0 : fadeSpeed).OnComplete(() => IconFadeComplete(middleIcon, skipAnimations ? 0 : loopSpeed * 0f));
                    middleIcon.tweener_offset = middleIcon.image.rectTransform.DOLocalMove(middleIcon.originPos + middleIcon.scanning.offset, skipAnimations ? 0 : moveSpeed);
                    middleIcon.tweener_scale = DOTween.To(() => middleIcon.currentScale, x => middleIcon.currentScale = x, middleIcon.scanning.scale, skipAnimations ? 0 : scaleSpeed);

                    rightIcon.tweener_fade = rightIcon.image.DOFade(rightIcon.scanning.fade, skipAnimations ? 0 : fadeSpeed).OnComplete(() => IconFadeComplete(rightIcon, skipAnimations ? 0 : loopSpeed * (0.7f / 2.1f)));
                    rightIcon.tweener_offset = rightIcon.image.rectTransform.DOLocalMove(rightIcon.originPos + rightIcon.scanning.offset, skipAnimations ? 0 : moveSpeed);
                    rightIcon.tweener_scale = DOTween.To(() => rightIcon.currentScale, x => rightIcon.currentScale = x, rightIcon.scanning.scale, skipAnimations ? 0 : scaleSpeed);

                    leftIcon.tweener_fade = leftIcon.image.DOFade(leftIcon.scanning.fade, skipAnimations ? 0 : fadeSpeed).OnComplete(() => IconFadeComplete(leftIcon, skipAnimations ? 0 : loopSpeed * (0.7f / 1.05f)));
                    leftIcon.tweener_offset = leftIcon.image.rectTransform.DOLocalMove(leftIcon.originPos + leftIcon.scanning.offset, skipAnimations ? 0 : moveSpeed);
                    leftIcon.tweener_scale = DOTween.To(() => leftIcon.currentScale, x => leftIcon.currentScale = x, leftIcon.scanning.scale, skipAnimations ? 0 : scaleSpeed);
                    
                    break;
                case IdleUI.ScanState.found:

                    // There is no OnComplete here, so the image settles at the found alpha and
                    // does not pulse.
                    middleIcon.tweener_fade = middleIcon.image.DOFade(middleIcon.found.fade, skipAnimations ? 0 : fadeSpeed);
                    middleIcon.tweener_offset = middleIcon.image.rectTransform.DOLocalMove(middleIcon.originPos + middleIcon.found.offset, skipAnimations ? 0 : moveSpeed);
                    middleIcon.tweener_scale = DOTween.To(() => middleIcon.currentScale, x => middleIcon.currentScale = x, middleIcon.found.scale, skipAnimations ? 0 : scaleSpeed);

                    rightIcon.tweener_fade = rightIcon.image.DOFade(rightIcon.found.fade, skipAnimations ? 0 : fadeSpeed);
                    rightIcon.tweener_offset = rightIcon.image.rectTransform.DOLocalMove(rightIcon.originPos + rightIcon.found.offset, skipAnimations ? 0 : moveSpeed);
                    rightIcon.tweener_scale = DOTween.To(() => rightIcon.currentScale, x => rightIcon.currentScale = x, rightIcon.found.scale, skipAnimations ? 0 : scaleSpeed);

                    leftIcon.tweener_fade = leftIcon.image.DOFade(leftIcon.found.fade, skipAnimations ? 0 : fadeSpeed);
                    leftIcon.tweener_offset = leftIcon.image.rectTransform.DOLocalMove(leftIcon.originPos + leftIcon.found.offset, skipAnimations ? 0 : moveSpeed);
                    leftIcon.tweener_scale = DOTween.To(() => leftIcon.currentScale, x => leftIcon.currentScale = x, leftIcon.found.scale, skipAnimations ? 0 : scaleSpeed);

                    break;
                case IdleUI.ScanState.hidden:

                    // Hidden fades every image to alpha 0, shrinks it to half its resting scale
                    // and moves it by its hidden offset.
                    middleIcon.tweener_fade = middleIcon.image.DOFade(middleIcon.hidden.fade, skipAnimations ? 0 : fadeSpeed);
                    middleIcon.tweener_offset = middleIcon.image.rectTransform.DOLocalMove(middleIcon.originPos + middleIcon.hidden.offset, skipAnimations ? 0 : moveSpeed);
                    middleIcon.tweener_scale = DOTween.To(() => middleIcon.currentScale, x => middleIcon.currentScale = x, middleIcon.hidden.scale, skipAnimations ? 0 : scaleSpeed);

                    rightIcon.tweener_fade = rightIcon.image.DOFade(rightIcon.hidden.fade, skipAnimations ? 0 : fadeSpeed);
                    rightIcon.tweener_offset = rightIcon.image.rectTransform.DOLocalMove(rightIcon.originPos + rightIcon.hidden.offset, skipAnimations ? 0 : moveSpeed);
                    rightIcon.tweener_scale = DOTween.To(() => rightIcon.currentScale, x => rightIcon.currentScale = x, rightIcon.hidden.scale, skipAnimations ? 0 : scaleSpeed);

                    leftIcon.tweener_fade = leftIcon.image.DOFade(leftIcon.hidden.fade, skipAnimations ? 0 : fadeSpeed);
                    leftIcon.tweener_offset = leftIcon.image.rectTransform.DOLocalMove(leftIcon.originPos + leftIcon.hidden.offset, skipAnimations ? 0 : moveSpeed);
                    leftIcon.tweener_scale = DOTween.To(() => leftIcon.currentScale, x => leftIcon.currentScale = x, leftIcon.hidden.scale, skipAnimations ? 0 : scaleSpeed);

                    break;
            }
        }
    }

	void Awake()
	{
		// Each Icon takes its offsets, then fades, then scales, in the order idle, scanning,
		// found, hidden. Scanning pushes the middle up and the side images outward by 2 units, and
		// hidden moves them the opposite way. Idle shows all three at 0.2 alpha and 0.85 scale,
		// while found restores full alpha and scale at the resting spot.
		middleIcon = new Icon(middle, new Vector3(0, 0, middle.transform.localPosition.z),new Vector3(0, 3, middle.transform.localPosition.z), new Vector3(0, 0, middle.transform.localPosition.z), new Vector3(0, -2, middle.transform.localPosition.z), 0.2f, 0.2f, 1f, 0f, 0.85f, 1f, 1f, 0.5f);
		rightIcon = new Icon(right, new Vector3(0, 0, right.transform.localPosition.z), new Vector3(2, 0, right.transform.localPosition.z), new Vector3(0, 0, right.transform.localPosition.z), new Vector3(-2, 0, right.transform.localPosition.z), 0.2f, 0.2f, 1f, 0f, 0.85f, 1f, 1f, 0.5f);
		leftIcon = new Icon(left, new Vector3(0, 0, left.transform.localPosition.z), new Vector3(-2, 0, left.transform.localPosition.z), new Vector3(0, 0, left.transform.localPosition.z), new Vector3(2, 0, left.transform.localPosition.z), 0.2f, 0.2f, 1f, 0f, 0.85f, 1f, 1f, 0.5f);
	}

	void Start()
	{

	}

	void Update()
	{

	}

	/// <summary>
	/// Entry point of the pulse, called when a state's fade tween ends. It begins with the fade-out
	/// half, so the image dims from its state alpha toward 0.2 after the stagger delay.
	/// </summary>
	public void IconFadeComplete(Icon icon, float delay)
	{
		IconFadeOutLoop(icon, delay);
	}

	/// <summary>
	/// Brightens to full alpha over a third of loopSpeed, then hands back to IconFadeOutLoop with
	/// no delay. Together with the wait that IconFadeOutLoop adds, one cycle runs fade-out, pause,
	/// fade-in, each loopSpeed/3 long, so a cycle lasts loopSpeed.
	/// </summary>
	public void IconFadeInLoop(Icon icon, float delay)
	{
		if (icon.tweener_fade != null)
			DOTween.Kill(icon.tweener_fade);

		if (icon.tweener_loop != null)
			DOTween.Kill(icon.tweener_loop);

		// The new tween targets the image, so the KillTweens call on a state change also stops it.
		icon.tweener_loop = icon.image.DOFade(1, loopSpeed * (0.7f / 2.1f)).SetDelay(delay).OnComplete(()=>IconFadeOutLoop(icon, 0));
	}

	/// <summary>
	/// Dims to 0.2 over a third of loopSpeed, then calls IconFadeInLoop with a further third as its
	/// delay, which holds the image dim before it brightens again.
	/// </summary>
	public void IconFadeOutLoop(Icon icon, float delay)
	{
        if (icon.tweener_fade != null)
            DOTween.Kill(icon.tweener_fade);

        if (icon.tweener_loop != null)
            DOTween.Kill(icon.tweener_loop);

        icon.tweener_loop = icon.image.DOFade(0.2f, loopSpeed * (0.7f / 2.1f)).SetDelay(delay).OnComplete(()=>IconFadeInLoop(icon, loopSpeed * (0.7f / 2.1f)));
	}
}
