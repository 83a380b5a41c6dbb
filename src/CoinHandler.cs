/*
 * Coin pickup that adds itself to the game screen's coin list on its first Start only, so the
 * screen can reactivate it on each restart. When the player touches it, it adds its value to the
 * money, plays a sound at its position and hides itself.
 */
using UnityEngine;

public class CoinHandler : MonoBehaviour
{
    public int value = 1;
    private AudioSource audio;
    private bool needRegister = true;

    // Use this for initialization
    void Start()
    {
        if (needRegister)
        {
            Main.instance.gameScreen.coins.Add(this);
            init();
            needRegister = false;
        }
    }

    public void init()
    {
        this.gameObject.SetActive(true);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player")
        {
            Main.instance.gameScreen.coinCollect(value);
            Main.instance.soundManager.addSound(this.transform.position, Main.instance.soundManager.money);
            this.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
