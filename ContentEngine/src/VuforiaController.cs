/*
 * Each frame, moves a wall camera toward either the AR camera's pose or a fixed framing transform,
 * and in camera mode copies the AR target's pose onto the wall target. Init snaps the wall camera
 * to the fixed framing and copies the AR camera's field of view. Start stores this object in the
 * static Instance field.
 */
using UnityEngine;
using Vuforia;

public class VuforiaController : MonoBehaviour {
	public static VuforiaController Instance;
	public enum LerpTarget {
		VuforiaCameraPosition,
		BeautifulPosition
	}

	public Transform VARBackgroundPlane;
	public Transform VAROmniCamera;
	public Transform VARCamera, VARTarget;
	public Transform wallCamera, wallTarget;
	public Transform beautifulTransform;

	public LerpTarget CurrentLerpTarget;

	public float toCameraLerpSpeed = 1f;
	public float toDefaultLerpSpeed = 0.1f;

	public ActiveStateAnnouncer asa;

	// Use this for initialization
	void Start () {
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		// The lerp factor is speed times frame time, so each frame closes a fraction of the
		// remaining gap; at 60 fps, a speed of 1 closes about 1.7% per frame, and the default 0.1
		// is ten times slower.
		if(wallCamera != null && wallTarget != null) {
			if(CurrentLerpTarget == LerpTarget.VuforiaCameraPosition) {
				wallCamera.position = Vector3.Lerp(wallCamera.position, VARCamera.position, toCameraLerpSpeed * Time.deltaTime);
				wallCamera.rotation = Quaternion.Lerp(wallCamera.rotation, VARCamera.rotation, toCameraLerpSpeed * Time.deltaTime);
				// The wall target follows only in camera mode; in BeautifulPosition it stays at
				// its last pose.
				wallTarget.position = VARTarget.transform.position;
				wallTarget.rotation = VARTarget.transform.rotation;
			} else if(CurrentLerpTarget == LerpTarget.BeautifulPosition) {
				wallCamera.position = Vector3.Lerp(wallCamera.position, beautifulTransform.position, toDefaultLerpSpeed * Time.deltaTime);
				wallCamera.rotation = Quaternion.Lerp(wallCamera.rotation, beautifulTransform.rotation, toDefaultLerpSpeed * Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// Needs wallCamera, wallTarget, beautifulTransform, VARTarget and VARCamera assigned, with
	/// Camera components on both cameras.
	/// </summary>
	public void Init() {
		wallCamera.position = beautifulTransform.position;
		wallCamera.rotation = beautifulTransform.rotation;
		wallTarget.position = VARTarget.transform.position;
		wallTarget.rotation = VARTarget.transform.rotation;
		wallCamera.GetComponent<Camera>().fieldOfView = VARCamera.GetComponent<Camera>().fieldOfView;
	}
}
