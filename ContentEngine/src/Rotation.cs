/*
 * Rotates this object in world space from a mouse drag. While the primary button is held, the spin
 * rate is proportional to the distance from where the press began. After release, that rate decays
 * by drag each frame, which gives an inertial spin.
 */
using Vuforia;

using UnityEngine;
using DG.Tweening;

public class Rotation : MonoBehaviour {



  public float speed = 50f;
  public float drag = 0.95f;

  private float inertiaX;
  private float inertiaY;
  private float startX;
  private float startY;
  private bool dragging;

  void Start () {
	
	}
	
	void Update () {


    if (Input.GetMouseButton(0)) {

      if (!dragging) {
        dragging = true;
        startX = Input.mousePosition.x;
        startY = Input.mousePosition.y;
      }

      // Offsets become degrees per second once multiplied by speed: a 60 px drag right gives
      // inertiaX 1.0, which is -50 °/s about world Y.
      inertiaX = (Input.mousePosition.x - startX) * 0.01667f;
      inertiaY = (Input.mousePosition.y - startY) * 0.025f;

      transform.Rotate(new Vector3(inertiaY, -inertiaX, 0f) * Time.deltaTime * speed, Space.World);
 
    } else {
      dragging = false;
      // The decay is per frame, not per second: at 0.95 the spin halves in about 14 frames.
      inertiaX *= drag;
      inertiaY *= drag;
      
      transform.Rotate(new Vector3(inertiaY, -inertiaX, 0f) * Time.deltaTime * speed, Space.World);
    }
	}


}
