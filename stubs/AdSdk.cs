// Stand-in for the ad SDK (the AV* classes). No network and no real adverts: the banner and interstitials print
// a line when shown, and the house adverts are read from houseads.xml, shipped beside this file, each with a
// blank placeholder image of the listed size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

public enum AVAdPositionConfiguration { eAdConfigTopCenter }

public class AVAdMobManager
{
    public static readonly AVAdMobManager Instance = new AVAdMobManager();
    private bool created;
    private AVAdPositionConfiguration bannerPosition;

    public void CreateAdMobInterstitials()
    {
        created = true;
    }

    public void SetBannerConfiguration(AVAdPositionConfiguration position)
    {
        bannerPosition = position;
    }

    public void ShowBanner()
    {
        Console.WriteLine("ad: banner shown at " + bannerPosition);
    }

    /// <summary>An interstitial is ready once they have been created.</summary>
    public bool IsAdMobInterstitialReady()
    {
        return created;
    }

    public void ShowAbMobIntersitial()
    {
        Console.WriteLine("ad: interstitial shown");
    }
}

public class AVHouseAd
{
    public string adURL;
    public Texture2D image;
}

public class AVHouseAdManager
{
    public static readonly AVHouseAdManager Manager = new AVHouseAdManager();
    public event Action<string> advertImageDownloaded;
    private readonly Dictionary<string, AVHouseAd> adverts = new Dictionary<string, AVHouseAd>();

    /// <summary>Reads the advert list and raises advertImageDownloaded for each slot in turn.</summary>
    public void GetXMLFromServer(bool forceReload)
    {
        foreach (XElement e in XDocument.Load(Path.Combine(AppContext.BaseDirectory, "houseads.xml")).Root.Elements("advert"))
        {
            string slot = (string)e.Attribute("slot");
            adverts[slot] = new AVHouseAd
            {
                adURL = (string)e.Attribute("url"),
                image = new Texture2D((int)e.Attribute("width"), (int)e.Attribute("height")) { name = (string)e.Attribute("image") }
            };
            advertImageDownloaded?.Invoke(slot);
        }
    }

    public AVHouseAd GetAdvertAtSlot(string slot)
    {
        return adverts.TryGetValue(slot, out AVHouseAd advert) ? advert : null;
    }
}

public static class AVHouseAdInterface
{
    /// <summary>A house advert's URL is the package of the advertised app: its store page is opened.</summary>
    public static void OpenHouseAdUrl(string url, string slot)
    {
        Application.OpenURL("market://details?id=" + url);
    }
}
