/*
 * Once the watched object is destroyed or unassigned, disables the sibling tutorial text and hides
 * affectedObject.
 */
using UnityEngine;

public class ObjectExistsCheck : MonoBehaviour
{
    public GameObject disappearingObject;
    public GameObject affectedObject;
        
    void Update()
    {
        if (disappearingObject == null){
            gameObject.GetComponent<TutorialTextScript>().disabled = true;
            affectedObject.SetActive(false);
        }
	}
}
