/*
 * Drives the audio and child AnimationBase components of a scanning screen through a five-value
 * scan state. DataBind starts a looping scanning sound at volume zero. Each state change passes
 * the state to every animation, then fades that sound and plays a cue. Hide stops the sound and
 * drops the cached animation list.
 */
using UnityEngine;
using System.Collections;
using ContentEngine.Core.Assets;
using ContentEngine.Unity;
using ContentEngine.Core.References;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ContentEngine;

public class IdleUIData
{

}

public class IdleUI : UI
{
	public enum ScanState
	{
		none,
		hidden,
        idle,
        scanning,
        found
	}

	private List<AnimationBase> _animations;

	private List<AnimationBase> animations
	{
		get
		{
			if (_animations == null)
			{
				_animations = GetComponentsInChildren<AnimationBase>().ToList();
			}
			return _animations;
		}
		set
		{
			_animations = value;
		}
	}

	private AudioSource scanningSound;

	public event System.Action OnScanningComplete;

	public override void Init()
	{
	}

	public override IEnumerator DataBind(object d, bool animated)
	{
		IdleUIData data = VerifyDataType(d);

		// The looping sound is kept so that state changes can fade it in and out.
		scanningSound = AudioManager.Instance.Play("scanning", 0f, true);
		yield break;
	}

	public override IEnumerator Hide(bool animated)
	{
		if (scanningSound != null)
		{
			scanningSound.Stop();
		}
		scanningSound = null;
        // Dropping the cache makes the next access search the children again.
        animations = null;

		yield break;
        
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	void Update()
	{
	    
	}

	private ScanState _currentScanState;
	public ScanState currentScanState
	{
		get
		{
			return _currentScanState;
		}
		set
		{
			// Repeating the current state does nothing, so cue sounds play once per real change.
			if (_currentScanState == value) 
			{
				return;
			}
			_currentScanState = value;
			for (int i = 0; i < animations.Count; i++)
			{
				AnimationBase ab = animations[i];
				ab.currentScanState = value;
			}

			// hidden and idle fade the loop to 0 over 0.5 s, with idle also playing signal-lost.
			// scanning plays signal-found and fades to 0.5. found plays lock-on and fades to 0 in
			// 0.25 s. none changes no sound.
			switch(value)
            {
                case ScanState.hidden:
                    scanningSound.DOFade(0f, 0.5f);
                    break;
                case ScanState.idle:
                    scanningSound.DOFade(0f, 0.5f);
					AudioManager.Instance.Play("signal-lost", 1f);
                    break;
                case ScanState.scanning:
					AudioManager.Instance.Play("signal-found", 1f);
					scanningSound.DOFade(0.5f, 0.5f);
                    break;
                case ScanState.found:
					AudioManager.Instance.Play("lock-on", 0.75f);
					scanningSound.DOFade(0f, 0.25f);
                    break;
            }
		}
	}

	public void SetSkipAnimations(bool param)
	{
		for (int i = 0; i < animations.Count; i++)
		{
			AnimationBase ab = animations[i];
			ab.skipAnimations = param;
		}
	}

	public void OnGUI()
	{
	}

	private IdleUIData VerifyDataType(object data)
	{
		if (data.GetType() != GetDataType())
		{
			throw new Exception(GetType().ToString()+" expected an object of type "+GetDataType().ToString()+" from DataBind().");
		}
		return (IdleUIData)data;
	}

	public override Type GetDataType()
	{
		return typeof(IdleUIData);
	}


}
