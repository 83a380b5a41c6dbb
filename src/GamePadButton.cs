/*
 * Forwards a tk2d button's press and release, tagged with this object's ID, to the active game
 * pad, which maps the ID to a car input.
 */
using UnityEngine;

public class GamePadButton : MonoBehaviour {
    public string ID;
	// Use this for initialization
	void Start () 
    {
        tk2dButton but = this.GetComponent<tk2dButton>();
        but.ButtonUpEvent += onRelease;
        but.ButtonDownEvent += onPress;
	}

    private void onPress(tk2dButton but)
    {
        GamePadControl.activePad.registerPress(ID);

    }

    private void onRelease(tk2dButton but)
    {
        GamePadControl.activePad.registerUp(ID);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
