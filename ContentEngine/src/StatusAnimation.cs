/*
 * Drives a status display made of two texts and a list of colour splitters through idle, animate
 * and hidden states. Each state change ignores repeats, stops the previous state's tweens, and
 * then sets fades and the type/untype speed and direction of textB. Idle sets the splitters to a
 * 0.9 fill, and hidden does the same while fading them out. In animate, Update feeds each splitter
 * a clamped device-acceleration value every frame. skipAnimations turns the fades into 0-second
 * fades and makes typing 1000 characters per second, which still advances at most one character
 * per frame.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class StatusAnimation : AnimationBase2 {

	public TextMeshProUGUI textA;
	public TextMeshProUGUI textB;
	/// <summary>
	/// Built lazily by the textAIcon and textBIcon getters; Clean nulls them so the next read
	/// rebuilds them.
	/// </summary>
	public Icon _textAIcon;
	public Icon _textBIcon;
	public SimpleTextTypingUnTyping textBTypeUnType;
	public List<SimpleDoubleColorSplitter> allSplitters = new List<SimpleDoubleColorSplitter>();
	bool watchIpadAccelData = false;

	public Icon textAIcon
	{
		get
		{
			if(_textAIcon == null)
			{
				_textAIcon = new Icon(textA);
			}
			return _textAIcon;
		}
	}

	public Icon textBIcon
	{
		get
		{
			if(_textBIcon == null)
			{
				_textBIcon = new Icon(textB);
			}
			return _textBIcon;
		}
	}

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

			//Kill stuff from the prior state
			for(int i = 0; i < allSplitters.Count; i++)
			{
				allSplitters[i].Kill();
			}
			textAIcon.Kill();
			textBIcon.Kill();

			// Tracking stays off unless the new state is animate.
			watchIpadAccelData = false;

			switch (value)
			{
				case ARChromeUI.ScanState.idle:
				{
					textAIcon.Fade(0.9f, skipAnimations ? 0f : 0.3f);
					textBIcon.Fade(0.9f, skipAnimations ? 0f : 0.3f);

					// Idle erases textB at 10 characters per second; animate types it at 10 and
					// hidden erases it at 30.
					textBTypeUnType.SetClockSpeed(skipAnimations ? 1000f : 10);
					textBTypeUnType.SetMode(SimpleTextTypingUnTyping.Mode.back);
					for(int i = 0; i < allSplitters.Count; i++)
					{
						allSplitters[i].MoveToNewFill(0.9f, skipAnimations);
						allSplitters[i].Fade(0.6f, skipAnimations ? 0f : 0.3f);
					}
				}
				break;
				case ARChromeUI.ScanState.animate:
				{
					textAIcon.Fade(1f, skipAnimations ? 0f : 0.3f);
					textBIcon.Fade(1f, skipAnimations ? 0f : 0.3f);

					textBTypeUnType.SetClockSpeed(skipAnimations ? 1000f : 10);
					textBTypeUnType.SetMode(SimpleTextTypingUnTyping.Mode.forward);
					for(int i = 0; i < allSplitters.Count; i++)
					{
						// Set inside the loop, so tracking only starts when allSplitters has at
						// least one entry.
						watchIpadAccelData = true;
						allSplitters[i].Fade(1f, skipAnimations ? 0f : 0.3f);
					}
				}
				break;
				case ARChromeUI.ScanState.hidden:
				{
					textAIcon.Fade(0f, skipAnimations ? 0f : 0.3f);
					textBIcon.Fade(0f, skipAnimations ? 0f : 0.3f);

					textBTypeUnType.SetClockSpeed(skipAnimations ? 1000f : 30);
					textBTypeUnType.SetMode(SimpleTextTypingUnTyping.Mode.back);
					for(int i = 0; i < allSplitters.Count; i++)
					{
						allSplitters[i].MoveToNewFill(0.9f, skipAnimations);
						allSplitters[i].Fade(0f, skipAnimations ? 0f : 0.3f);
					}
				}
				break;
			}
		}
	}



	void Update()
	{
		if(watchIpadAccelData)
		{
			for(int i = 0; i < allSplitters.Count; i++)
			{
				allSplitters[i].SetToNewFillUsingIpadAccelData(GetClampedAccelDataByIndex(i));
			}
		}
	}

	/// <summary>
	/// Indices 0 to 5 each have their own formula, and any other index gives 0. Each result is
	/// clamped to 0..1: with acceleration x 0.1, index 0 gives 0.7, and any negative x gives 0 for
	/// index 0.
	/// </summary>
	public float GetClampedAccelDataByIndex(int i)
	{
		switch(i)
		{
			case 0:
			return Mathf.Clamp(Input.acceleration.x * 7, 0, 1);
			case 1:
			// Sign matters: x 0.5 and y -0.5 give -1.5, which is clamped to 0.
			return Mathf.Clamp(Input.acceleration.x * Input.acceleration.y * 6, 0, 1);
			case 2:
			return Mathf.Clamp(Input.acceleration.x * Input.acceleration.z * 7, 0, 1);
			case 3:
			return Mathf.Clamp(Input.acceleration.x * Input.acceleration.y * 8, 0, 1);
			case 4:
			return Mathf.Clamp(Input.acceleration.x * Input.acceleration.z * 8, 0, 1);
			case 5:
			return Mathf.Clamp(Input.acceleration.x * Input.acceleration.z * 4, 0, 1);
		}

		return 0;
	}

	/// <summary>
	/// Each completed move restarts itself with a freshly sampled value, so the chain runs until
	/// the tween is killed; i must be a valid index into allSplitters.
	/// </summary>
	public void DoLoopingAccelDataTween(int i)
	{
		allSplitters[i].MoveToNewFillUsingIpadAccelData(GetClampedAccelDataByIndex(i)).OnComplete(()=>
		                                                                                          {
			DoLoopingAccelDataTween(i);
		});
	}
	
	// Use this for initialization
	public override void Init ()
	{
	}

	public override void Clean ()
	{
		_textAIcon = null;
		_textBIcon = null;
	}
}
