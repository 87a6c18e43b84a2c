/*
 * Animates a scanning badge built from a rotating ring, a spinning background, an ant and its
 * highlight. Each state change sets fades and scales, a target rotation for the ring and the
 * background spin speed. In animate, Update picks a new random ring target after each random
 * period, and the ring eases toward its target every frame. Once the highlight's animate fade
 * completes, simpleFadeSinLerp takes over the highlight's alpha through its Tick event. Init
 * subscribes to that event and Clean unsubscribes it, so the two must be paired. Clean also drops
 * every lazily built helper.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class TermiteBroAnimation : AnimationBase2 {
	public Image rotaterImage;
	public Image bgImage;
	public Image antImage;
	public Image antHighlightImage;
	public Icon _rotater;
	public Icon rotater
	{
		get
		{
			if(_rotater == null)
			{
				_rotater = new Icon(rotaterImage);
			}
			return _rotater;
		}
	}

	public Icon _bg;
	public Icon bg
	{
		get
		{
			if(_bg == null)
			{
				_bg = new Icon(bgImage);
			}
			return _bg;
		}
	}

	public Icon _ant;
	public Icon ant
	{
		get
		{
			if(_ant == null)
			{
				_ant = new Icon(antImage);
			}
			return _ant;
		}
	}

	public Icon _antHighlight;
	public Icon antHighlight
	{
		get
		{
			if(_antHighlight == null)
			{
				_antHighlight = new Icon(antHighlightImage);
			}
			return _antHighlight;
		}
	}

	OrganicFloat _lerpRotPeriod;
	public OrganicFloat lerpRotPeriod
	{
		get
		{
			if(_lerpRotPeriod == null)
			{
				// The value is read through rand in Update to draw each retarget period.
				_lerpRotPeriod = new OrganicFloat(1, new Vector2(1.4f, 3.0f));
			}
			return _lerpRotPeriod;
		}
	}

	OrganicFloat _lerpRotSpeed;
	public OrganicFloat lerpRotSpeed
	{
		get
		{
			if(_lerpRotSpeed == null)
			{
				_lerpRotSpeed = new OrganicFloat(7);
			}
			return _lerpRotSpeed;
		}
	}
	float rotateBGSpeed = 0;
	Quaternion originRot;
	OrganicQuaternion _scanRot;

	public OrganicQuaternion scanRot
	{
		get
		{
			if(_scanRot == null)
			{
				// This captures originRot at the first read, so it relies on Awake having already
				// run.
				_scanRot = new OrganicQuaternion(originRot, new Vector2(50, 180));
			}
			return _scanRot;
		}
	}

	Quaternion _targetRot;
	public Quaternion targetRot
	{
		get
		{
			return _targetRot;
		}
		set
		{
			if(_targetRot == value)
			{
				return;
			}

			_targetRot = value;
		}
	}

	float currentTime = 0;
	float period = 1;
	public SimpleFadeSinLerp simpleFadeSinLerp;

	public override ARChromeUI.ScanState currentScanState
	{
		get
		{
			return _currentScanState;
		}
		set
		{
			if (_currentScanState == value)
			{
				return;
			}
			_currentScanState = value;

			// Only the ring's tweens are stopped before new ones start.
			rotater.Kill();

			switch (value)
			{
				case ARChromeUI.ScanState.idle:
				{
					targetRot = originRot;
					rotater.Fade(0.5f, skipAnimations ? 0f : 0.3f);
					rotater.Scale(0.93f, skipAnimations ? 0f : 0.2f);
					bg.Fade(0.5f, skipAnimations ? 0f : 0.3f);
					ant.Fade(0.5f, skipAnimations ? 0f : 0.3f);
					antHighlight.Fade(0.5f, skipAnimations ? 0f : 0.3f);
					// Background spin in degrees per second: 5 in idle, 20 in animate, 0 in
					// hidden.
					rotateBGSpeed = 5;
					simpleFadeSinLerp.doIt = false;
				}
				break;
				case ARChromeUI.ScanState.animate:
				{
					// Resetting currentTime gives the first target a full period before Update
					// replaces it.
					targetRot = scanRot.RandOffset(rotater.target.rectTransform.localRotation);
					currentTime = 0;
					rotater.Fade(1f, skipAnimations ? 0f : 0.3f);
					rotater.Scale(1f, skipAnimations ? 0f : 0.2f);
					bg.Fade(1f, skipAnimations ? 0f : 0.3f);
					ant.Fade(1f, skipAnimations ? 0f : 0.3f);
					antHighlight.Fade(1f, skipAnimations ? 0f : 0.3f).OnComplete(()=>
                    {
						// The highlight starts pulsing only after its fade-in finishes.
						AntHighlightOnComplete();
                    });
					rotateBGSpeed = 20;
				}
				break;
				case ARChromeUI.ScanState.hidden:
				{
					targetRot = originRot;
					rotater.Fade(0f, skipAnimations ? 0f : 0.3f);
					rotater.Scale(0.93f, skipAnimations ? 0f : 0.2f);
					bg.Fade(0f, skipAnimations ? 0f : 0.3f);
					ant.Fade(0f, skipAnimations ? 0f : 0.3f);
					antHighlight.Fade(0f, skipAnimations ? 0f : 0.3f);
					rotateBGSpeed = 0;
					simpleFadeSinLerp.doIt = false;
				}
				break;
			}
		}
	}
	
	void Awake()
	{
		// Recorded here so the idle and hidden states can return the ring to its starting
		// rotation.
		originRot = rotater.target.transform.localRotation;
		targetRot = originRot;
	}

	void Update()
	{	
		currentTime += Time.deltaTime;
		float t = currentTime / period;
		if(t >= 1)
		{
			currentTime = 0;
			period = lerpRotPeriod.rand;
			if(currentScanState == ARChromeUI.ScanState.animate)
			{
				targetRot = scanRot.RandOffset(rotater.target.rectTransform.localRotation);
			}
		}

		// This gives an eased approach: at 60 fps with speed 7, each frame closes about 12% of the
		// remaining gap.
		rotater.target.rectTransform.localRotation = Quaternion.Lerp(rotater.target.rectTransform.localRotation, targetRot, Time.deltaTime * lerpRotSpeed.cacheValue);

		bg.target.transform.Rotate(0, 0, rotateBGSpeed * Time.deltaTime);
	}

	public void AntHighlightOnComplete()
	{
		// Starts simpleFadeSinLerp with its currentTime at π/2.
		simpleFadeSinLerp.currentTime = (Mathf.PI/2)*1;
		simpleFadeSinLerp.doIt = true;
	}

	public void HandleSimpleFadeSinLerpTick(float f)
	{
		// Overwrites the highlight's colour with white at the ticked alpha, discarding any fade
		// tween value.
		antHighlight.target.color = new Color(Color.white.r,Color.white.g,Color.white.b, f);
	}

	public override void Init ()
	{
		// Each call adds another subscription.
		simpleFadeSinLerp.Tick += HandleSimpleFadeSinLerpTick;
	}

	public override void Clean ()
	{
		_rotater = null;
		_bg = null;
		_ant = null;
		_antHighlight = null;
		_lerpRotPeriod = null;
		_lerpRotSpeed = null;
		_scanRot = null;
		simpleFadeSinLerp.Tick -= HandleSimpleFadeSinLerpTick;
	}
}
