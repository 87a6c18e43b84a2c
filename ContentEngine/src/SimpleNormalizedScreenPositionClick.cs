/*
 * On pointer down, raises Click with the pointer's screen position divided by the screen size, so
 * the bottom-left is (0, 0) and the top-right is (1, 1).
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleNormalizedScreenPositionClick : MonoBehaviour, IPointerDownHandler {

	public Camera cam;
	public delegate void NormalizedScreenPositionHandler(SimpleNormalizedScreenPositionClick snsp, Vector2 np);
	public event NormalizedScreenPositionHandler Click;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// The event is raised only when there are subscribers.
		if(Click != null)
		{
			Vector2 c = new Vector2(eventData.position.x / Screen.width, eventData.position.y / Screen.height);
			Click(this, c);
		}
	}
}
