/*
 * Checkpoint gate that shows the running timer until the player drives through it. On entry it
 * rates the time left, asks the game screen to arm the next gate, refills the timer and fades out.
 * The game screen activates each gate through init, and after entry the gate stays visible for two
 * seconds before deactivating itself.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    public Material off;
    public Material on;
    public Renderer gate;
    public tk2dTextMesh text;
    public tk2dSprite instruction;

    public float duration = 5;
    public float coinDistance = 15;
    public bool generateCoins;
    public float enterTime;
    private float fadeTime = 2;

    private Color insOn = Color.yellow, insOff = Color.green;
    private bool isEnter;

    // Use this for initialization
    void Start()
    {
        init();
    }

    public void init()
    {
        this.gate.material = off;
        this.instruction.color = insOn;
        this.gameObject.SetActive(true);
        this.fadeTime = 2;
        this.enterTime = 0;
        this.isEnter = false;
    }

    /// <summary>
    /// The rating comes from the time left on entry: under 0.1 s gives CHECKPOINT_OK, under 0.25 s
    /// gives CHECKPOINT_GOOD, otherwise CHECKPOINT_GREAT.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player")
        {
            if (Main.instance.gameScreen.timeLeft < 0.1f)
            {
                Main.instance.gameScreen.showNotif(GameInterface.CHECKPOINT_OK);
            }
            else if (Main.instance.gameScreen.timeLeft < 0.25f)
            {
                Main.instance.gameScreen.showNotif(GameInterface.CHECKPOINT_GOOD);
            }
            else
            {
                Main.instance.gameScreen.showNotif(GameInterface.CHECKPOINT_GREAT);
            }

            // This runs before the timer is refilled. On the last gate the game screen shows the
            // complete screen and stops counting, so the refill below no longer takes effect.
            Main.instance.gameScreen.requestNextCheckpoint();
            // The new time is the gate's duration plus the car's extra time plus 0.1 s. With
            // duration 5 and no extra time, the timer restarts at 5.1.
            Main.instance.gameScreen.timeLeft = duration + 0.1f + Main.instance.carControl.extraTime;

            gate.material = on;
            instruction.color = insOff;
            text.text = string.Empty;
            // Setting isEnter stops the timer text updates in Update and starts the fade
            // countdown.
            isEnter = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isEnter)
        {
            if (fadeTime <= 0f)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                fadeTime -= Time.deltaTime;
            }
        }
        else
        {
            this.enterTime += Time.deltaTime;
            this.text.text = "" + Main.instance.gameScreen.timerDisplay;
        }
    }
}
