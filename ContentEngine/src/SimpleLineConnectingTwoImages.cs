/*
 * Keeps lineImage stretched between images a and b on every frame. Both world positions are
 * projected to screen pixels and turned into canvas units with y measured downward. The line is
 * then sized to their distance, placed at a and rotated toward b.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SimpleLineConnectingTwoImages : AnimationBase2
{
	public Image a;
	public Image b;
	public Image lineImage;
	CustomAnimationBase.Icon _line;

	public CustomAnimationBase.Icon line
	{
		get
		{
			if(_line == null)
			{
				_line = new CustomAnimationBase.Icon(lineImage);
			}
			return _line;
		}
		set
		{
			_line = value;
		}
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector2 originScreenPixelPos = RectTransformUtility.WorldToScreenPoint(cam, a.transform.position);
		// y is flipped so 0 is the top edge: on a 1000x1000 screen, a at pixel (100, 500) becomes
		// (0.1, 0.5).
		Vector2 originNormalizedPos = new Vector2(originScreenPixelPos.x / Screen.width, 1 - originScreenPixelPos.y / Screen.height);
		// Dividing by scaleFactor turns pixels into canvas units; at factor 2 a 1000-pixel screen
		// spans 500 units.
		Vector2 originCanvasPixelPos = new Vector2(Screen.width / canvas.scaleFactor * originNormalizedPos.x, Screen.height / canvas.scaleFactor * originNormalizedPos.y);
		Vector2 destinationScreenPixelPos = RectTransformUtility.WorldToScreenPoint(cam, b.transform.position);
		Vector2 destinationNormalizedPos = new Vector2(destinationScreenPixelPos.x / Screen.width, 1 - destinationScreenPixelPos.y / Screen.height);
		Vector2 destinationCanvasPixelPos = new Vector2(Screen.width / canvas.scaleFactor * destinationNormalizedPos.x, Screen.height / canvas.scaleFactor * destinationNormalizedPos.y);
		Vector2 delta = new Vector2(destinationCanvasPixelPos.x - originCanvasPixelPos.x, destinationCanvasPixelPos.y - originCanvasPixelPos.y);
		// The angle is measured with y pointing down, so it is negated below: b at pixel (300,
		// 300) gives delta (200, 200), 45 degrees, z = -45, about 282.8 long.
		float angle = Mathf.Atan2 (delta.y, delta.x);

		line.target.rectTransform.sizeDelta = new Vector2(Vector2.Distance(originCanvasPixelPos, destinationCanvasPixelPos), 2);
		line.target.transform.position = a.transform.position;
		line.target.transform.localEulerAngles = new Vector3 (0, 0, angle * Mathf.Rad2Deg * -1);
	}

	public override void Init ()
	{
	}

	public override void Clean ()
	{
		// The next read of line rebuilds the wrapper from lineImage.
		line = null;
	}
}
