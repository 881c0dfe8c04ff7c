/*
 * Runs the end-of-run screen: it shows the run's score, best and lifetime totals, submits the
 * score, unlocks achievements and decides when to show an interstitial ad or a rating prompt.
 * SetDistance stores the run's distance statically before the screen opens. ScreenOpening fills
 * the labels and shows a placeholder image, and ScreenOpened swaps in the last screenshot and
 * handles ads and the prompt. Share and SaveToCameraRoll work only from that screenshot, and
 * Replay hands control back to the main menu to start a new level.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndLevelMenu : MenuBase
{
    /// <summary>
    /// Number of runs scoring at least 15 that must pass before an interstitial is shown; the count
    /// lives in interstitialCounter, which is static and so carries across openings.
    /// </summary>
    private const int InterstitialInterval = 4;
    /// <summary>
    /// Run score in displayed units; static, so SetDistance can fill it without a menu instance.
    /// </summary>
    private static int distance;
    public UISprite shareIcon;
    public UISprite cameraRollButton;
    public UISprite leaderboardsButton;
    private MainMenu mainMenu;
    public UILabel score;
    public UILabel bestScore;
	public UILabel totalScore;
    public UISprite screenshotFrame;
    public UITexture screenshotTex;
	public Texture screenshotEmptyTex;
	private Texture2D shareImage;
    public TweenAlpha adBlocker;

	/// <summary>
	/// True when this opening showed an interstitial; Replay then requests the next one and clears
	/// it.
	/// </summary>
	private bool AdShown = false;

    public static int interstitialCounter = 0;

    public override void Init()
    {
        base.Init();

        mainMenu = UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu;
        // ScreenRatio is long side over short side, so a 1920 by 1080 screen gives about 1.78 and
        // the frame an aspect of about 0.56; DeviceInfo.InitData must have run first.
        screenshotFrame.aspectRatio = 1f / DeviceInfo.ScreenRatio;

        shareIcon.spriteName = "Share";

		PlayerPrefs.SetInt("tutorial", 1);
    }

    private void ResetButtons()
    {

    }

    protected override void ScreenOpening()
    {
        base.ScreenOpening();
        ResetButtons();

        if (AudioController.GetCurrentMusic() == null || AudioController.GetCurrentMusic().audioID != "ReplayTrack")
        {
            AudioController.PlayMusic("ReplayTrack");
        }
		AudioController.Stop("reverse");

        score.enabled = true;
        bestScore.enabled = true;
		totalScore.enabled = true;

	    // Stored totals are ten times the displayed units: a TotalDistance of 54321 shows as 5432,
	    // and the best score uses the same scale.
	    int lifetimeDistance = (int) (ScoreManager.TotalDistance*0.1f);

		// Black placeholder until ScreenOpened finds a screenshot.
		screenshotTex.mainTexture = screenshotEmptyTex;
		screenshotTex.color = Color.black;

        score.text = distance.ToString();
        bestScore.text = "BEST: " + (int) (ScoreManager.DistanceHighscore*0.1f);
		totalScore.text = "TOTAL: " + lifetimeDistance;

        Debug.Log("Submitting score: " + distance);
        ScoresAndAchievements.SetLeaderboardScore(LeaderboardManager.GetLeaderboardID(Leaderboards.BestDistance), distance);

		// Each threshold is checked on its own, so a score of 120 unlocks MegaSprint, Sprint and
		// MiniSprint in one pass.
		if (distance >= 300)
		{
			AchievementManager.UnlockAchievement(Achievements.LineWhisperer);
		}
		if (distance >= 200)
		{
			AchievementManager.UnlockAchievement(Achievements.InsaneSprint);
		}
		if (distance >= 100)
		{
			AchievementManager.UnlockAchievement(Achievements.MegaSprint);
		}
		if (distance >= 50)
		{
			AchievementManager.UnlockAchievement(Achievements.Sprint);
		}
		if (distance >= 25)
		{	
			AchievementManager.UnlockAchievement(Achievements.MiniSprint);
		}
		if (lifetimeDistance >= 20000)
		{
			AchievementManager.UnlockAchievement(Achievements.SeriouslyAddicted);
		}
		if (lifetimeDistance >= 5000)
		{
			AchievementManager.UnlockAchievement(Achievements.NothingsGonnaStopMe);
		}
		if (lifetimeDistance >= 500)
		{
			AchievementManager.UnlockAchievement(Achievements.Walk500Miles);
		}
		if (lifetimeDistance >= 200)
		{
			AchievementManager.UnlockAchievement(Achievements.WinAtLife);
		}
		if (Settings.TotalDeaths > 100)
		{
			AchievementManager.UnlockAchievement(Achievements.WorthIt);
		}

        Settings.SaveData();

		// FLURRY
		Dictionary<string, string> endgameParams = new Dictionary<string, string>();
		endgameParams.Add("SCORE", distance.ToString());
        FlurryAndroid.logEvent("achievement", endgameParams, false);
    }

    protected override void ScreenOpened()
    {
        base.ScreenOpened();

		shareImage = LevelManager.GetLastScreenshot();

		if(shareImage!= null)
		{
			screenshotTex.mainTexture = shareImage;
			screenshotTex.color = Color.white;
		}

        AdShown = false;

        // Only runs of 15 or more count towards an interstitial.
        if (distance >= 15)
        {
            interstitialCounter++;
        }

        if (Settings.ShowAds && Ads.IsConnected && interstitialCounter >= InterstitialInterval)
        {
            interstitialCounter = 0;

            // The counter can already be at 4 from runs when ads were off or unavailable; a short
            // run then resets it to 0 without showing an ad.
            if (distance >= 15)
            {
                AdShown = true;
                LoadInterstitials();
            }
        }

        // Prompts on deaths 19, 39, 59 and so on, while fewer than three reminders have been used.
        if (Settings.RateCount < 3 && Settings.TotalDeaths % 20 == 19)
        {
            Messages.CreateRateMessage(
                "Rate One More Line!",
                "Like playing One More Line? Please take a minute and rate us",
                "https://play.google.com/store/apps/details?id=com.zentatix.onemoreline",
                RateCallback);
        }
    }

    public static void SetDistance(float lastDistance)
    {
        // Truncates to whole displayed units: 437.9 becomes 43.
        distance = (int) (lastDistance * 0.1F);
    }

    public void Replay()
    {
        score.enabled = false;
		totalScore.enabled = false;
        bestScore.enabled = false;

        // BeginLevel enables the tutorial only when the main menu is current, so a replay from
        // here skips it.
        mainMenu.BeginLevel();

		LevelManager.AnalyticsPlayMode = "game-replay";
        FlurryAndroid.logEvent("game-replay", true);

        // After an interstitial was shown, a fresh one is requested for a later opening.
        if (Settings.ShowAds && AdShown)
        {
            Debug.Log("requesting new interstitial Ad " + Ads.Instance.interstitialID);
            AdMobAndroid.requestInterstital(Ads.Instance.interstitialID);
            AdShown = false;
        }
    }

    public void BackToMain()
    {
        UIStateManager.SwitchScreen(UIMenus.MainMenu);
    }

    public void OpenLeaderboards()
    {
        mainMenu.OpenLeaderboards();
        SetInput(true);
    }

    public void Share()
    {
        // Needs shareImage to be set; it is only assigned in ScreenOpened from the last
        // screenshot, so with none there is nothing to share.
        if (shareImage == null)
        {
            return;
        }
        // The PNG bytes are used only for the logged length; the sharing call receives the texture
        // itself.
        byte[] image = shareImage.EncodeToPNG();
        Debug.Log("Captured image byte length: " + image.Length);
		SharingHack.Instance.shareTexture = shareImage;
        SharingHack.Instance.ShareSocial("One More Line!", "I just scored " + distance + " playing #onemoreline by @ZentaTix");

        SetInput(true);

        FlurryAndroid.logEvent("social-twitter");
    }

    public void SaveToCameraRoll()
    {
        if (shareImage == null)
        {
            return;
        }
		SharingHack.Instance.shareTexture = shareImage;
        SharingHack.Instance.SaveToPhotoGallery();
        SetInput(true);

        FlurryAndroid.logEvent("photo");
    }

    private void LoadInterstitials()
    {
        Ads.CreateInterstitial(CloseInterstitials);
    }

    private void CloseInterstitials()
    {

    }

    /// <summary>
    /// A Remind answer counts one more reminder; any other answer sets RateCount to 10000, which
    /// keeps the prompt condition in ScreenOpened false from then on.
    /// </summary>
    private void RateCallback(string result)
    {
        if (result == "Remind")
        {
            Settings.RateCount++;
        }
        else
        {
            Settings.RateCount = 10000;
        }

        Settings.SaveData();
    }
}
