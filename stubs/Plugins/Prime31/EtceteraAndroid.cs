// Stand-in for the Prime31 Etcetera Android plug-in: alerts the host answers, the share sheet, saving to the
// gallery and immersive mode, each printed as one line. Not the plug-in; enough for the game's scripts to run.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void enableImmersiveMode(bool shouldEnable)
    {
        Debug.Log("[Etcetera] immersive mode " + (shouldEnable ? "on" : "off"));
    }

    /// <summary>
    /// Opens an alert with one button; the host's answer raises EtceteraAndroidManager's events.
    /// </summary>
    public static void showAlert(string title, string message, string positiveButton)
    {
        Show(title, message, new string[] { positiveButton });
    }

    /// <summary>
    /// Opens an alert with two buttons; the host's answer raises EtceteraAndroidManager's events.
    /// </summary>
    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        Show(title, message, new string[] { positiveButton, negativeButton });
    }

    public static void shareWithNativeShareIntent(string subject, string text, string chooserTitle, string filePath)
    {
        Debug.Log("[Share] " + chooserTitle + ": " + subject + " / " + text + " + " + filePath);
    }

    public static void saveImageToGallery(string pathToPhoto, string title)
    {
        Debug.Log("[Gallery] saved " + title + " from " + pathToPhoto);
    }

    private static void Show(string title, string message, string[] buttons)
    {
        PluginHost.ShowDialog("[Alert]", title, message, buttons,
            EtceteraAndroidManager.RaiseAlertButtonClicked, EtceteraAndroidManager.RaiseAlertCancelled);
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;

    internal static void RaiseAlertButtonClicked(string button)
    {
        if (alertButtonClickedEvent != null)
        {
            alertButtonClickedEvent(button);
        }
    }

    internal static void RaiseAlertCancelled()
    {
        if (alertCancelledEvent != null)
        {
            alertCancelledEvent();
        }
    }
}
