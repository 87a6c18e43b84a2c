/*
 * Places a UI element from a normalized screen point, offset so the position is relative to a
 * centered omniPanel. Update only checks target for null.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleFollowObjectIn3DSpace : MonoBehaviour {


  public Transform target;
  public RectTransform rectTransform;
  public Camera cam;
  public Canvas canvas;
  public CanvasScaler canvasScaler;
  public RectTransform omniPanel;

	void Start () {
	}
	

	void Update () {
    if (target == null) return;
	 
	}

  public void HandleNormalizedPosition(Vector2 normalizedScreenPoint) {
    // The point is scaled to canvas units. On a 2048×1536 screen with scaleFactor 2, (0.5, 0.5)
    // gives (512, 384). An 800×600 omniPanel gives a delta of (112, 84), so the result is (400,
    // 300).
    Vector2 anchoredPosition = new Vector2(normalizedScreenPoint.x * Screen.width / canvas.scaleFactor, normalizedScreenPoint.y * Screen.height / canvas.scaleFactor);

    RectTransform rt  = canvas.gameObject.transform as RectTransform;

    Vector2 delta = new Vector2((Screen.width / canvas.scaleFactor - omniPanel.rect.width) / 2f, 
      (Screen.height / canvas.scaleFactor - omniPanel.rect.height) / 2f);

    rectTransform.anchoredPosition = anchoredPosition - delta;

  }

  public void OnGUI() {
    }

}
