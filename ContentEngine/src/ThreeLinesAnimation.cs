/*
 * Spins and resizes a single image according to the idle-UI scan state. Each state sets a rotation
 * speed and a target scale, and fades the image in or out over 1 second, or 0 seconds when
 * skipAnimations is set. Update rotates the image at that speed and eases the scale toward its
 * target every frame. The setter reads values that Awake creates, so it relies on Awake having run
 * first.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ThreeLinesAnimation : AnimationBase {

	public Image image;
	Tweener tweener_fade;
	/// <summary>
	/// Replaced in Awake by the image's size at startup; all scaling multiplies this.
	/// </summary>
	Vector2 originPixelSize = Vector2.one;

	OrganicFloat lerpSpeed;

	float _targetRotSpeed = 1;
	public float targetRotSpeed
	{
		get
		{
			return _targetRotSpeed;
		}
		set
		{
			if(_targetRotSpeed == value)
			{
				return;
			}
			
			_targetRotSpeed = value;
		}
	}

	OrganicFloat hiddenScale;
	OrganicFloat hiddenRotSpeed;
	OrganicFloat idleScale;
	OrganicFloat idleRotSpeed;
	OrganicFloat scanningScale;
	OrganicFloat scanningRotSpeed;
	OrganicFloat foundScale;
	OrganicFloat foundRotSpeed;

	float _targetScale = 1;
	public float targetScale
	{
		get
		{
			return _targetScale;
		}
		set
		{
			if(_targetScale == value)
			{
				return;
			}

			_targetScale = value;
		}
	}

	float _currentScale = 1;
	public float currentScale
	{
		get
		{
			return _currentScale;
		}
		set
		{
			if(_currentScale == value)
			{
				return;
			}
			
			_currentScale = value;

			// Scale 0.9 on a 200x200 origin gives 180x180.
			image.rectTransform.sizeDelta = originPixelSize * value;
		}
	}

	float currentTime = 0;
	float period = 1;
	OrganicFloat lerpPeriod;

	public override IdleUI.ScanState currentScanState
	{
		get
		{
			return _currentScanState;
		}
		set
		{
			if(_currentScanState == value)
			{
				return;
			}

			_currentScanState = value;
			// Stops earlier image tweens and the stored fade so the new fade starts from the
			// current alpha.
			image.DOKill();
			if(tweener_fade != null)
			{
				tweener_fade.Kill();
			}

			switch (currentScanState)
			{
				case IdleUI.ScanState.idle:
				{
					targetRotSpeed = idleRotSpeed.value;
					targetScale = idleScale.value;
					tweener_fade = image.DOFade(0f, skipAnimations ? 0f : 1f);
				}
				break;
				case IdleUI.ScanState.scanning:
				{
					// The negative speed spins the image the opposite way to idle's 5.
					targetRotSpeed = scanningRotSpeed.value;
					targetScale = scanningScale.value;
					tweener_fade = image.DOFade(1f, skipAnimations ? 0f : 1f);
				}
				break;
				case IdleUI.ScanState.found:
				{
					targetRotSpeed = foundRotSpeed.value;
					targetScale = foundScale.value;
					currentTime = 0;
					tweener_fade = image.DOFade(1f, skipAnimations ? 0f : 1f);
				}
				break;
				case IdleUI.ScanState.hidden:
				{
					targetRotSpeed = hiddenRotSpeed.value;
					targetScale = hiddenScale.value;
					tweener_fade = image.DOFade(0f, skipAnimations ? 0f : 1f);
				}
				break;
			}
		}
	}
	
	void Awake()
	{
		originPixelSize = image.rectTransform.sizeDelta;
		lerpSpeed = new OrganicFloat(8);
		hiddenScale = new OrganicFloat(0.4f);
		hiddenRotSpeed = new OrganicFloat(0);
		idleScale = new OrganicFloat(0.9f);
		idleRotSpeed = new OrganicFloat(5);
		scanningScale = new OrganicFloat(1f);
		scanningRotSpeed = new OrganicFloat(-13);
		// Found scale is read through value, so the 0.7 to 0.75 range is not used here.
		foundScale = new OrganicFloat(0.7f, new Vector2(0.7f, 0.75f));
		foundRotSpeed = new OrganicFloat(3);
		lerpPeriod = new OrganicFloat(1, new Vector2(1f, 1.8f));
		period = lerpPeriod.rand;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		currentTime += Time.deltaTime;
		float t = currentTime / period;
		if(t >= 1)
		{
			currentTime = 0;
			// Each cycle draws a new period between 1 and 1.8 seconds.
			period = lerpPeriod.rand;
		}

		// Speed changes take effect at once; only the scale is eased.
		image.transform.Rotate(0, 0, targetRotSpeed * Time.deltaTime);
		// At 60 fps, with a factor of about 0.133, going from 1 toward 0.4 reaches 0.92 after one
		// frame.
		currentScale = Mathf.Lerp(currentScale, targetScale, Time.deltaTime * lerpSpeed.value);
	}
}
