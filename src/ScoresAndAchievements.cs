/*
 * Connects to Google Play Games through Prime31 and forwards achievement unlocks and leaderboard
 * scores, dropping requests made while signed out. Init runs once, loads the cancel counter and
 * calls Connect; a successful sign-in registers achievements, while failure or sign-out sets
 * Settings.hasCancelledLogin. Show methods that find the player signed out attach a one-shot
 * handler to the authentication event and connect, so the panel opens once sign-in succeeds.
 */
using UnityEngine;
using UnionAssets.FLE;
using Prime31;

public class ScoresAndAchievements : MonoSingleton<ScoresAndAchievements>
{
	public static bool IsConnected { get { return PlayGameServices.isSignedIn(); } }
	public static bool IsConnecting { get { return !IsConnected && !Instance.initialised; } }
	
	bool initialised;
	
	public static int GooglePlayCancelCounter = 0;
	
	public static void Init()
	{
		if (Instance.initialised)
			return;
		Debug.Log("Initialising Scores and Achievements");
		
		// Count of failed sign-ins, persisted across restarts.
		GooglePlayCancelCounter = PlayerPrefs.GetInt("GooglePlayCancelCounter", 0);
		Connect();

		Instance.initialised = true;
	}
	
	public static void Connect()
	{
		if (IsConnected)
			return;
		
		Debug.Log("Connecting Scores and Achievements");
		// Handlers are removed before being added so repeated Connect calls attach each only once.
		GPGManager.authenticationSucceededEvent -= ActionConnectionSuccessfulP31;
		GPGManager.authenticationFailedEvent -= ActionConnectionFailedP31;
		GPGManager.userSignedOutEvent -= ActionDisconnected;
		GPGManager.authenticationSucceededEvent += ActionConnectionSuccessfulP31;
		GPGManager.authenticationFailedEvent += ActionConnectionFailedP31;
		GPGManager.userSignedOutEvent += ActionDisconnected;
		PlayGameServices.authenticate();
	}
	
	public static void OnAuthFinished(ISN_Result res)
	{
		if(res.IsSucceeded) {
			
			IOSNativePopUpManager.showMessage("Player Authored ",  "ID: "  + GameCenterManager.player.playerId + "\nAlias: " + GameCenterManager.player.alias);
		} else {
			//Authorized error
			IOSNativePopUpManager.showMessage("Game Center ", "Player auth failed");
		}
	}
	
	public static void ActionDisconnected()
	{
		Debug.Log("Disconnected ActionDisconnected");
		Settings.hasCancelledLogin = true;
		Settings.SaveData();
	}
	
	public static void ActionConnectionSuccessfulP31(string result)
	{
		Debug.Log("Connected: " + result);
		// Requires AchievementManager.InitAchievements to have run, since registration walks its
		// dictionary.
		AchievementManager.RegisterAchievements();
	}
	
	public static void ActionConnectionFailedP31(string result)
	{
		Debug.Log("Failed to connect: " + result);
		Settings.hasCancelledLogin = true;
		
		// Each failure bumps and saves the counter; hasCancelledLogin is set only in memory here,
		// whereas ActionDisconnected also saves Settings.
		GooglePlayCancelCounter++;
		PlayerPrefs.SetInt("GooglePlayCancelCounter", GooglePlayCancelCounter);
	}
	
	public static void RegisterAchievement(string achievementID)
	{
	}

	public static void ShowAchievements()
	{
		if (IsConnected)
		{
			Instance.LocalShowAchievements(string.Empty);
		}
		else
		{
			// One-shot: LocalShowAchievements unsubscribes itself, so the panel opens on the next
			// successful sign-in only.
			GPGManager.authenticationSucceededEvent += Instance.LocalShowAchievements;
			Connect();
		}
	}
	
	void LocalShowAchievements(string result)
	{
		GPGManager.authenticationSucceededEvent -= Instance.LocalShowAchievements;
		PlayGameServices.showAchievements();
	}
	
	public static void UnlockAchievement(string achievementID)
	{
		// Requests made while signed out are dropped, not queued.
		if (!IsConnected)
			return;
		Debug.Log("Unlocking achievement: " + achievementID);
		PlayGameServices.unlockAchievement(achievementID, true);
	}
	
	public static void SetAchievementValue(string ID, int value, int maxValue)
	{
		if (!IsConnected)
			return;
		Debug.Log("Setting achievement: " + ID + ". Value: " + value);
	}
	
	public static void ResetAchievement(string achievementID)
	{
		if (!IsConnected)
			return;
		
		Debug.Log("Resetting achievement: " + achievementID);
	}

	public static void ShowLeaderboards()
	{
		if (IsConnected)
		{
			Instance.LocalShowLeaderboards(string.Empty);
		}
		else
		{
			GPGManager.authenticationSucceededEvent += Instance.LocalShowLeaderboards;
			Connect();
		}
	}
	
	void LocalShowLeaderboards(string result)
	{
		GPGManager.authenticationSucceededEvent -= Instance.LocalShowLeaderboards;
		// Opens the BestDistance board, the only one LeaderboardManager maps.
		PlayGameServices.showLeaderboard(LeaderboardManager.GetLeaderboardID(Leaderboards.BestDistance));
	}
	
	public static void SetLeaderboardScore(string leaderboardID, int score)
	{
		// Scores submitted while signed out are dropped.
		if (!IsConnected)
			return;
		PlayGameServices.submitScore(leaderboardID, score);
	}
	
	#region event registration
	static void AddEventListener(string eventName, EventHandlerFunction listener)
	{
	}
	
	static void AddEventListener(string eventName, DataEventHandlerFunction listener)
	{
	}
	static void RemoveEventListener(string eventName, EventHandlerFunction listener)
	{
	}
	static void RemoveEventListener(string eventName, DataEventHandlerFunction listener)
	{
	}
	#endregion
}
