using UnityEngine;

/// <summary>
/// The player's settings and counters; LoadData and SaveData keep them in PlayerPrefs.
/// </summary>
public static class Settings
{
    public static bool Premium = false;
    /// <summary>
    /// The remote switch; MainMenu.SetPremium turns it off when the remote flag reads "hide".
    /// </summary>
    public static bool AdsEnabled = true;
    public static bool ShowAds { get { return AdsEnabled && !Premium; } }
    public static bool AudioOn = true;
    public static bool ShortTrailMode = false;
    public static int TotalDeaths = 0;
    public static int RateCount = 0;
    public static bool hasCancelledLogin = false;

    // Nothing in the game sets these: speed 10 at MoveSpeed 1, planets that grow, speed-ups on and
    // the first trail type.
    public static float MoveSpeed = 1f;
    public static bool SpeedsUp = true;
    public static bool PlanetsGrow = true;
    public static int PlayerTrail = 0;

    public static void LoadData()
    {
        Premium = PlayerPrefs.GetInt("premium", 0) == 1;
        ShortTrailMode = PlayerPrefs.GetInt("shortTrail", 0) == 1;
        TotalDeaths = PlayerPrefs.GetInt("totalDeaths", 0);
        RateCount = PlayerPrefs.GetInt("rateCount", 0);
        hasCancelledLogin = PlayerPrefs.GetInt("cancelledLogin", 0) == 1;
    }

    public static void SaveData()
    {
        PlayerPrefs.SetInt("premium", Premium ? 1 : 0);
        PlayerPrefs.SetInt("shortTrail", ShortTrailMode ? 1 : 0);
        PlayerPrefs.SetInt("totalDeaths", TotalDeaths);
        PlayerPrefs.SetInt("rateCount", RateCount);
        PlayerPrefs.SetInt("cancelledLogin", hasCancelledLogin ? 1 : 0);
    }
}
