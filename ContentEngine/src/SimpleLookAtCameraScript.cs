using UnityEngine;

public class SimpleLookAtCameraScript : MonoBehaviour {

    public Camera cam;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Logs once per frame for as long as cam is unassigned. Otherwise nothing happens.
        if (cam != null)
        {
        }
        else
        {
            Debug.Log("cmon");
        }
	}

}
