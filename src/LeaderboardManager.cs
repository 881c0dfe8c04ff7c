/*
 * Maps Leaderboards values to service IDs; an unmapped value throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager
{
	private static Dictionary<Leaderboards, string> leaderboardIDs = new Dictionary<Leaderboards, string>()
	{
		{ Leaderboards.BestDistance, "LEADERBOARD_ID_BEST_DISTANCE" },
	};
	
	public static string GetLeaderboardID(Leaderboards leaderboardName)
	{
		return leaderboardIDs[leaderboardName];
	}
}
