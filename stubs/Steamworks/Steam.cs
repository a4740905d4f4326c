// Stand-in for Steamworks.NET and its SteamManager: a running, signed-in Steam client.
// Achievements are kept in memory; a newly set one prints one line, as the overlay would show it.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool running;
        public static bool Init() => running = true;
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            achievements.TryGetValue(pchName, out pbAchieved);
            return SteamAPI.running;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.running) return false;
            if (!achievements.TryGetValue(pchName, out bool had) || !had)
                Console.WriteLine("Steam: achievement unlocked: " + pchName);
            achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName) => achievements.Remove(pchName) || SteamAPI.running;
        public static bool StoreStats() => SteamAPI.running;
    }

    public static class SteamFriends
    {
        /// <summary>The account name: the user running the program.</summary>
        public static string GetPersonaName() => Environment.UserName;
    }
}

/// <summary>Stand-in for the SteamManager script: Steam counts as initialised once SteamAPI.Init() succeeds.</summary>
public static class SteamManager
{
    static bool initialized;
    public static bool Initialized => initialized || (initialized = Steamworks.SteamAPI.Init());
}
