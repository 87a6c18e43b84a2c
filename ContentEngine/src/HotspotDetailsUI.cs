/*
 * Fills a details panel with the localized title and two body texts of one hotspot item, and hides
 * the panel through a single AnimationBase2. isRevealed tracks whether the panel has been bound
 * since it was last hidden. The close button plays a sound and then raises CloseButtonClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ContentEngine.Core.References;
using ContentEngine.Unity;
using System.Collections;
using TMPro;
using DG.Tweening;
using Client.Data;
using PELVENIX.Async;

public class HotspotDetailsUIData
{
	public ARHotspotItem arHotspot;
}

public class HotspotDetailsUI : UI
{
	public AnimationBase2 mainAnimation;
	public TextMeshProUGUI title;
	public TextMeshProUGUI bodyA;
	public TextMeshProUGUI bodyB;
	public RectTransform rootPanel;
	
	public bool isRevealed;

	public System.Action CloseButtonClick;

	public override void Init()
	{
	}

	public override IEnumerator DataBind(object d, bool animated)
	{
		HotspotDetailsUIData data = VerifyDataType(d);

		// On the first bind the animation snaps to hidden, so it later reveals from the hidden
		// state.
		if (!isRevealed)
		{
			mainAnimation.skipAnimations = true;
			mainAnimation.currentScanState = ARChromeUI.ScanState.hidden;
		}

		title.text = data.arHotspot.infoTitle.Get().GetLocalizedString();
		// Turns each literal backslash-n pair in the localized text into a real line break.
		bodyA.text = data.arHotspot.infoBodyA.Get().GetLocalizedString().Replace(@"\n","\n");
		bodyB.text = data.arHotspot.infoBodyB.Get().GetLocalizedString().Replace(@"\n","\n");
		isRevealed = true;
		yield break;
	}

	public override IEnumerator Hide(bool animated)
	{
		mainAnimation.currentScanState = ARChromeUI.ScanState.hidden;
		// isRevealed stays true during this 0.6 s wait, so a bind arriving meanwhile does not snap
		// the animation.
		yield return new V3WaitForSeconds(0.6f);
		isRevealed = false;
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

	public void HandleCloseButtonClick()
	{
		AudioManager.Instance.Play("Popup_Close", 0.5f, false);
		if (CloseButtonClick != null)
		{
			CloseButtonClick();
		}
	}

	private HotspotDetailsUIData VerifyDataType(object data)
	{
		if (data.GetType() != GetDataType())
		{
			throw new Exception(GetType().ToString()+" expected an object of type "+GetDataType().ToString()+" from DataBind().");
		}
		return (HotspotDetailsUIData)data;
	}

	public override Type GetDataType()
	{
		return typeof(HotspotDetailsUIData);
	}


}
