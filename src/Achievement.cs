/*
 * Counts one achievement's progress from 0 up to a maximum, saved in PlayerPrefs as "Achievement_"
 * plus the ID and mirrored to ScoresAndAchievements. SetValue is the one write path, and Unlock
 * clamps the counter to the maximum before SetValue stores it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

class Achievement
{
	public string ID;
	public Achievements type;
	int val;
	int maxValue;
	
	public Achievement(string inID, Achievements inType, int maxVal = 1)
	{
		ID = inID;
		type = inType;
		val = 0;
		maxValue = maxVal;
		LoadAchievementData();
		// A saved value equal to the maximum replays Unlock, including its analytics event, each
		// time the achievement is constructed.
		if (val == maxVal)
			Unlock();
		else
			UpdateOnPlaystore();
	}
	
	public bool locked { get { return val < maxValue; } }
	
	#region File Data
	void LoadAchievementData()
	{
		val = PlayerPrefs.GetInt("Achievement_" + ID);
	}
	#endregion

	public bool IsUnlocked()
	{
		return val == maxValue;
	}
	
	public void AddValue(int inValue, bool setIfLower = false)
	{
		SetValue(val + inValue, false);
	}
	
	public void SetValue(int inValue, bool setIfLower = false)
	{
		// Decreases are rejected unless setIfLower is set, and once unlocked any write reaching
		// maxValue is ignored; e.g. maxValue 50, val 49, AddValue(1) sets 50 and unlocks.
		if (!setIfLower && inValue < val)
			return;
		if (!locked && inValue >= maxValue)
			return;
		val = inValue;
		if (val >= maxValue)
			Unlock();
		else
			UpdateOnPlaystore();
		
		PlayerPrefs.SetInt("Achievement_" + ID, val);
	}
	
	public void Reset()
	{
		SetValue(0, true);
		
		ResetPlaystore();
	}
	
	void Unlock()
	{
		Debug.Log("Achievements Unlocked: " + type);
		val = maxValue;
		
		UnlockOnPlaystore();
		
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("ACHIEVEMENT",System.Enum.GetName(typeof(Achievements), type));
		FlurryAndroid.logEvent("achievement", data, false);
	}
	
	#region PlayStore Functions
	void UnlockOnPlaystore()
	{
		if (type == Achievements.Sprint)
		{
			ScoresAndAchievements.SetAchievementValue(ID, 50, 50);
		}
		ScoresAndAchievements.UnlockAchievement(ID);
	}
	
	void UpdateOnPlaystore()
	{
		ScoresAndAchievements.SetAchievementValue(ID, val, maxValue);
	}
	
	void ResetPlaystore()
	{
		ScoresAndAchievements.ResetAchievement(ID);
	}
	#endregion
}
