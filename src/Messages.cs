/*
 * Shows native Android alerts and a rate pop-up, forwarding the user's answer to a stored
 * callback; each new dialog or rate request replaces the previous callback.
 */
using UnityEngine;
using UnionAssets.FLE;

public class Messages : MonoSingleton<Messages>
{	
	System.Action<bool> dialogCallback;
	System.Action<string> rateCallback;
	
	public static void CreateDialog(string title, string message, System.Action<bool> callback)
	{
		Instance.dialogCallback = callback;
		// Removing before adding keeps each handler attached once however many dialogs are opened.
		EtceteraAndroidManager.alertButtonClickedEvent -= Instance.LocalDialogClosed;
		EtceteraAndroidManager.alertCancelledEvent -= Instance.LocalDialogCancelled;
		EtceteraAndroidManager.alertButtonClickedEvent += Instance.LocalDialogClosed;
		EtceteraAndroidManager.alertCancelledEvent += Instance.LocalDialogCancelled;
		EtceteraAndroid.showAlert(title, message, "Yes", "No");
	}
	
	void LocalDialogClosed(string returned)
	{
		// Only the "Yes" button counts as agreement; any other label, or cancelling, passes false.
		dialogCallback(returned == "Yes");
	}
	
	void LocalDialogCancelled()
	{
		dialogCallback(false);
	}
	
	public static void CreateMessage(string title, string message)
	{
		EtceteraAndroid.showAlert(title, message, "Close");
	}
	
	public static void CreateRateMessage(string title, string message, string url, System.Action<string> callbackRate)
	{
		Instance.rateCallback = callbackRate;
		RatePopUp.Show(title, message, url, Instance.OnRatePopUpClose);
	}
	
	void OnRatePopUpClose(CEvent e)
	{
		if (rateCallback != null)
		{
			rateCallback(e.data.ToString());
		}
	}
}
