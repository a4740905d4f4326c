/*
 * Switches one match-option entry between two looks: selecting colours its text and shows its
 * arrows, deselecting reverses both, and isSelected records the last state set. Each arrow can
 * also be hidden or shown on its own by index.
 */
using UnityEngine.UI;
using UnityEngine;

public class MatchOptionsButtonController : MonoBehaviour
{
    public Color selectedColour;
    public Color deselectedColour;
    public GameObject arrows;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public Animator arrowsAnim;
    public Text text;
    public AudioSource sfx;
    [HideInInspector]
    public bool isSelected = false;

    public void SelectOption()
    {
        text.color = selectedColour;
        arrows.SetActive(true);
        isSelected = true;
    }

    public void DeselectOption()
    {
        text.color = deselectedColour;
        arrows.SetActive(false);
        isSelected = false;
    }

    public void DisableSingleArrow(int arrow)
    {
        // 0 is the left arrow and 1 the right; any other value does nothing.
        switch (arrow)
        {
            case 0: leftArrow.SetActive(false);
                break;
            case 1: rightArrow.SetActive(false);
                break;
        }
    }

    public void EnableSingleArrow(int arrow)
    {
        switch (arrow)
        {
            case 0: leftArrow.SetActive(true);
                break;
            case 1: rightArrow.SetActive(true);
                break;
        }
    }
}
