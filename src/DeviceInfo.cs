using UnityEngine;

public static class DeviceInfo
{
    private static bool dataInitialised = false;
    public static string Platform { get; private set; }
    public static string OS { get; private set; }
    public static float ScreenRatio { get; private set; }
    public static bool IsPortraitDisplay { get; private set; }
    public static float FPS { get { return NGUIfps.FPS; } }

    public static void InitData()
    {
        if (dataInitialised) { return; }

        dataInitialised = true;

        Platform = "DESKTOP";
#if UNITY_ANDROID
        Platform = "GOOGLE";
#endif
        OS = "UNKNOWN";
#if UNITY_ANDROID
        OS = "ANDROID";
#endif

        ScreenRatio = (float)Screen.height / Screen.width;
        IsPortraitDisplay = ScreenRatio > 1;

        if (!IsPortraitDisplay) { ScreenRatio = 1 / ScreenRatio; }
    }
}
