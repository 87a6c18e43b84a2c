/*
 * Sets this RectTransform's height to the sum of the target heights plus padding, keeping its
 * width. The sum is computed once in Start and reapplied every frame, so later size changes of the
 * targets are not picked up.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleContainerAutoSizer : MonoBehaviour {

  public RectTransform thisRectTransform;
  public List<RectTransform> allTargets = new List<RectTransform>();
  public float additionalVerticalPadding;
  float totalHeight = 0f;

	void Start () {
    for (int i = 0; i < allTargets.Count; ++i) {
      // Heights of 40 and 60 with padding 10 give 110.
      totalHeight += allTargets[i].sizeDelta.y;
    }
    totalHeight += additionalVerticalPadding;
	}
	

	void Update () {
    thisRectTransform.sizeDelta = new Vector2(thisRectTransform.sizeDelta.x, totalHeight);
	}
}
