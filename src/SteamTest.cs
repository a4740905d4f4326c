/*
 * When Steam is initialized, logs the current user's Steam persona name.
 */
using Steamworks;
using UnityEngine;

public class SteamTest : MonoBehaviour
{

    void Start()
    {
        if (!SteamManager.Initialized)
            return;

        string name = SteamFriends.GetPersonaName();
        Debug.Log("steam name: " + name);
    }
}
