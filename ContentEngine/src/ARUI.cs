/*
 * Places clickable 3D hotspot markers on a tracked target from an ARUIData list and turns clicks
 * on them into this class's Click event. DataBind reconciles the markers with the list and keeps
 * two dictionaries, one from each item to its marker and one from each marker back to its item.
 * Hide tears every marker down. Screen clicks arrive from the click panel as normalized points,
 * are raycast into the scene and passed on to the marker that was hit. Child AnimationBase2
 * components get the canvas and camera on bind, follow the scan state and are cleaned on hide,
 * while Update sets a looping sound's volume from the camera's distance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using ContentEngine.Core.References;
using DG.Tweening;
using Vuforia;
using ContentEngine.Unity;
using UnityEngine.UI;
using Client.Data;

public class ARUI : UI
{
	/// <summary>
	/// Init and Hide deactivate this and DataBind activates it; Update measures the camera's
	/// distance to its position.
	/// </summary>
	public Transform target;
	public Transform hotspotsRoot3D;
	public Transform hotspotsRoot2D;
	public GameObject prefab3D;
	public RectTransform omniPanel;
	
	public SimpleNormalizedScreenPositionClick clickPanel;

	public Canvas canvas;
	public CanvasScaler canvasScaler;
	public Camera cam;
	/// <summary>
	/// Aims each marker's look-at script and also casts the click rays, so markers and hits share
	/// one view.
	/// </summary>
	public Camera vuforiaMimicCamera;
	public Transform proxyCameraDefaultPosition;

	public DepthMaskAnimation depthMaskAnimation;
	public DepthMaskCircleAnimation depthMaskCircleAnimation;

	private List<AnimationBase2> _animations;

	/// <summary>
	/// Filled lazily from child components on first access. An empty search leaves the field null,
	/// so the next access searches again.
	/// </summary>
	private List<AnimationBase2> animations
	{
		get
		{
			if (_animations == null)
			{
				_animations = GetComponentsInChildren<AnimationBase2>().ToList();
				if (_animations.Count == 0)
				{
					_animations = null;
				}
			}
			return _animations;
		}
		set
		{
			_animations = value;
		}
	}

	private AudioSource termiteInfestationSound;

	public delegate void ClickHandler(ScalarReference<ARHotspotItem> hotspotItem);
	public event ClickHandler Click;

	public delegate void NormalizedScreenPositionHandler(ARHotspotItem arHotspotItem, Vector2 np);
	public event NormalizedScreenPositionHandler NormalizedPosition;

	private ARChromeUI.ScanState _currentScanState;

	/// <summary>
	/// Keyed by hotspot item. reverseHotspots3D is rebuilt from it after each bind so that a
	/// clicked marker can be mapped back to its item.
	/// </summary>
	public Dictionary<ARHotspotItem,ExampleNodeAnimation> hotspots3D = new Dictionary<ARHotspotItem,ExampleNodeAnimation>();
	public Dictionary<ExampleNodeAnimation,ARHotspotItem> reverseHotspots3D = new Dictionary<ExampleNodeAnimation,ARHotspotItem>();

	public override void Init()
	{
		// The target stays inactive until DataBind switches it on.
		target.gameObject.SetActive(false);
		clickPanel.Click +=  HandleClickPanelClick;
	}

	public override IEnumerator DataBind(object d, bool animated)
	{
		ARUIData data = VerifyDataType(d);

		// Starts looping at volume zero; Update raises it as the camera nears the target. A sound
		// from an earlier bind is stopped first.
		if (termiteInfestationSound != null) termiteInfestationSound.Stop();
		termiteInfestationSound = AudioManager.Instance.Play("Termites_marching", 0f, true);

		target.gameObject.SetActive(true);
		// Snapshot of the current keys. Each key matched by the new list is struck off, and
		// whatever remains is destroyed below. For existing {A, B} and data [B, C], B is moved, C
		// is created and A is destroyed.
		List<ARHotspotItem> reverse3DList = new List<ARHotspotItem>();
		foreach (var item in hotspots3D)
		{
			reverse3DList.Add(item.Key);
		}

		for (int i = 0; i < data.arHotspotItems.Count; i++)
		{
			ARHotspotItem arHotspotItem = data.arHotspotItems[i];
			// An item listed twice in the data is struck off the first time. The second pass then
			// reaches Add with a key already present, which throws.
			if (reverse3DList.Contains(arHotspotItem))
			{
				ExampleNodeAnimation ena = hotspots3D[arHotspotItem];
				ena.transform.localPosition = new Vector3(arHotspotItem.hotspotX, arHotspotItem.hotspotY, arHotspotItem.hotspotZ);
				reverse3DList.Remove(arHotspotItem);
			}
			else
			{
				var clone = Instantiate(prefab3D);
				clone.GetComponent<SimpleLookAtCameraScript>().cam = vuforiaMimicCamera;
				ExampleNodeAnimation ena2 = clone.GetComponent<ExampleNodeAnimation>();
				ena2.Click += HandleExampleNodeAnimationClick;
				// Parented first, so the scale, rotation and position set next are relative to
				// hotspotsRoot3D.
				clone.transform.parent = hotspotsRoot3D;
				clone.transform.localScale = Vector3.one*0.03f;
				clone.transform.localEulerAngles = new Vector3(0,0,0); 
				clone.transform.localPosition = new Vector3(arHotspotItem.hotspotX,arHotspotItem.hotspotY,arHotspotItem.hotspotZ);
				hotspots3D.Add(arHotspotItem, ena2);
			}
		}
		for (int i = reverse3DList.Count-1; i >= 0; i--)
		{
			ExampleNodeAnimation ena = hotspots3D[reverse3DList[i]];		
			// Unsubscribing before Destroy stops a removed marker from calling back into this
			// class.
			ena.Click -= HandleExampleNodeAnimationClick;
			hotspots3D.Remove(reverse3DList[i]);
			Destroy(ena.gameObject);
		}

		// Built from scratch so that destroyed markers leave no entries behind.
		reverseHotspots3D = new Dictionary<ExampleNodeAnimation, ARHotspotItem>();
		foreach (var item in hotspots3D)
		{
			reverseHotspots3D.Add(item.Value,item.Key);
		}

		for (int i = 0; i < animations.Count; i++)
		{
			AnimationBase2 ab = animations[i];
			// Canvas, scaler and camera are assigned before Init runs, so Init sees them in place.
			ab.canvas = canvas;
			ab.canvasScaler = canvasScaler;
			ab.cam = cam;
			ab.Init();
		}
    	yield break;
    }

    public override IEnumerator Hide(bool animated)
    {
    	// Clears the controller's wall camera and target references while this UI is hidden.
    	VuforiaController.Instance.wallCamera = null;
		VuforiaController.Instance.wallTarget = null;
		if (termiteInfestationSound != null)
		{
			termiteInfestationSound.Stop();
			termiteInfestationSound = null;
		}
		List<ARHotspotItem> reverse3DList = new List<ARHotspotItem>();
		foreach (var item in hotspots3D)
		{
			reverse3DList.Add(item.Key);
		}
		// Removes every marker, unsubscribing each one before it is destroyed, as DataBind does
		// for stale markers.
		for (int i = reverse3DList.Count-1; i >= 0; i--)
		{
			ExampleNodeAnimation ena = hotspots3D[reverse3DList[i]];
			ena.Click -= HandleExampleNodeAnimationClick;
			hotspots3D.Remove(reverse3DList[i]);
			Destroy(ena.gameObject);
		}
		reverseHotspots3D.Clear();
		target.gameObject.SetActive(false);
		for (int i = 0; i < animations.Count; i++)
		{
			AnimationBase2 ab = animations[i];
			ab.canvas = null;
			ab.canvasScaler = null;
			ab.cam = null;
			ab.Clean();
		}
		// Clearing and then nulling the list makes the next access search the children again.
		animations.Clear();
		animations = null;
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
    	if (termiteInfestationSound != null)
		{
			float volume = 0;
			// The sound is audible only in the animate and idle scan states; in every other state
			// its volume is forced to 0.
			if (currentScanState == ARChromeUI.ScanState.animate || currentScanState == ARChromeUI.ScanState.idle)
			{
				// Volume falls linearly with world distance. At 0.25 units away it is 0.75, and at
				// 1 unit or more it is 0.
				volume = Mathf.Clamp(1f - Vector3.Distance(target.position, Camera.main.transform.position), 0f, 1f);
			}
			termiteInfestationSound.volume = volume;
		}
    }

    public void HandleClickPanelClick(SimpleNormalizedScreenPositionClick snsp, Vector2 np)
	{
		Debug.Log(np);

		// The click panel delivers a 0..1 point; back in screen pixels it is cast through the mimic
		// camera, so hits line up with the 3D markers.
		Ray ray = vuforiaMimicCamera.ScreenPointToRay(new Vector2(np.x * Screen.width, np.y * Screen.height));
		RaycastHit[] hits;
		// Returns every collider within 10000 units along the ray, not only the nearest, so
		// markers stacked along one ray are each clicked.
		hits = Physics.RaycastAll(ray, 10000);
		foreach(RaycastHit hit in hits)
		{
			Debug.Log(hit.collider.gameObject);
			// The collider sits on a child object. The tag and the ExampleNodeAnimation are read
			// from that child's parent.
			if (hit.collider.gameObject.transform.parent.gameObject.tag == "hotspot")
			{
				ExampleNodeAnimation ena = hit.collider.transform.parent.gameObject.GetComponent<ExampleNodeAnimation>();
				ena.SimulateClick();
				Debug.Log("hotspot");
			}
		}
	}

	public void HandleExampleNodeAnimationClick(ExampleNodeAnimation ena)
	{
		// Maps the marker back to its item. A marker missing from reverseHotspots3D makes the
		// lookup throw.
		HandleButtonClick(new ScalarReference<ARHotspotItem>(reverseHotspots3D[ena]));
	}

	public void HandleButtonClick(ScalarReference<ARHotspotItem> hotspotItem)
	{
		// The navigation sound plays even when Click has no subscribers.
		AudioManager.Instance.Play("Navigation2", 0.5f, false);
		if (Click != null)
		{
			Click(hotspotItem);
		}
	}

	public ARChromeUI.ScanState currentScanState
	{
		get
		{
			return _currentScanState;
		}
		set
		{
			// Setting the current state again does nothing and does not touch the animations.
			if (_currentScanState == value) 
			{
				return;
			}
			_currentScanState = value;
			for (int i = 0; i < animations.Count; i++)
			{
				AnimationBase2 ab = animations[i];
				ab.currentScanState = value;
				Debug.Log(ab);
			}
		}
	}

	public void SetSkipAnimations(bool param)
	{
		for (int i = 0; i < animations.Count; i++)
		{
			AnimationBase2 ab = animations[i];
			ab.skipAnimations = param;
		}
	} 

	private ARUIData VerifyDataType(object data)
	{
		// Requires the exact type, so a subclass is rejected. A null argument fails at GetType
		// with a NullReferenceException.
		if (data.GetType() != GetDataType())
		{
			throw new Exception(GetType().ToString()+" expected an object of type "+GetDataType().ToString()+" from DataBind().");
		}
		return (ARUIData)data;
	}

	public override Type GetDataType()
	{
		return typeof(ARUIData);
	}


}
