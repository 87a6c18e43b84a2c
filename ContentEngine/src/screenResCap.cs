/*
 * Draws a small "pic" button in the top-left corner; pressing it waits one second, then saves a
 * screenshot at twice screen resolution to the persistent data folder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class screenResCap : MonoBehaviour {
    private bool isTakingPic = false;

	// Use this for initialization
	void Start () {
		
	}
	
	void OnGUI()  {
         // While a capture is pending the button is not drawn, so the coroutine cannot start
         // twice; each capture overwrites the same file.
         if (!isTakingPic && GUI.Button(new Rect (0f, 10f, 30f, 30f), "pic")){  //Button appears on top left hand corner. 
            isTakingPic = true;
            StartCoroutine("ScreenCapture");
        }
     }
     IEnumerator ScreenCapture(){
            yield return new WaitForSeconds(1f);
            Application.CaptureScreenshot(Application.persistentDataPath + "/UnityScreenCapture.png", 2); 
            isTakingPic = false;
     }
	void Update()  {
	}
}
