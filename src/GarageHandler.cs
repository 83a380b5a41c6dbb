/*
 * Garage screen that shows one car at a time on a rotating spinner. The player can page through
 * cars and skins, buy them with saved money, and select one for racing. showCarActive rebuilds the
 * displayed car, and updatePrice decides which buttons appear. Update turns the spinner, makes the
 * car kinematic after a second and animates the price counter. A purchase zeroes the prices on
 * both the prefab and the shown copy.
 */
using UnityEngine;

public class GarageHandler : MonoBehaviour {
    public carController[] carSelection;
    public int carActive = 0;

    public tk2dTextMesh carName, skinName, priceText, moneyText;
    public GameObject loadingUI;

    private int carTextureID = 0;
    public GameObject spinner;
    public GameObject purchaseBut, selectBut, skinNextBut;
    private carController currentCar;
    /// <summary>
    /// carRot keeps accumulating across cars, so a new car spawns at the spinner's current angle.
    /// </summary>
    private Vector3 carPos, carRot = Vector3.zero;
    private int currentPrice = 0, displayPrice = 0;
    private float kinematicTimer = 0.0f;
    /// <summary>
    /// Extra spin in degrees per second, which decays toward 0 at 1800 per second. A skin change
    /// sets 800, and a selection sets -900 for a reverse turn.
    /// </summary>
    private float addedRot = 0;

	// Use this for initialization
	void Start () 
    {
        this.carPos = this.spinner.transform.position + Vector3.up * 1.5f;
        this.carActive = Main.instance.currentCar;
        this.init();
	}

    public void init()
    {
        this.gameObject.SetActive(true);
        this.loadingUI.SetActive(false);
        this.moneyText.text = Main.instance.money+"";
        this.showCarActive();
    }

    private void showCarActive()
    {
        if (this.currentCar != null)
        {
            Destroy(this.currentCar.gameObject);
        }
        // The new car is simulated by physics for one second, and then Update makes it kinematic.
        kinematicTimer = 1f;
        currentCar = (carController)Instantiate(carSelection[carActive], this.carPos, Quaternion.Euler(carRot));
        this.currentCar.transform.parent = this.spinner.transform;
        this.currentCar.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;

        this.currentCar.backWheelL.WheelLocation = RacingGameKit.WheelLocationEnum.Front;
        this.currentCar.backWheelR.WheelLocation = RacingGameKit.WheelLocationEnum.Front;

        this.carName.text = currentCar.carName;
        this.carTextureID = currentCar.textureID;
        // The shown skin starts at the prefab's textureID, which selectCar sets on the chosen
        // prefab.
        this.skinName.text = currentCar.textures[carTextureID].skinName;

        this.updatePrice();
    }

    public void getNextCar()
    {
        this.carActive++;
        // Wraps from the last car to the first. getPrevCar wraps the other way.
        if (this.carActive == this.carSelection.Length)
        {
            this.carActive = 0;
        }
        this.showCarActive();
    }

    public void getPrevCar()
    {
        this.carActive--;
        if (this.carActive < 0)
        {
            this.carActive = this.carSelection.Length - 1;
        }
        this.showCarActive();
    }

    public void getNextSkin()
    {
        this.carTextureID++;
        if (this.carTextureID == this.currentCar.textures.Length)
        {
            this.carTextureID = 0;
        }
        this.updateSkin();
    }

    public void selectCar()
    {
        this.addedRot = -900f;
        Main.instance.currentCar = this.carActive;
        Main.instance.currentTexture = this.carTextureID;
        Main.instance.vehicle = this.carSelection[carActive];
        Main.instance.vehicle.textureID = this.carTextureID;
        Main.instance.saveData();
    }

    public void purchase()
    {
        // Buying needs enough money for the car and the current skin together. Otherwise nothing
        // happens.
        if (Main.instance.money >= this.currentPrice)
        {
            Main.instance.money -= this.currentPrice;
            this.currentCar.price = 0;
            // Prices are zeroed on the prefab as well, so a copy spawned from it later also shows
            // as owned.
            this.carSelection[carActive].price = 0;
            this.carSelection[carActive].textures[carTextureID].price = 0;
            this.currentCar.textures[carTextureID].price = 0;
            this.selectCar();
            this.updatePrice();
        }
    }

    public void getPrevSkin()
    {
        this.carTextureID--;
        if (this.carTextureID < 0)
        {
            this.carTextureID = this.currentCar.textures.Length-1;
        }
        this.updateSkin();
    }

    private void updateSkin()
    {
        this.addedRot = 800f;
        carPaint skin = this.currentCar.textures[carTextureID];
        this.currentCar.applyTexture(skin);
        this.skinName.text = this.currentCar.textures[carTextureID].skinName;
        this.updatePrice();
    }

    private void updatePrice()
    {
        this.moneyText.text = Main.instance.money + "";
        // The price is car plus skin. A 500 car with a 100 skin costs 600, and an owned car with a
        // free skin costs 0.
        this.currentPrice = currentCar.price + currentCar.textures[carTextureID].price;
        this.purchaseBut.SetActive(false);
        this.selectBut.SetActive(false);

        // The next-skin button appears only once the car itself costs nothing.
        if (this.currentCar.price == 0)
        {
            this.skinNextBut.SetActive(true);
        }
        else
        {
            this.skinNextBut.SetActive(false);
        }

        // A free combination shows Select. Any other combination shows the price and the buy
        // button.
        if (this.currentPrice == 0)
        {
            this.selectBut.SetActive(true);
            this.priceText.gameObject.SetActive(false);
        }
        else
        {
            this.priceText.gameObject.SetActive(true);
            this.purchaseBut.SetActive(true);
        }
    }

	// Update is called once per frame
	void Update () 
    {
        // The base spin is 5 degrees per second plus the decaying extra.
        this.carRot.y += (5 + this.addedRot) * Time.deltaTime;

        addedRot = Mathf.MoveTowards(addedRot, 0, 1800*Time.deltaTime);

        Quaternion rotation = Quaternion.Euler(this.carRot);

        this.spinner.transform.rotation = rotation;

        if (this.kinematicTimer > 0f)
        {
            this.kinematicTimer -= Time.deltaTime;

            if (this.kinematicTimer <= 0f)
            {
                this.currentCar.rigidbody.isKinematic = true;
            }
        }

        if (this.priceText.gameObject .activeSelf)
        {
            // The shown price moves up to 10 per frame toward the real price, so going from 0 to
            // 600 takes 60 frames.
            this.displayPrice = (int)Mathf.MoveTowards(this.displayPrice, this.currentPrice, 10);
            this.priceText.text = this.displayPrice+"";
        }
	}
}
