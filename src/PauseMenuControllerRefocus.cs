using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Puts focus back on the first pause button whenever nothing is selected, for example after a
/// mouse click clears the selection.
/// </summary>
public class PauseMenuControllerRefocus : MonoBehaviour
{
    public GameObject initialPauseMenuButton;

    void Update()
    {
        // There was something stopping the menu from allowing multiple buttons to be pressed in the same second, so this tries to auto-select the right one again
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
        {
            Debug.Log("Reselecting first input");
            EventSystem.current.SetSelectedGameObject(initialPauseMenuButton);
        }
    }
}
