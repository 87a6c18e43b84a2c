/*
 * Slides a video launch button between its original anchored position and a spot 300 units lower,
 * switching its interactivity on or off to match, and passes clicks on to Click. Init must run
 * before ShowButton or HideButton, because it caches the button's RectTransform and starting
 * position.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VideoLaunchUIData
{

}

public class VideoLaunchUI : UI
{
	public System.Action Click;

	public Button button;

	public Vector2 cachedPosition = Vector2.zero;

	public RectTransform rectTransform;

	public override void Init()
	{
		rectTransform = button.transform as RectTransform;
		// The position at Init is the resting spot that ShowButton returns to.
		cachedPosition = rectTransform.anchoredPosition;
	}

	public override IEnumerator DataBind(object d, bool animated)
	{
		VideoLaunchUIData data = VerifyDataType(d);

		yield break;
	}

	public override IEnumerator Hide(bool animated)
	{
		yield break;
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

	public void HandleButtonClick()
	{
		if (Click != null)
		{
			Click();
		}
	}

	public void ShowButton() 
	{
		button.interactable = true;
		// Stops any tweens running on the button image before the 0.4 s slide back starts.
		button.image.rectTransform.DOKill();
		rectTransform.DOAnchorPos(cachedPosition, 0.4f);
	}

	public void HideButton() 
	{
		button.interactable = false;
		button.image.rectTransform.DOKill();
		// Moves 300 units down from the cached spot; a cached y of 120 ends at -180.
		rectTransform.DOAnchorPos(new Vector2(cachedPosition.x, cachedPosition.y - 300f), 0.4f);
	}

	private VideoLaunchUIData VerifyDataType(object data)
	{
		if (data.GetType() != GetDataType())
		{
			throw new Exception(GetType().ToString()+" expected an object of type "+GetDataType().ToString()+" from DataBind().");
		}
		return (VideoLaunchUIData)data;
	}

	public override Type GetDataType()
	{
		return typeof(VideoLaunchUIData);
	}


}
