/*
 * Wraps AdMob Android calls in static methods on a singleton. Init stores the banner and
 * interstitial IDs once and requests an interstitial. CreateBanner and CreateInterstitial then use
 * those stored IDs, and IsConnected only reports whether Init has run.
 */
using System;
using UnityEngine;

public class Ads : MonoSingleton<Ads>
{
    public string interstitialID;
    public string bannerID;

    public bool initialised = false;

    Action interstitialCallback;

    public static bool IsConnected
    {
        get
        {
            return Instance.initialised;
        }
    }

    public static void Init(string bannerID, string interstitialID)
    {
        // Repeat calls return early, so the IDs from the first call stay in effect.
        if (Instance.initialised)
            return;

        Debug.Log("Initialising ads");

        Instance.interstitialID = interstitialID;
        Instance.bannerID = bannerID;

        Instance.initialised = true;
        AdMobAndroid.requestInterstital(Instance.interstitialID);
    }

    public static void CreateBanner()
    {
        Debug.Log("Creating banner ad");

        AdMobAndroid.createBanner(Instance.bannerID, AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);
    }

    public static void DestroyBanner(int bannerID)
    {
        Debug.Log("Removing banner ad: " + bannerID);
        AdMobAndroid.destroyBanner();
    }

    public static void CreateInterstitial(Action callback)
    {
        Debug.Log("Loading interstitial ad");

        Instance.interstitialCallback = callback;

        // If no interstitial has loaded yet, nothing is shown and the callback is only stored.
        if (AdMobAndroid.isInterstitalReady())
        {
            AdMobAndroid.displayInterstital();
        }
    }
}
