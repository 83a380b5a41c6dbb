/*
 * Runs one race. On start it lays coins along the checkpoint legs that ask for them. Then init
 * spawns the player's car, resets the coins, nitros, prop cars and checkpoints, and arms the first
 * gate. Update counts the time left down and shows the failed screen at zero. Checkpoints call
 * requestNextCheckpoint, which arms the next gate or, after the last one, shows the complete
 * screen. Coins, nitros and prop cars add themselves to the lists here so that init can reset
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameInterface : MonoBehaviour {
    public CheckPoint[] checkpoints;
    public GamePadControl gamePad;
    public Animator resultAnim;
    public tk2dTextMesh resultText;

    public tk2dTextMesh moneyText;
    public tk2dTextMesh timeText;
    public tk2dSprite resultIcon;
    public AudioSource popup;
    
    public const int CHECKPOINT_OK = 0;
    public const int CHECKPOINT_GOOD = 1;
    public const int CHECKPOINT_GREAT = 2;
    public const int MONEY = 3;

    public CoinHandler coinSource;
    public List<CoinHandler> coins = new List<CoinHandler>();
    public List<NitroHandler> nitros = new List<NitroHandler>();
    public List<CarObjects> cars = new List<CarObjects>();

    public GameObject gameUI, failedScreen, completeScreen, rateScreen, endRateScreen;

    private int currentCheckpoint;
    public float timeLeft;
    public float timerDisplay;
    private int coinTarget;
    private int coinAdd;
    private int startMoney;

    /// <summary>
    /// Fixed spawn pose used for the player's car on every init.
    /// </summary>
    private Vector3 initPos = new Vector3(-36f, 7, -21);
    private Quaternion initRot = Quaternion.Euler(new Vector3(357, 201f, 0));

    /// <summary>
    /// Cleared on a win or a loss, so Update stops the countdown and the failed screen cannot
    /// appear after the race has ended.
    /// </summary>
    private bool canGameOver = true;

	// Use this for initialization
	void Start () 
    {
        //generate coins between checkpoint
        for (int i = 0; i < checkpoints.Length - 1; i++)
        {
            CheckPoint from = checkpoints[i];
            if (from.generateCoins)
            {
                CheckPoint next = checkpoints[i + 1];
                Vector3 dif = next.transform.position - from.transform.position;

                // The coin count is the leg length over the gate's coinDistance, truncated. A
                // 100-unit leg with spacing 15 gives 6 coins, 16.67 apart, starting at the gate
                // itself and stopping short of the next one.
                int num = (int)(dif.magnitude / from.coinDistance);

                Vector3 step = dif / num;

                for (int j = 0; j < num; j++)
                {
                    Vector3 pos = from.transform.position + (step * j);
                    // Coins sit 5 units below the line between the two gate positions.
                    pos.y -= 5;
                    CoinHandler coin = (CoinHandler)Instantiate(coinSource, pos, from.transform.rotation);
                    coin.transform.parent = this.transform;
                }
            }
        }
        this.moneyText.text = Main.instance.money + "";
        this.timeText.text = "0";

        this.init();
	}

    private void hideInterfaces()
    {
        this.gameUI.SetActive(false);
        this.failedScreen.SetActive(false);
        this.completeScreen.SetActive(false);
        this.rateScreen.SetActive(false);
        this.endRateScreen.SetActive(false);
    }

    public void quit()
    {
        if (Main.instance.carControl != null)
        {
            Destroy(Main.instance.carControl.gameObject);
        }
        Main.instance.saveData();
        Main.instance.raceCam.enabled = false;
        Main.instance.raceCam.transform.parent = this.transform;
    }

    public void init()
    {
        this.gameObject.SetActive(true);
        this.currentCheckpoint = 0;

        if (Main.instance.carControl != null)
        {
            Destroy(Main.instance.carControl.gameObject);
        }

        // Each init builds a fresh car from the vehicle prefab chosen in Main, replacing the car
        // destroyed above.
        Main.instance.carControl = (carController)Instantiate(Main.instance.vehicle, this.initPos, this.initRot);
        Main.instance.raceCam.target = Main.instance.carControl.cameraAnchor;
        gamePad.car = Main.instance.carControl;

        foreach (CoinHandler c in coins)
        {

            c.init();
        }

        // Every gate is switched off here. requestNextCheckpoint below reactivates only the first.
        foreach (CheckPoint c in checkpoints)
        {
            c.gameObject.SetActive(false);
        }

        foreach(NitroHandler n in nitros)
        {
            n.init();
        }

        foreach (CarObjects n in cars)
        {
            n.init();
        }

        gamePad.controlType = Main.instance.carControl.control = Main.instance.controlType;
        this.gamePad.updateControl();
        this.hideInterfaces();
        this.gameUI.SetActive(true);

        // currentCheckpoint is 0 here, so this arms checkpoint 0 and moves the index to 1.
        this.requestNextCheckpoint();

        Main.instance.raceCam.enabled = true;

        // There are 15 s to reach the first checkpoint. Coin milestones restart at 5 and count the
        // money collected from here on.
        this.timeLeft = 15f;
        this.coinTarget = 5;
        this.coinAdd = 5;
        this.startMoney = Main.instance.money;

        this.canGameOver = true;
        Main.instance.saveData();
    }

    public void initRate()
    {
        this.hideInterfaces();
        this.rateScreen.SetActive(true);
    }

    public void initEndRate()
    {
        this.hideInterfaces();
        this.endRateScreen.SetActive(true);
    }

    public void requestNextCheckpoint()
    {
        // currentCheckpoint counts the gates already armed. When it equals the array length, the
        // gate just passed was the last one and the race is won.
        if (currentCheckpoint == checkpoints.Length)
        {
            Main.instance.carControl.enableInput = false;
            this.hideInterfaces();
            this.completeScreen.SetActive(true);
            this.canGameOver = false;
        }
        else
        {
            // The passed index is currentCheckpoint - 1, which is -1 when init arms the first
            // gate.
            Main.instance.updateCpText(currentCheckpoint - 1);
            CheckPoint cp = checkpoints[currentCheckpoint];
            cp.init();
            this.currentCheckpoint++;
        }
    }

    public void coinCollect(int num)
    {
        Main.instance.money += num;
        this.moneyText.text = Main.instance.money + "";
        // Only one milestone fires per call. Milestones go 5, 10, 20, 35, 55, because the step
        // grows by 5 each time. They count the money collected in this race, not the savings.
        if (Main.instance.money - this.startMoney >= this.coinTarget)
        {
            this.showNotif(MONEY);
            this.coinTarget += this.coinAdd;
            this.coinAdd += 5;
        }
    }

    public void showNotif(int notifType)
    {

        switch (notifType)
        {
            case CHECKPOINT_OK:
                this.resultText.text = "Good";
                this.resultIcon.spriteId = 37;
                break;
            case CHECKPOINT_GOOD:
                this.resultText.text = "Great";
                this.resultIcon.spriteId = 38;
                break;
            case CHECKPOINT_GREAT:
                this.resultText.text = "Awesome";
                this.resultIcon.spriteId = 39;
                break;
            case MONEY:
                // The text shows the target before coinCollect raises it, because coinCollect
                // calls showNotif first.
                this.resultText.text = "_" + this.coinTarget + "_Reached";
                this.resultIcon.spriteId = 37;
                break;
        }

        this.popup.Play();
        this.resultAnim.SetTrigger("showResult");
    }

	// Update is called once per frame
	void Update () 
    {
        if (canGameOver)
        {
            // The time is clamped at 0 so the exact comparison below can fire. The display keeps
            // two decimals, so 3.14159 shows as 3.14.
            this.timeLeft = Mathf.Max(0, this.timeLeft - Time.deltaTime);
            this.timerDisplay = Mathf.Round(this.timeLeft * 100) / 100;
            this.timeText.text = "" + this.timerDisplay;
            if (this.timeLeft == 0)
            {
                // A loss tells Main to show an advert.
                Main.showAdvert = true;
                Main.instance.carControl.enableInput = false;
                this.hideInterfaces();
                this.failedScreen.SetActive(true);
                canGameOver = false;
            }
        }
	}
}
