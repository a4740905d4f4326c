/*
 * Loads the named scene through SceneManager and logs its name afterwards.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public void LoadNextScene(string scene)
    {
        SceneManager.LoadScene(scene);
        Debug.Log("loading scene: " + scene);
    }
}
