using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SimpleRotater : MonoBehaviour {

	public Image image;
	public float rotateSpeed = 1;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// rotateSpeed is degrees per second; a negative value spins clockwise.
		image.transform.Rotate(0, 0, rotateSpeed * Time.deltaTime);
	}
}
