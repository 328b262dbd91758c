// Stand-in for the Steamworks API: records the achievements set and stored and the overlays opened.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly HashSet<string> achievements = new HashSet<string>(); // every one set
        public static readonly HashSet<string> storedAchievements = new HashSet<string>(); // sent by StoreStats

        public static bool SetAchievement(string pchName) { achievements.Add(pchName); return true; }

        // Sends what was set to the service.
        public static bool StoreStats()
        {
            storedAchievements.UnionWith(achievements);
            return true;
        }
    }

    public static class SteamFriends
    {
        public static readonly List<string> overlaysOpened = new List<string>();

        public static void ActivateGameOverlay(string pchDialog) { overlaysOpened.Add(pchDialog); }
    }
}
