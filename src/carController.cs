using UnityEngine;
using RacingGameKit;

/// <summary>
/// One paint of a car: its name, its price in the garage and the texture put on the body.
/// </summary>
[System.Serializable]
public class carPaint
{
    public string skinName;
    public int price;
    public Texture2D texture;
}

/// <summary>
/// A car of the garage and the race. The pad and Main hold its controls through the set methods; while input is
/// enabled, FixedUpdate turns the held controls into forces and torque on its Rigidbody.
/// </summary>
public class carController : MonoBehaviour {
    public string carName;
    public int price;
    public int textureID;
    public carPaint[] textures;
    public Renderer body;
    public Transform cameraAnchor;
    public RGKCar_Wheel backWheelL, backWheelR;

    // One of GamePadControl.BUTTON, ACCELEROMETER or WHEEL.
    public int control;
    public bool enableInput = true;
    // Added to every checkpoint's refill of the clock.
    public float extraTime;

    public float enginePower = 20;
    public float brakePower = 25;
    public float steerPower = 3;

    private bool accel, brake, handBrake, steerLeft, steerRight;
    private Vector3 boostForce;
    private float boostTimer;

	// Use this for initialization
	void Start () 
    {
        this.applyTexture(this.textures[this.textureID]);
	}

    public void setAccel(bool on)
    {
        this.accel = on;
    }

    public void setBrake(bool on)
    {
        this.brake = on;
    }

    public void setHandBrake(bool on)
    {
        this.handBrake = on;
    }

    public void setSteerLeft(bool on)
    {
        this.steerLeft = on;
    }

    public void setSteerRight(bool on)
    {
        this.steerRight = on;
    }

    /// <summary>
    /// Pushes the car with force for the next time seconds, whether or not input is enabled.
    /// </summary>
    public void applyForce(float time, Vector3 force)
    {
        this.boostTimer = time;
        this.boostForce = force;
    }

    public void applyTexture(carPaint paint)
    {
        this.body.material.mainTexture = paint.texture;
    }

    void FixedUpdate()
    {
        if (this.boostTimer > 0f)
        {
            this.boostTimer -= Time.deltaTime;
            this.rigidbody.AddForce(this.boostForce);
        }

        if (!this.enableInput)
        {
            return;
        }

        // Tilt steers in accelerometer mode; the buttons and the wheel steer otherwise.
        float steer = 0;
        if (this.control == GamePadControl.ACCELEROMETER)
        {
            steer = Input.acceleration.x;
        }
        else
        {
            steer = (this.steerRight ? 1 : 0) - (this.steerLeft ? 1 : 0);
        }

        if (this.accel)
        {
            this.rigidbody.AddForce(this.transform.forward * this.enginePower);
        }
        if (this.brake)
        {
            this.rigidbody.AddForce(this.transform.forward * -this.brakePower);
        }
        if (this.handBrake)
        {
            this.rigidbody.AddForce(this.rigidbody.velocity * -this.brakePower / 10f);
        }
        this.rigidbody.AddTorque(this.transform.up * steer * this.steerPower);
    }
}
