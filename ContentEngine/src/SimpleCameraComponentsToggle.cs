/*
 * Draws two immediate-mode GUI buttons at fixed pixel positions that toggle the
 * tonemapping/colour-grading effect and the anti-aliasing camera effect.
 */
using UnityEngine;

public class SimpleCameraComponentsToggle : MonoBehaviour {

  public UnityStandardAssets.CinematicEffects.TonemappingColorGrading tm;
  public UnityStandardAssets.CinematicEffects.AntiAliasing aa;


	void Start () {
		
	}
	
	void Update () {
		
	}


  public void OnGUI() {

    if (GUI.Button(new Rect(1000, 70, 80, 30), "Tonemappping")) {
      // The toggle reads isActiveAndEnabled, so on an inactive GameObject a click always sets
      // enabled to true.
      tm.enabled = !tm.isActiveAndEnabled;
    }

    if (GUI.Button(new Rect(1000, 100, 80, 30), "AntiAliasing")) {
      aa.enabled = !aa.isActiveAndEnabled;
    }
  }
}
