/*
 * Sizes the attached RectTransform to the full screen in canvas units once Init is called.
 */
using UnityEngine;

public class SimpleSetRectSizeToScreenSize : MonoBehaviour {

    RectTransform _omniPanel;
    public RectTransform omniPanel
    {
        get
        {
            if (_omniPanel == null)
            {
                _omniPanel = GetComponent<RectTransform>();
            }
            return _omniPanel;
        }
    }

    public Canvas can;

	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {

	
	}

    public void Init(Canvas can) {
        // Pixels divided by scaleFactor give canvas units, e.g. a 1920 px wide screen at scale 2
        // gives a width of 960.
        omniPanel.sizeDelta = new Vector2(Screen.width/can.scaleFactor, Screen.height/ can.scaleFactor);
    }
}
