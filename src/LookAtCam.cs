/*
 * Turns this object every frame to face the race camera.
 */
using UnityEngine;

public class LookAtCam : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {

	}

    void Update()
    {
        this.transform.LookAt(Main.instance.raceCam.transform.position);
    }
}
