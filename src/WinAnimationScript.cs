/*
 * Plays a named execution animation. ShowEndGameMenu shows the end-game buttons, plays this
 * object's sound and shakes the main camera. Start must run first to cache the Animator,
 * AudioSource and CameraController.
 */
using UnityEngine;

public class WinAnimationScript : MonoBehaviour
{
    public string executionName;
    private Animator anim;
    AudioSource sfx;
    CameraController mainCamera;
    public EndGameController endGameController;

    void Start() {
        anim = GetComponent<Animator>();
        sfx = GetComponent<AudioSource>();
        mainCamera = Camera.main.gameObject.GetComponent<CameraController>();
    }

    public void Execute() {
        anim.Play(executionName);
    }

    public void ShowEndGameMenu() {
        endGameController.ShowButtons();
        sfx.Play();
        mainCamera.ShakeCamera(0.4f, 1.5f, 0f, 0.4f);
    }
}
