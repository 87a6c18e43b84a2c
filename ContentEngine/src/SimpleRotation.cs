/*
 * Spins its object about the local forward axis at 50 degrees per second.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

        transform.Rotate(Vector3.forward, Time.deltaTime * 50);

    }

}
