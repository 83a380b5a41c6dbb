/*
 * Maps on-screen controls to the car. Buttons send string IDs, and registerPress and registerUp
 * turn each known ID into the matching car setter with true or false. The last instance to awake
 * becomes activePad for the buttons. updateControl shows the wheel or the button panel for the
 * control type, and the accelerometer type shows neither.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePadControl : MonoBehaviour {
    public const int BUTTON = 0;
    public const int ACCELEROMETER = 1;
    public const int WHEEL = 2;

    public static GamePadControl activePad;

    public carController car;
    public int controlType;
    public GameObject wheel, buttons;

    private static Dictionary<string, int> cl, cm;

	// Use this for initialization
	void Start () 
    {
        // Start copies the control type to the car. GameInterface.init sets both again each time
        // it spawns a new car.
        this.car.control = this.controlType;
	}

    private void Awake()
    {
        GamePadControl.activePad = this;
    }

    public void updateControl()
    {
        // Both panels are hidden first, so at most one is active afterwards.
        this.wheel.SetActive(false);
        this.buttons.SetActive(false);

        switch (controlType)
        {
            case GamePadControl.WHEEL:
                this.wheel.SetActive(true);
                break;
            case GamePadControl.BUTTON:
                this.buttons.SetActive(true);
                break;
        }
    }

    public void registerPress(string id)
    {
        // Unknown IDs are ignored.
        switch (id)
        {
            case "left":
                this.car.setSteerLeft(true);
                break;
            case "right":
                this.car.setSteerRight(true);
                break;
            case "accel":
                this.car.setAccel(true);
                break;
            case "brake":
                this.car.setBrake(true);
                break;
            case "handbrake":
                this.car.setHandBrake(true);
                break;
        }
    }

    public void registerUp(string id)
    {
        switch (id)
        {
            case "left":
                this.car.setSteerLeft(false);
                break;
            case "right":
                this.car.setSteerRight(false);
                break;
            case "accel":
                this.car.setAccel(false);
                break;
            case "brake":
                this.car.setBrake(false);
                break;
            case "handbrake":
                this.car.setHandBrake(false);
                break;
        }
    }

	// Update is called once per frame
	void Update () 
    {
	}
}
