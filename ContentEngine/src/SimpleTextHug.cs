/*
 * Keeps latter placed against former every frame, either beside it or below it, using former's
 * rendered bounds so that size changes are followed.
 */
using UnityEngine;
using TMPro;

public class SimpleTextHug : MonoBehaviour {

	public TextMeshProUGUI former;
	public TextMeshProUGUI latter;
	public float customOffset = 0.0f;
	public bool horizontal = true;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(horizontal)
		{
			// Former at x 10, 40 units wide, offset 5 puts latter at x 55.
			latter.rectTransform.anchoredPosition = former.rectTransform.anchoredPosition + new Vector2(former.bounds.size.x + customOffset, 0);
		}
		else
		{
			// The y result is -height - offset whatever former's y is: former y 50, height 20,
			// offset 5 gives latter y -25.
			latter.rectTransform.anchoredPosition = former.rectTransform.anchoredPosition + new Vector2(0, -former.rectTransform.anchoredPosition.y - former.bounds.size.y - customOffset);
		}
	}
}
