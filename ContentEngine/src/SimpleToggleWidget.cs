/*
 * A two-position switch: each pointer down flips toggle, which slides dot to the box's right edge
 * or back to 0 over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class SimpleToggleWidget : MonoBehaviour, IPointerDownHandler
{
	bool _toggle = false;
	public bool toggle
	{
		get
		{
			return _toggle;
		}
		set
		{
			_toggle = value;
			// Stops any slide in progress so rapid taps do not fight.
			dot.DOKill();
			if(_toggle)
			{
				// Right edge: a 100-wide box with a 40-wide dot gives x 60.
				dot.DOAnchorPosX(box.sizeDelta.x - dot.sizeDelta.x, 0.3f);
			}
			else
			{
				dot.DOAnchorPosX(0f, 0.3f);
			}
		}
	}
	public RectTransform box;
	public RectTransform dot;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnPointerDown(PointerEventData data)
	{
		toggle = !toggle;
	}
}
