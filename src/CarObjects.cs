/*
 * Each prop car adds itself to the game screen's car list on start and records its starting
 * position and rotation. After init, the next physics step puts it back there and clears its
 * linear and angular velocity.
 */
using UnityEngine;

public class CarObjects : MonoBehaviour
{
    private Vector3 pos;
    private Quaternion rot;
    private bool reset = true;

    // Use this for initialization
    void Start()
    {
        Main.instance.gameScreen.cars.Add(this);
        pos = this.transform.position;
        rot = this.transform.rotation;
    }

    public void init()
    {
        reset = true;
    }

    void FixedUpdate()
    {
        if (reset)
        {
            this.transform.position = pos;
            this.transform.rotation = rot;
            this.rigidbody.velocity = this.rigidbody.angularVelocity = Vector3.zero;
            reset = false;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
