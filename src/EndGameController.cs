using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the end-of-match menu, whose restart, stage select and quit buttons call
/// PauseController. The menu stays hidden until ShowButtons.
/// </summary>
public class EndGameController : MonoBehaviour
{
    public GameController gameController;
    /// <summary>
    /// The same CanvasGroup as PauseController.endGameMenuGroup.
    /// </summary>
    public CanvasGroup endGameMenuGroup;
    /// <summary>
    /// Selected when the menu opens.
    /// </summary>
    public Button firstButton;

    private bool shown = false;

    void Start()
    {
        // ShowButtons may have activated this object, and then its Start runs afterwards.
        if (!shown)
        {
            SetMenuVisible(false);
        }
    }

    /// <summary>
    /// Called at the end of the win animation. Also stops player input through
    /// GameController.endGameActive.
    /// </summary>
    public void ShowButtons()
    {
        shown = true;
        endGameMenuGroup.gameObject.SetActive(true);
        SetMenuVisible(true);
        EventSystem.current.SetSelectedGameObject(firstButton.gameObject);
        gameController.endGameActive = true;
    }

    void SetMenuVisible(bool visible)
    {
        endGameMenuGroup.alpha = visible ? 1f : 0f;
        endGameMenuGroup.interactable = visible;
    }
}
