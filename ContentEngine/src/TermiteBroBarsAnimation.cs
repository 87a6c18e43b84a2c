/*
 * Runs a row of bars whose fills and alphas follow the scan state. Idle drops them to a low fill
 * with staggered delays and half alpha. Animate starts an endless random fill loop for each bar,
 * with a random alpha. Hidden drops the fills and fades the bars out. Each state change first
 * stops the bars' current tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Core;

public class TermiteBroBarsAnimation : AnimationBase2 {
	
	public List<Image> barImages = new List<Image>();
	List<Icon> _bars;
	public List<Icon> bars
	{
		get
		{
			if(_bars == null)
			{
				_bars = new List<Icon>();

				for(int i = 0; i < barImages.Count; i++)
				{
					// Adding through bars is safe because _bars is already set at this point.
					bars.Add(new Icon(barImages[i]));
				}
			}
			return _bars;
		}
		set
		{
			_bars = value;
		}
	}

	Vector2 randFillRange = new Vector2(0, 1);
	Vector2 randTimeRange = new Vector2(0.2f, 0.4f);
	Vector2 randDelayRange = new Vector2(0.9f, 3.0f);
	Vector2 randLoopDelayRange = new Vector2(0, 1.0f);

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


			for(int i = 0; i < bars.Count; i++)
			{
				bars[i].Kill();
			}

			switch (value)
			{
				case ARChromeUI.ScanState.idle:
				{
					for(int i = 0; i < bars.Count; i++)
					{
						// Random delays of up to 0.6 seconds stagger the bars so they do not move
						// together.
						bars[i].Fill(0.1f, skipAnimations ? 0f : 0.3f).SetDelay(skipAnimations ? 0f : Random.Range(0f, 0.6f));
						bars[i].Fade(0.5f, skipAnimations ? 0f : 0.3f);
					}
				}
				break;
				case ARChromeUI.ScanState.animate:
				{
					for(int i = 0; i < bars.Count; i++)
					{
						DoRandomFillLoop(bars[i]);
						bars[i].Fade(Random.Range(0.5f, 1.0f), skipAnimations ? 0f : 0.3f);
					}
				}
				break;
				case ARChromeUI.ScanState.hidden:
				{
					for(int i = 0; i < bars.Count; i++)
					{
						bars[i].Fill(0.1f, skipAnimations ? 0f : 0.3f);
						bars[i].Fade(0f, skipAnimations ? 0f : 0.3f);
					}
				}
				break;
			}
		}
	}

	public Tweener DoRandomFillLoop(Icon icon)
	{
		// Waits 0.9 to 3 seconds, then fills to a random 0..1 over 0.2 to 0.4 seconds, then
		// repeats; skipAnimations does not shorten this loop.
		return icon.Fill(Random.Range(randFillRange.x, randFillRange.y), Random.Range(randTimeRange.x, randTimeRange.y)).SetDelay(Random.Range(randDelayRange.x, randDelayRange.y)).OnComplete(()=>
        {
			DoRandomFillLoop(icon);
        });
	}

	public override void Init ()
	{
	}

	public override void Clean ()
	{
		// The next read of bars rebuilds the list from barImages.
		bars = null;
	}
}
