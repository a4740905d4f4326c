/*
 * Switches a torch between a burning state and a smoking state by toggling two sets of child
 * objects. ActivateFlames hides the smoke, shows the flames and plays a team-coloured burst clip
 * on each flame's TorchFlameAnimationController, while DeactivateFlames plays the empty clip
 * first, then hides the flames and restores the smoke.
 */
using UnityEngine;

public class TorchController : MonoBehaviour
{
    public GameObject[] flameStacks;
    public GameObject[] smokeStacks;
    string clipName;

    /// <summary>
    /// Only "blue" and "red" choose a clip; any other value leaves clipName as it was last set.
    /// </summary>
    public void ActivateFlames(string teamColour) {
        if (teamColour == "blue") {
            clipName = "torch_flameburst_blue";
        } else if (teamColour == "red") {
            clipName = "torch_flameburst_red";
        }
        for (int i = 0; i < smokeStacks.Length; i++) {
            smokeStacks[i].SetActive(false);
        }
        for (int i = 0; i < flameStacks.Length; i++) {
            flameStacks[i].SetActive(true);
        }
        for (int i = 0; i < flameStacks.Length; i++) {
            flameStacks[i].GetComponent<TorchFlameAnimationController>().PlayAnimation(clipName);
        }
    }

    public void DeactivateFlames() {
        for (int i = 0; i < flameStacks.Length; i++) {
            flameStacks[i].GetComponent<TorchFlameAnimationController>().PlayAnimation("torch_flame_empty");
        }
        for (int i = 0; i < flameStacks.Length; i++) {
            flameStacks[i].SetActive(false);
        }
        for (int i = 0; i < smokeStacks.Length; i++) {
            smokeStacks[i].SetActive(true);
        }
    }
}
