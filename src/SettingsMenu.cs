/*
 * Runs the settings screen: sound on and off, the short or long trail setting, ad removal and
 * purchase restore, achievements and outside links. ResetButtons lays out the purchase and
 * achievement buttons from the premium flag and sets the trail icon; it runs on each opening and
 * after these settings change. Closing logs the sound, ads and sign-in state as an analytics
 * event.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsMenu : MenuBase
{
	public UISprite removeAdsButton;
	public UISprite restorePurchasesButton;
	public UISprite achievementButton;
    public GameObject soundButtonOn;
    public GameObject soundButtonOff;

    public UISprite trailButton;

    public override void Init()
    {
        base.Init();
    }

    private void ResetButtons()
    {
		if(Settings.Premium)
		{
			// When premium, anchors pass from the remove-ads button through the restore button to
			// the achievement button, so the achievement button takes the remove-ads slot while
			// both purchase buttons are hidden.
			removeAdsButton.transform.parent.gameObject.SetActive(false);
			
			restorePurchasesButton.leftAnchor = removeAdsButton.leftAnchor;
			restorePurchasesButton.rightAnchor = removeAdsButton.rightAnchor;
			restorePurchasesButton.topAnchor = removeAdsButton.topAnchor;
			restorePurchasesButton.bottomAnchor = removeAdsButton.bottomAnchor;
			restorePurchasesButton.transform.parent.gameObject.SetActive(false);
			
			achievementButton.leftAnchor = restorePurchasesButton.leftAnchor;
			achievementButton.rightAnchor = restorePurchasesButton.rightAnchor;
			achievementButton.topAnchor = restorePurchasesButton.topAnchor;
			achievementButton.bottomAnchor = restorePurchasesButton.bottomAnchor;
		}
		else
		{
			restorePurchasesButton.transform.parent.gameObject.SetActive(false);

			if(Settings.Premium)
			{
				achievementButton.leftAnchor = removeAdsButton.leftAnchor;
				achievementButton.rightAnchor = removeAdsButton.rightAnchor;
				achievementButton.topAnchor = removeAdsButton.topAnchor;
				achievementButton.bottomAnchor = removeAdsButton.bottomAnchor;
			}
			else
			{
				achievementButton.leftAnchor = restorePurchasesButton.leftAnchor;
				achievementButton.rightAnchor = restorePurchasesButton.rightAnchor;
				achievementButton.topAnchor = restorePurchasesButton.topAnchor;
				achievementButton.bottomAnchor = restorePurchasesButton.bottomAnchor;
			}
		}

        trailButton.spriteName = Settings.ShortTrailMode ? "TrailShort" : "TrailLong";

		// Re-anchors the panel so the copied anchors take effect now.
		panel.ResetAndUpdateAnchors();
    }

    protected override void ScreenOpening()
    {
        base.ScreenOpening();
        ResetButtons();

        // The off button is shown while audio is on and the on button while it is off; both
        // toggles keep this pairing.
        soundButtonOff.SetActive(Settings.AudioOn);
        soundButtonOn.SetActive(!Settings.AudioOn);
    }

    protected override void ScreenClosing()
    {
        base.ScreenClosing();

		Dictionary<string, string> endMenu = new Dictionary<string, string>();
		endMenu.Add("SOUND", Settings.AudioOn ? "ON" : "OFF");
		endMenu.Add("ADS", Settings.ShowAds ? "ON" : "OFF");
		endMenu.Add("GOOGLE-PLAY", ScoresAndAchievements.IsConnected ? "YES" : "NO");
        FlurryAndroid.logEvent("settings", endMenu);
    }

    public void BackToMain()
    {
        Settings.SaveData();
        UIStateManager.SwitchScreen(UIMenus.MainMenu);
    }

    public void OpenAchievements()
    {
        ScoresAndAchievements.ShowAchievements();
        SetInput(true);
    }

    public void ToggleSoundOn()
    {
        // soundOn 0 means on, the value MainMenu.Init reads back at start-up.
        PlayerPrefs.SetInt("soundOn", 0);
        Settings.AudioOn = true;
        Settings.SaveData();

        SetInput(true);

        soundButtonOff.SetActive(true);
        soundButtonOn.SetActive(false);

        AudioController.SetGlobalVolume(Settings.AudioOn ? 1 : 0);

        PlayPositive();
    }

    public void ToggleSoundOff()
    {
        PlayerPrefs.SetInt("soundOn", 1);
        Settings.AudioOn = false;
        SetInput(true);

        soundButtonOff.SetActive(false);
        soundButtonOn.SetActive(true);

        AudioController.SetGlobalVolume(Settings.AudioOn ? 1 : 0);

        Settings.SaveData();

        PlayPositive();
    }

    // IAP
	public void RemoveAds()
	{
		// The purchase starts only without premium; input is switched back on in either case.
		if(!Settings.Premium)
		{
			BillingHack.purchase("iap_remove_ads");
		}
		
		SetInput(true);
	}   
	
	public void RestorePurchases()
	{
		IOSInAppPurchaseManager.instance.restorePurchases();
	}

    public void SetAdsRemoved()
    {
		// StartCoroutine runs SetPremium up to its first yield at once, so Premium is true and
		// saved before ResetButtons moves the buttons; the rest runs on this menu and stops if its
		// GameObject is deactivated.
		StartCoroutine(((MainMenu)UIStateManager.GetMenu(UIMenus.MainMenu)).SetPremium(true));

		ResetButtons();
    }

    public void ToggleLineLife()
    {
        // This runs before the flag flips, so the trail icon is set again below with the new
        // value.
        ResetButtons();

        Settings.ShortTrailMode = !Settings.ShortTrailMode;
        Settings.SaveData();

        if (Settings.ShortTrailMode)
        {
            Messages.CreateMessage("Short Line",
                "The line length is now much shorter so you should not experience any lag");
        }
        else
        {
            Messages.CreateMessage("Long Line",
                "The line length is now back to the original length. If you experience lag please disable");
        }

        trailButton.spriteName = Settings.ShortTrailMode ? "TrailShort" : "TrailLong";

		// Same lengths as MainMenu.Init: 10 in short mode, 1000 otherwise.
		TrailManager.trailLength = Settings.ShortTrailMode ? 10 : 1000;

        // Reset the time to the lowest possible start point
        LevelManager.Instance.moon.ResetTrailTime();
    }

    public void LinkToCALVAVEX()
    {
        Application.OpenURL("http://www.zentatix.com/games");
    }

    public void LinkToBatterie()
    {
        Application.OpenURL("https://soundcloud.com/example-artist");
    }

    public void LinkToBuySoundtrack()
    {
        Application.OpenURL("http://soundtrack-artist.example/listen/");
    }
}
