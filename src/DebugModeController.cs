using UnityEngine;

/// <summary>
/// Holds the debug switches. Achievements and the unlocks tied to them only count while
/// achievementsMode is "achievements_on".
/// </summary>
public class DebugModeController : MonoBehaviour
{
    public static string achievementsMode = "achievements_on";
}
