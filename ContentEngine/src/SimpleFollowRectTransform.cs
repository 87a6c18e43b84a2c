/*
 * Each frame, moves this RectTransform 10% of the remaining way toward the target's world position
 * so it trails behind it. The factor is not scaled by time, so the follow speed depends on the
 * frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleFollowRectTransform : MonoBehaviour {


  public RectTransform canvas;
  public RectTransform target;
  RectTransform rectTransform;


	void Awake () {
    rectTransform = GetComponent<RectTransform>();
  }

	void Start () {
		
	}
	

	void Update () {
    Camera cam = Camera.main;

    rectTransform.position = Vector3.Lerp(rectTransform.position, target.position, 0.1f);

	}
}
