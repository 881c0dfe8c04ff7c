// Stand-in for the Prime31 Play Game Services plug-in: signs the player in on a later frame and keeps the
// achievements unlocked and the best scores submitted. Not the plug-in; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        private const string PlayerId = "stand-in-player";

        private static bool signedIn = false;
        private static List<string> achievements = new List<string>();
        private static Dictionary<string, long> bestScores = new Dictionary<string, long>();

        /// <summary>
        /// The achievements unlocked while signed in, in order.
        /// </summary>
        public static IList<string> unlockedAchievements
        {
            get { return achievements.AsReadOnly(); }
        }

        /// <summary>
        /// The best score submitted to the leaderboard, 0 if none.
        /// </summary>
        public static long getScore(string leaderboardId)
        {
            long score;
            return bestScores.TryGetValue(leaderboardId, out score) ? score : 0;
        }

        /// <summary>
        /// Signs the player in on a later frame and raises authenticationSucceededEvent with the player id.
        /// </summary>
        public static void authenticate()
        {
            PluginHost.Later(() =>
            {
                if (!signedIn)
                {
                    signedIn = true;
                    Debug.Log("[Play Games] signed in as " + PlayerId);
                }
                GPGManager.RaiseAuthenticationSucceeded(PlayerId);
            });
        }

        public static bool isSignedIn()
        {
            return signedIn;
        }

        /// <summary>
        /// Kept when signed in; the pop-up shows the first time only.
        /// </summary>
        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            if (!signedIn || achievements.Contains(achievementId))
            {
                return;
            }

            achievements.Add(achievementId);
            Debug.Log("[Play Games] achievement unlocked " + achievementId);
        }

        /// <summary>
        /// Sent when signed in; the leaderboard keeps the best.
        /// </summary>
        public static void submitScore(string leaderboardId, long score)
        {
            if (!signedIn)
            {
                return;
            }

            if (!bestScores.ContainsKey(leaderboardId) || score > bestScores[leaderboardId])
            {
                bestScores[leaderboardId] = score;
            }
            Debug.Log("[Play Games] score " + score + " sent to " + leaderboardId);
        }

        public static void showAchievements()
        {
            string shown = achievements.Count == 0 ? "none unlocked" : string.Join(", ", achievements);
            Debug.Log("[Play Games] achievements: " + shown);
        }

        public static void showLeaderboard(string leaderboardId)
        {
            string shown = bestScores.ContainsKey(leaderboardId) ? "best " + bestScores[leaderboardId] : "no score";
            Debug.Log("[Play Games] leaderboard " + leaderboardId + ": " + shown);
        }
    }

    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
// The stand-in's sign-in always succeeds and never signs out, so these two are subscribed to but never raised.
#pragma warning disable 0067
        public static event Action<string> authenticationFailedEvent;
        public static event Action userSignedOutEvent;
#pragma warning restore 0067

        internal static void RaiseAuthenticationSucceeded(string playerId)
        {
            if (authenticationSucceededEvent != null)
            {
                authenticationSucceededEvent(playerId);
            }
        }
    }
}
