/*
 * While doIt is set, advances a timer at speed per second and raises Tick with its sine. Each
 * cycle rises from 0 to 1 and falls back over pi/speed seconds, then restarts.
 */
using UnityEngine;


public class SimpleFadeSinLerp : MonoBehaviour {

  public bool doIt = true;
  public float speed = 1f;
  public float currentTime;

  public delegate void TickHandler(float f);
  public event TickHandler Tick;

	void Start () {
		
	}
	

	void Update () {
    if (!doIt) return;

    currentTime += Time.deltaTime * speed;
    // Wrapping at pi keeps the sine non-negative, and any overshoot is dropped. At speed 1, one
    // pulse lasts about 3.14 s.
    if (currentTime > Mathf.PI) {
      currentTime = 0f;      
    }

    if (Tick != null) Tick(Mathf.Sin(currentTime));
	}
}
