// Stand-in for the Prime31 AdMob Android plug-in: an interstitial is ready a frame after it is requested and
// is used up when shown; the banner is shown or removed. Each is printed, no ad is fetched.
// Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

public enum AdMobAndroidAd
{
    smartBanner
}

public enum AdMobAdPlacement
{
    BottomCenter
}

public static class AdMobAndroid
{
    private static bool interstitialReady = false;
    private static bool banner = false;

    /// <summary>
    /// Whether a banner shows.
    /// </summary>
    public static bool bannerShowing
    {
        get { return banner; }
    }

    /// <summary>
    /// The interstitial is ready on a later frame.
    /// </summary>
    public static void requestInterstital(string adUnitId)
    {
        Debug.Log("[AdMob] interstitial requested");
        PluginHost.Later(() => interstitialReady = true);
    }

    public static bool isInterstitalReady()
    {
        return interstitialReady;
    }

    /// <summary>
    /// Shows the ready interstitial and uses it up; nothing shows if none is ready.
    /// </summary>
    public static void displayInterstital()
    {
        if (!interstitialReady)
        {
            return;
        }

        interstitialReady = false;
        Debug.Log("[AdMob] interstitial shown");
    }

    /// <summary>
    /// Shows the banner; one already showing stays as it is.
    /// </summary>
    public static void createBanner(string adUnitId, AdMobAndroidAd type, AdMobAdPlacement placement)
    {
        if (banner)
        {
            return;
        }

        banner = true;
        Debug.Log("[AdMob] banner shown (" + type + ", " + placement + ")");
    }

    public static void destroyBanner()
    {
        if (!banner)
        {
            return;
        }

        banner = false;
        Debug.Log("[AdMob] banner removed");
    }
}
