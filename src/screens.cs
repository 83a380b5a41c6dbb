using UnityEngine;

/// <summary>
/// The menu screens outside the garage and the race: the main menu, the quit prompt and the control choice.
/// </summary>
public class screens : MonoBehaviour {
    public GameObject mainmenu, closePrompt, controls;

    /// <summary>
    /// Shows this screen root with the given menu alone.
    /// </summary>
    public void showMenu(GameObject menu)
    {
        this.gameObject.SetActive(true);
        this.mainmenu.SetActive(false);
        this.closePrompt.SetActive(false);
        this.controls.SetActive(false);
        menu.SetActive(true);
    }
}
