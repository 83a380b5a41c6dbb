/*
 * Shows a house advert on a textured quad. It starts with a default icon, listens for the advert
 * manager's image downloads, and swaps in the advert for its current slot once that slot's image
 * is ready. Slots whose names contain the prefix are kept in a list, and reload steps through that
 * list in a circle, passing over adverts with one excluded URL. Clicking opens the advert's URL
 * and logs an analytics event. Hiding an auto-incrementing advert moves on to the next numbered
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicAds : MonoBehaviour
{
    public string defaultPackage = "com.torriro.agr";
    public Texture2D defaultIcon;
    private MeshRenderer meshRender;
    private BoxCollider boxCollider;
    private Vector3 normalScale;
    private Vector3 largeScale;
    /// <summary>
    /// Set in Awake, so refreshAdvert acts only on the most recently awakened advert.
    /// </summary>
    private static DynamicAds instance;
    public string adSlotPrefix = "AndroidGameRoundup";
    public int uniqueDynamicAdId = 0;

    public int nextHouseAdIncrement = 1;
    public float scaleAd = 1f;

    /// <summary>
    /// Joined with uniqueDynamicAdId, this forms the PlayerPrefs key that Start reads for the saved
    /// slot number.
    /// </summary>
    protected static string AdPrefsPrefix = "avasp";

    public bool loadedAd = false;

    public bool autoShowAd = true;
    public bool autoIncrementAd = false;
    public bool canUseFallback = true;

    /// <summary>
    /// Slot names in the order their downloads were reported. A slot reported twice is added twice.
    /// </summary>
    private List<string> slotsList = new List<string>();
    private string url = "";
    private string slotIdReference = "";

    public GameObject closeButton;
    public bool isFullScreen = false;

    /// <summary>
    /// currentQueue is the slotsList index that reloadAdvert last picked. reloadDepth counts how
    /// many reloads are nested inside one another.
    /// </summary>
    private int currentQueue = 0;
    private int reloadDepth = 0;

    private bool showAd = false;

    /// <summary>
    /// While no advert is loaded, Update calls reloadAdvert whenever this reaches zero: first after
    /// 5 s, then every 15 s.
    /// </summary>
    private float waitTimer = 5f;

    // Use this for initialization
    void Start()
    {
        loadedAd = false;
        showAd = autoShowAd;
        meshRender = GetComponent<MeshRenderer>();
        boxCollider = GetComponent<BoxCollider>();

        this.url = defaultPackage;
        loadTexture (defaultIcon);

        if (autoIncrementAd)
        {
            // The saved number is appended to the prefix, so 3 gives slot "AndroidGameRoundup3".
            nextHouseAdIncrement = PlayerPrefs.GetInt(AdPrefsPrefix + uniqueDynamicAdId, nextHouseAdIncrement);
            slotIdReference = adSlotPrefix + nextHouseAdIncrement;
        }
        else
        {
            slotIdReference = adSlotPrefix;
        }

        // The download event was subscribed in Awake, which Unity runs before Start.
        AVHouseAdManager.Manager.GetXMLFromServer (true);

		Debug.Log (slotIdReference);
    }

    void Awake()
    {
        instance = this;
        AVHouseAdManager.Manager.advertImageDownloaded += AdvertImageDownloaded;
    }

    void Update()
    {
        if (!loadedAd)
        {
            if(this.waitTimer <= 0f)
            {
                this.reloadAdvert();
                this.waitTimer = 15f;
            }
            else
            {
                this.waitTimer -= Time.deltaTime;
            }
        }
    }

    public static void refreshAdvert()
    {
        if (instance != null)
        {
            instance.reloadAdvert ();
        }
    }

    /// <summary>
    /// Steps circularly to the next downloaded slot and passes over one whose name contains
    /// "Fallback". With an empty list it does nothing. A reload that falls back again, as when every
    /// slot holds the excluded advert, stops once it has stepped through the whole list.
    /// </summary>
    private void reloadAdvert()
    {
        if (this.slotsList.Count > 0 && this.reloadDepth < this.slotsList.Count) {
            this.reloadDepth++;
            // With three slots and currentQueue 2, the next index is (2 + 1) % 3 = 0.
            this.currentQueue = (this.currentQueue + 1) % slotsList.Count;
            this.slotIdReference = slotsList [currentQueue];
            if(slotIdReference.Contains("Fallback"))
            {
                this.currentQueue = (this.currentQueue + 1) % slotsList.Count;
                this.slotIdReference = slotsList [currentQueue];
            }

            // ReloadAdWithSlotId can call refreshAdvert and so re-enter here. Raising the depth
            // around the call bounds that nesting to slotsList.Count.
            this.ReloadAdWithSlotId (this.slotIdReference);
            this.reloadDepth--;
        }
    }

    private void AdvertImageDownloaded(string slotName)
    {
        // Only prefixed slots join the rotation, but any slot that matches the current reference
        // is shown at once.
        if (slotName.Contains (adSlotPrefix)) {
            this.slotsList.Add (slotName);
        }

        if (slotName == slotIdReference) {
            AdvertIsAvailable ();
        }
	}

    private void loadTexture(Texture2D texture)
    {
        this.transform.localScale = new Vector3(1f,1f,1f);
        meshRender.material.mainTexture = texture;

        // The scale was reset to 1 above, so these bounds are the unscaled size. Each 100 texture
        // pixels then span one world unit: a 200-pixel texture on bounds 2 wide gives 200 / 200 =
        // 1, then times scaleAd. The mesh's z scale carries the texture height.
        float width = texture.width / (100f * meshRender.bounds.size.x);
        float height = texture.height / (100f * meshRender.bounds.size.y);
        Vector3 scale = new Vector3(width * scaleAd, 1, height * scaleAd);
        this.transform.localScale = scale;
        this.normalScale = scale;
        this.largeScale = normalScale * 1.1f;
        this.boxCollider.size = new Vector3(meshRender.bounds.size.x / normalScale.x, 1f, meshRender.bounds.size.y / normalScale.z);
    }

    private void AdvertIsAvailable()
    {
        if (!loadedAd)
        {
			AVHouseAd advert = AVHouseAdManager.Manager.GetAdvertAtSlot(slotIdReference);
			if (advert != null) {

                // An advert with the excluded URL is never displayed. A reload to another slot is
                // started in its place.
                if (advert.adURL == "com.evratro.stuntdrift")
                {
                    this.reloadAdvert();
                }
                else
                {
    		        loadTexture (advert.image);
                    url = advert.adURL;
                }

	            loadedAd = true;

	            // A Show request made before loading is carried out here, once the texture is in
	            // place.
	            if (showAd)
	            {
	                this.meshRender.enabled = true;
	                this.boxCollider.enabled = true;
	                showAd = false;

	                if (this.closeButton != null)
	                {
	                    AddCloseButton();
	                }
	            }
			}
        }
    }

    void OnMouseDown()
    {
        // The advert grows by 10% while pressed, and OnMouseUp restores it.
        this.gameObject.transform.localScale = this.largeScale;

		GoogleAnalytics.Instance.LogEvent ("House Ad Clicked", slotIdReference, url, 0);
        Debug.Log("Advert URL: " + url);
        AVHouseAdInterface.OpenHouseAdUrl(url, this.slotIdReference);

        // A full-screen advert hides itself after the click is logged and the URL opened, since
        // hiding loads the next slot's advert.
        if (loadedAd)
        {
            if (this.meshRender.enabled)
            {
                if (isFullScreen)
                {
                    Hide();
                }
            }
        }
    }

    void OnMouseUp()
    {
        this.gameObject.transform.localScale = this.normalScale;
    }

    public void Show()
    {
        this.showAd = true;
        ShowIfLoaded();
    }

    public void ShowIfLoaded()
    {
        if(loadedAd)
        {
            meshRender.enabled = true;
            boxCollider.enabled = true;
            this.showAd = false;
            if (this.closeButton != null)
            {
                AddCloseButton();
            }
        }
    }

    public void Hide()
    {
        meshRender.enabled = false;
        boxCollider.enabled = false;

        this.showAd = false;

        if (this.closeButton != null)
        {
            this.closeButton.SetActive(false);
        }

        // The slot number advances and wraps to 1 when that slot has no advert. From slot 4 with
        // no slot 5, the next load uses slot 1.
        if (autoIncrementAd) {
            nextHouseAdIncrement++;

            string houseadSlotWithNumber = adSlotPrefix + nextHouseAdIncrement;

            if (AVHouseAdManager.Manager.GetAdvertAtSlot(houseadSlotWithNumber) == null)
            {
                nextHouseAdIncrement = 1;
                houseadSlotWithNumber = adSlotPrefix + nextHouseAdIncrement;
            }

            this.ReloadAdWithSlotId(houseadSlotWithNumber);
        }
    }

    public void ReloadAdWithSlotId(string slot)
    {
        // loadedAd is cleared first so that AdvertIsAvailable below loads the new slot instead of
        // returning early.
        loadedAd = false;

        AVHouseAd advert = AVHouseAdManager.Manager.GetAdvertAtSlot(slot);

        bool slotIsAvailable = advert != null;

        if (!slotIsAvailable)
        {
            Debug.Log("Dynamic Ad: Ad slot '" + slot + "' was not found!");
        }

        if (slotIsAvailable && "com.evratro.stuntdrift" == advert.adURL)
        {
            slotIsAvailable = false;
        }

        // When the slot is missing or excluded, the static instance first reloads to its next
        // downloaded slot. The requested slot still becomes the reference afterwards.
        if (!slotIsAvailable && canUseFallback)
        {
            Debug.Log("Dynamic Ad: Unable to use desired ad slot. Using fallback slot.");
            refreshAdvert();
        }

        this.slotIdReference = slot;
        AdvertIsAvailable();
    }

    void AddCloseButton()
    {
        this.closeButton.SetActive(true);
        
        // The close button is moved from the advert's position by half its rendered width and
        // height, and it keeps its own z.
        Vector3 offset = new Vector3(this.meshRender.bounds.size.x / 2, this.meshRender.bounds.size.y / 2, 0);
        Vector3 newPos = new Vector3(this.transform.position.x, this.transform.position.y, this.closeButton.transform.position.z);
        this.closeButton.transform.position = newPos + offset;
    }
}
