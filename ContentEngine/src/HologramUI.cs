/*
 * Shows one 3D hologram prefab under root, chosen by the bound hotspot item's hologramID, and
 * spins it slowly. Each DataBind destroys the previous instance and loads the new one from
 * Resources, and Hide destroys it as well. Child AnimationBase3 components follow the scan state
 * and skip flag set here. isRevealed records whether a hologram has been bound since the last
 * Hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HologramUIData
{
	public Client.Data.ARHotspotItem arHotspotItem;
}

public class HologramUI : UI
{
	string prefabPath;
	public HologramItem hologram;
	public Transform root;
	public _2dxFX_Hologram_RawImage hologramEffect;

	public enum ScanState
	{
		none,
		hidden,
		animate
	}

	private List<AnimationBase3> _animations;
	public bool isRevealed;

	private List<AnimationBase3> animations
	{
		get
		{
			if (_animations == null)
			{
				_animations = GetComponentsInChildren<AnimationBase3>().ToList();
			}
			return _animations;
		}
		set
		{
			_animations = value;
		}
	}

	private ScanState _currentScanState;

	public override void Init()
	{
	}

	public override IEnumerator DataBind(object d, bool animated)
	{
		// On the first bind after a hide, the animations are set to skip and to the hidden state,
		// so they start from hidden instead of tweening out.
		if (!isRevealed)
		{
			SetSkipAnimations(true);
			currentScanState = ScanState.hidden;
			isRevealed = false;
		}
		
		if (hologram != null && hologram.gameObject != null)
		{
			Destroy(hologram.gameObject);
			hologram = null;
		}
		HologramUIData data = VerifyDataType(d);
			prefabPath = data.arHotspotItem.hologramID;
		// Loads the asset at "Prefabs/" followed by hologramID from a Resources folder.
		GameObject clone = Instantiate(Resources.Load("Prefabs/" + data.arHotspotItem.hologramID)) as GameObject;
		if (hologram != null)
		{
			Debug.Log("HOLOGRAM ISN'T NULL DUMBY");
		}

		hologram = clone.GetComponent<HologramItem>();
		// Passing false keeps the prefab's local values, so the position and rotation reset below
		// apply in root's space.
		hologram.transform.SetParent(root, false);

		hologram.transform.localPosition = Vector3.zero;
		hologram.transform.localRotation = Quaternion.identity;
		// Each hologram prefab decides whether the hologram image effect is on.
		hologramEffect.enabled = hologram.UseHologramEffect;

		isRevealed = true;
		yield break;
	}

	public override IEnumerator Hide(bool animated)
	{
		// When animated, the animations tween to hidden. Otherwise they are told to skip first, so
		// they snap there.
		if (animated) 
		{
			currentScanState = ScanState.hidden;
		}
		else
		{
			SetSkipAnimations(true);
			currentScanState = ScanState.hidden;
		}

		if (hologram != null && hologram.gameObject != null)
		{
			Destroy(hologram.gameObject);
			hologram = null;
		}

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
		if (hologram != null)
		{
			// Rotates 20 degrees per second about its own up axis, so a full turn takes 18
			// seconds.
			hologram.transform.Rotate(Vector3.up, Time.deltaTime*20f);
		}
	}

	public ScanState currentScanState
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
			for (int i = 0; i < animations.Count; i++)
			{
				AnimationBase3 ab = animations[i];
				ab.currentScanState = value;
			}
		}
	}

	public void SetSkipAnimations(bool param)
	{
		for (int i = 0; i < animations.Count; i++)
		{
			AnimationBase3 ab = animations[i];
			ab.skipAnimations = param;
		}
	}

	private HologramUIData VerifyDataType(object data)
	{
		if (data.GetType() != GetDataType())
		{
			throw new Exception(GetType().ToString()+" expected an object of type "+GetDataType().ToString()+" from DataBind().");
		}
		return (HologramUIData)data;
	}

	public override Type GetDataType()
	{
		return typeof(HologramUIData);
	}


}
