/*
 * Restores a selection whenever the EventSystem has none, choosing the starting button of
 * whichever menu menuNavigationController reports as active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuControllerRefocus : MonoBehaviour
{
    public MenuNavigationController menuNavigationController;

    void Update()
    {
        if (EventSystem.current != null)
        {

            // Flags are checked in the order main, stage select, match options, main options, and
            // the first true one wins. If none is true, nothing is selected and this check and its
            // log repeat next frame.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                Debug.Log("Reselecting first input");
                //Main 
                if (menuNavigationController.mainMenuActive)
                {
                    EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
                }
                else if (menuNavigationController.stageSelectMenuActive)
                {
                    EventSystem.current.SetSelectedGameObject(menuNavigationController.initialStageSelectMenuButton.gameObject);
                }
                else if (menuNavigationController.matchOptionsMenuActive)
                {
                    EventSystem.current.SetSelectedGameObject(menuNavigationController.initialMatchOptionsMenuButton.gameObject);
                }
                else if (menuNavigationController.mainOptionsMenuActive)
                {
                    EventSystem.current.SetSelectedGameObject(menuNavigationController.initialMainOptionsMenuButton.gameObject);
                }
            }
        }
    }
}
