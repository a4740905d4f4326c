using UnityEngine;

/// <summary>
/// Editor-only helper that writes, checks and deletes the "test_int" preference.
/// </summary>
public class PlayerPrefsChecker : MonoBehaviour
{
    int counter;

    /// <summary>
    /// Runs on every start, so a deleted key is back after the next play.
    /// </summary>
    private void Start()
    {
        // Save some test variables
        PlayerPrefs.SetInt("test_int", 1);
    }

    void Update()
    {
        // Test Reset Key in the Windows editor
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyDown("x"))
            {
                counter++; // Counter needed to differntiate from BACK action
                // Deletes on the third press. The count persists across frames and resets only
                // after a deletion.
                if (counter > 2)
                {
                    Debug.Log("Deleting PlayerPrefs test_int!");
                    DeleteTestPlayerPrefs();
                    counter = 0;
                }
            }
        }

        // Test Check Key in the Windows editor
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyDown("b"))
            {
                // Check if key exists without Deleting
                if (PlayerPrefs.HasKey("test_int"))
                {
                    Debug.Log("PlayerPrefs test_int Exists");
                }
                else
                {
                    Debug.Log("Could Not Find PlayerPrefs test_int");
                }


                // Return if True
                if (PlayerPrefs.GetInt("test_int") >= 1)
                {
                    Debug.Log("PlayerPrefs test_int Is Greater Than 1");
                }
                else
                {
                    // Also reached after deletion, because a missing key reads as 0.
                    Debug.Log("PlayerPrefs test_int Is Less Than 1");
                }
            }
        }
    }

    void DeleteTestPlayerPrefs()
    {
        PlayerPrefs.DeleteKey("test_int");
    }
}
