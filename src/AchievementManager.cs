/*
 * Holds one static Achievement per Achievements value, built once by InitAchievements, and routes
 * every query and update through that dictionary. Every method except UnlockAchievement indexes it
 * directly, so InitAchievements must run first and an unregistered type throws
 * KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager
{
	static Dictionary<Achievements, Achievement> achievements;
	
	public static void InitAchievements()
	{
		// Later calls do nothing; rebuilding would construct each Achievement again, reloading and
		// re-reporting it.
		if (achievements != null)
			return;
		
		achievements = new Dictionary<Achievements, Achievement>();
		
		AddAchievement(Achievements.MiniSprint, "ACHIEVEMENT_ID_MINI_SPRINT", 1);
		// Sprint is the only progressive entry, needing 50 counts; the others unlock on a value of
		// 1.
		AddAchievement(Achievements.Sprint, "ACHIEVEMENT_ID_SPRINT", 50);
		AddAchievement(Achievements.MegaSprint, "ACHIEVEMENT_ID_MEGA_SPRINT", 1);
		AddAchievement(Achievements.InsaneSprint, "ACHIEVEMENT_ID_INSANE_SPRINT", 1);
		AddAchievement(Achievements.WinAtLife, "ACHIEVEMENT_ID_WIN_AT_LIFE", 1);
		AddAchievement(Achievements.Walk500Miles, "ACHIEVEMENT_ID_WALK_500_MILES", 1);
		AddAchievement(Achievements.NothingsGonnaStopMe, "ACHIEVEMENT_ID_NOTHINGS_GONNA_STOP_ME", 1);
		AddAchievement(Achievements.WorthIt, "ACHIEVEMENT_ID_WORTH_IT", 1);
		AddAchievement(Achievements.LockTheDoor, "ACHIEVEMENT_ID_LOCK_THE_DOOR", 1);
	}
	
	public static void RegisterAchievements()
	{
		foreach (KeyValuePair<Achievements, Achievement> a in achievements)
		{
			ScoresAndAchievements.RegisterAchievement(a.Value.ID);
		}
	}
	
	private static void AddAchievement(Achievements inType, string inID, int inMaxVal = 1)
	{
		achievements.Add(inType, new Achievement(inID, inType, inMaxVal));
	}
	
	public static void ShowAchievements()
	{
		ScoresAndAchievements.ShowAchievements();
	}
	
	public static void ResetAll()
	{
		// Entries are looked up by casting 0 through Count - 1 to Achievements, which reaches the
		// registered entries only when their enum values are those integers.
		for (int i = 0; i < achievements.Count; i++)
		{
			achievements[(Achievements)i].Reset();
		}
	}
	
	public static bool IsAchievementUnlocked(Achievements achievement)
	{
		return achievements[achievement].IsUnlocked();
	}
	
	public static void SetAchievementValue(Achievements achievement, int value, bool overrideIfLower)
	{
		achievements[achievement].SetValue(value, overrideIfLower);
	}
	
	public static void AddToAchievementValue(Achievements achievement, int value)
	{
		achievements[achievement].AddValue(value, false);
	}
	
	public static void UnlockAchievement(Achievements achievement)
	{
		if (!achievements.ContainsKey(achievement))
			return;
		
		// int.MaxValue passes the lower-value check and exceeds any maximum, so a locked
		// achievement unlocks and Unlock clamps the saved value back to its maximum; unlocked ones
		// are left as they are.
		SetAchievementValue(achievement, int.MaxValue, true);
	}
	
	public static void Resetachievement(Achievements achievement)
	{
		achievements[achievement].Reset();
	}
}
