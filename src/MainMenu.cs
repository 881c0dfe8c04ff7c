/*
 * Drives the main menu and the shared start-up. Init loads settings, applies the trail length,
 * sound state and theme, starts the ad and score services and launches the SetPremium coroutine.
 * SetPremium decides whether ads show, from the premium flag and a remote text file, and
 * re-anchors the screen box before the banner helpers create or destroy the banner. BeginLevel and
 * StartLevel start play from this or another menu, and the remaining handlers open leaderboards,
 * settings and a how-to-play page.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MenuBase
{
	[SerializeField]private ScrollUVFromTarget bgUV;
    [SerializeField]private UISprite screenSizeBox;
    private bool firstPlay = true;
    public override void Init()
    {
        base.Init();

        FlurryAndroid.onStartSession("FLURRY_API_KEY", true, false);

        Settings.LoadData();

		// Short trail mode uses a trail length of 10 against 1000 otherwise; SettingsMenu sets the
		// same values when the setting is toggled.
		TrailManager.trailLength = Settings.ShortTrailMode ? 10 : 1000;

		// Reset the time to the lowest possible start point
        LevelManager.Instance.moon.ResetTrailTime();

        // A stored soundOn of 0, the default when none is saved, means audio is on; SettingsMenu
        // writes 0 for on and 1 for off.
        Settings.AudioOn = PlayerPrefs.GetInt("soundOn", 0) == 0;
        AudioController.SetGlobalVolume(Settings.AudioOn ? 1 : 0);

        // The coroutine runs on the LevelManager instance, so its life follows that object rather
        // than this menu.
        LevelManager.Instance.StartCoroutine(((MainMenu) UIStateManager.GetMenu(UIMenus.MainMenu)).SetPremium(Settings.Premium));

        CheckTheme();
        UIMoon.Instance.Init();

        ScoresAndAchievements.Init();
        AchievementManager.InitAchievements();
        BillingHack.init();

        Ads.Init(
            "ADMOB_BANNER_ID", // ADBANNERID
            "ADMOB_INTERSTITIAL_ID"); // ADINTERSTITIALID
    }

    private void CheckTheme()
    {
        ThemeManager.CheckTheme();

	    bgUV.currentMaterial.mainTexture = ThemeManager.ThemeAssets.BGTexture;
        Colors.InitColors(ThemeManager.ThemeAssets.NodeColors);
		LevelManager.Instance.moon.renderer.sprite = ThemeManager.ThemeAssets.PlayerSprite;
        UIMoon.Instance.renderer.sprite = ThemeManager.ThemeAssets.PlayerSprite;
    }

    public override void OnDestroy()
    {
        Settings.SaveData();
        base.OnDestroy();
    }
    
    protected override void ScreenOpening()
    {
        base.ScreenOpening();
        if (AudioController.GetCurrentMusic() == null || AudioController.GetCurrentMusic().audioID != "MenuTrack")
        {
            AudioController.PlayMusic("MenuTrack");
        }

        InitBanner();

        UIMoon.Instance.Play();
        FlurryAndroid.logEvent("main-menu");
    }

    protected override void ScreenClosing()
    {
        base.ScreenClosing();
    }
	
	/// <summary>
	/// Destroys the banner when ads are off, otherwise shows it
	/// </summary>
	public void InitBanner()
    {
		if(!Settings.ShowAds)
		{
			Ads.DestroyBanner(0);
			return;
		}

        ShowBanner();
    }

	/// <summary>
	/// Show the banner if the user has not premiumed
	/// </summary>
	public void ShowBanner()
	{
		if(!Settings.ShowAds)
		{
			InitBanner();
			return;
		}

		Ads.CreateBanner();
	}

	/// <summary>
	/// Destroys the banner when ads are off
	/// </summary>
	public void HideBanner()
	{
		if(!Settings.ShowAds)
		{
			InitBanner();
			return;
		}
	}

	public void BeginLevel()
    {
        // CurrentMenu reports a pending target screen, so a second request during the fade into
        // the game is ignored.
        if (UIStateManager.CurrentMenu == UIMenus.GameScreen)
        {
            return;
        }

        // The tutorial is enabled only when starting from the main menu; starts from other screens
        // skip this.
        if (UIStateManager.CurrentMenu == UIMenus.MainMenu)
        {
            LevelManager.Instance.SetTutorial(true);
        }

        AudioController.StopMusic(0.02f);
        // The intro voice plays only on the first start in a session with the normal theme; later
        // starts play the theme's vocoder clip.
        if (firstPlay && ThemeManager.Theme == Theme.Normal)
        {
            AudioController.Play("IntroVoice");
            firstPlay = false;
        }
        else
        {
            AudioController.Play(ThemeManager.ThemeAssets.VocoderAudioName);
        }

        HideBanner();

        LevelManager.StartLevel();
        UIMoon.Instance.Stop();
    }

    public void StartLevel()
    {
        BeginLevel();
		LevelManager.AnalyticsPlayMode = "game-start";
        FlurryAndroid.logEvent("game-start", true);
    }

    public void OpenLeaderboards()
    {
        ScoresAndAchievements.ShowLeaderboards();

        FlurryAndroid.logEvent("leaderboard");
        SetInput(true);
    }

    public void OpenSettings()
    {
        UIStateManager.SwitchScreen(UIMenus.Settings);
    }

    public IEnumerator SetPremium(bool premium)
    {
        Debug.Log("Premium set to: " + premium);
        Settings.Premium = premium;
        Settings.SaveData();

        // Everything before this yield runs at once inside StartCoroutine, so Premium is already
        // set and saved when the caller continues.
        yield return 0;

        // Ads are allowed by default and turned off only when the remote file reads hide, in any
        // letter case.
        Settings.AdsEnabled = true;

        WWW www = new WWW("http://ads-config.example/one_more_line.txt");
        yield return www;

        if (www.isDone && www.text.ToLower() == "hide")
        {
            Settings.AdsEnabled = false;
        }

        // In case the update process steps over the next frame lets do an additional yield just in case
        yield return 0;

        if (Settings.ShowAds)
        {
            // While ads show, the screen box's bottom edge sits at 10% of its anchor target's
            // height, otherwise at the bottom; one frame passes before every panel and widget is
            // re-anchored.
            screenSizeBox.bottomAnchor.relative = 0.1f;
            screenSizeBox.ResetAndUpdateAnchors();

            yield return 0;

            RefreshAllWidgets();

            ShowBanner();
        }
        else
        {
            screenSizeBox.bottomAnchor.relative = 0f;
            screenSizeBox.ResetAndUpdateAnchors();

            yield return 0;

            RefreshAllWidgets();
        }

        // With ads off this destroys the banner; with ads on it shows it, as ShowBanner does.
        InitBanner();
    }

    private void RefreshAllWidgets()
    {
        // Re-anchors every live panel and each of its widgets so the layout change takes effect
        // everywhere.
        for (int i = 0; i < UIPanel.list.Count; ++i)
        {
            UIPanel.list[i].ResetAndUpdateAnchors();

            for (int j = 0; j < UIPanel.list[i].widgets.Count; j++)
            {
                UIPanel.list[i].widgets[j].ResetAndUpdateAnchors();
            }
        }
    }

	public void LinkHowToPlay()
	{
		Application.OpenURL("https://www.youtube.com/watch?v=IhI2IyHf2lk");
		SetInput(true);
	}
}
