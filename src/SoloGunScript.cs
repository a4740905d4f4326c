/*
 * Reverses the sign of the body's gravity scale on entering a FlippedGravity trigger and again on
 * leaving it.
 */
using UnityEngine;

public class SoloGunScript : MonoBehaviour
{
    Rigidbody2D rb2d;

    void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "FlippedGravity") // flip gravity when triggered with gravity flipper object
        {
            FlipGravity();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "FlippedGravity")
        {
            FlipGravity();
        }
    }

    void FlipGravity()
    {
        // A scale of 1 becomes -1 inside the zone and 1 after exiting, so overlapping zones would
        // flip it twice.
        rb2d.gravityScale = -rb2d.gravityScale;
    }
}
