/*
 * Caches a button's Animator and child Text at Start, then plays a named animation on request and
 * flips the text between two colours, turning any colour other than yellow into yellow.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonController : MonoBehaviour
{
    Animator anim;
    Text buttonText;
    public Color textPurple;
    public Color textYellow;

    void Start ()
    {
        anim = GetComponent<Animator>();
        buttonText = GetComponentInChildren<Text>();
    }

    public void ReturnToAnimation(string animation)
    {
        anim.Play(animation);
    }

    public void ChangeTextColour()
    {
        if (buttonText.color == textYellow)
        {
            buttonText.color = textPurple;
        } else
        {
            buttonText.color = textYellow;
        }
    }
}
