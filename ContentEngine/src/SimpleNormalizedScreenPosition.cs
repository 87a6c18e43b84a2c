/*
 * While anything subscribes, reports this object's screen position every frame, normalized to 0..1
 * with the origin at the bottom-left.
 */
using UnityEngine;

public class SimpleNormalizedScreenPosition : MonoBehaviour {

	public Camera cam;
	public delegate void NormalizedScreenPositionHandler(SimpleNormalizedScreenPosition snsp, Vector2 np);
	public event NormalizedScreenPositionHandler NormalizedPosition;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The projection is skipped entirely when nothing listens.
		if(NormalizedPosition != null)
		{
			Vector2 nPixPos = RectTransformUtility.WorldToScreenPoint(cam, transform.position);
			// No y flip here: pixel (500, 250) on a 1000x500 screen gives (0.5, 0.5).
			Vector2 np = new Vector2(nPixPos.x / Screen.width, nPixPos.y / Screen.height);
			NormalizedPosition(this, np);
		}
	}
}
