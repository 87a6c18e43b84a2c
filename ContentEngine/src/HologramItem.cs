using UnityEngine;

/// <summary>
/// Attach this to a gameObject to indicate that this object contains a hologram component.
/// </summary>
public class HologramItem : MonoBehaviour
{
    public bool UseHologramEffect = true;

    // Use this for initialization
    void Start ()
    {
		
	}

    // Update is called once per frame
    void Update ()
    {
		
	}
}
