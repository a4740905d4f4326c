using Steamworks;
using UnityEngine;

/// <summary>
/// Unlocks Steam achievements. Each scene that unlocks one has an instance; script is the live one.
/// </summary>
public class SteamAchievements : MonoBehaviour
{
    public static SteamAchievements script;

    void Awake()
    {
        script = this;
    }

    /// <summary>
    /// Sets and stores the achievement unless Steam already has it.
    /// </summary>
    public void UnlockSteamAchievement(string id)
    {
        bool achieved;
        SteamUserStats.GetAchievement(id, out achieved);

        if (!achieved)
        {
            SteamUserStats.SetAchievement(id);
            SteamUserStats.StoreStats();
        }
    }
}
