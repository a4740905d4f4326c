/*
 * When b is pressed, tries to unlock achievement_00, but only when achievements mode is on and
 * Steam is initialized.
 */
using UnityEngine;

public class SteamAchievementTest : MonoBehaviour
{

    void Start()
    {
        Debug.Log("Clearing Achievement");
        // Nothing follows this check, so Start only logs.
        if (!SteamManager.Initialized) { return; }
    }

    void Update()
    {
        if (Input.GetKeyDown("b"))
        {
            Debug.Log("Attempting to unlock Achievement");

            if (DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
            {
                SteamAchievements.script.UnlockSteamAchievement("achievement_00");
            }
        }
    }
}
