/*
 * Each space press logs the first collider on obstacleMask within 0.5 units of this object's
 * position, or nothing if none is found.
 */
using UnityEngine;

public class OverlapCircleTest : MonoBehaviour
{
    public LayerMask obstacleMask;

    private void Update()
    {
        if (Input.GetKeyDown("space"))
        {
            Debug.Log("pressed spacebar");
            CheckOverlapCircle();
        }
    }
    
    private void CheckOverlapCircle()
    {
        Collider2D isOverlapping = Physics2D.OverlapCircle(gameObject.transform.position, 0.5f, obstacleMask);
        Debug.Log("overlapping with" + isOverlapping);
    }
}
