/*
 * Scrolls a body sideways and wraps it forward so two equal tiles repeat endlessly. With a
 * negative scrollSpeed and a collider width of 10, passing x = -10 moves it two widths ahead, e.g.
 * -10.1 becomes 9.9.
 */
using UnityEngine;

public class ScrollingObject : MonoBehaviour
{
    private Rigidbody2D rb2d;
    public float scrollSpeed;
    BoxCollider2D boxCollider;
    private float horizontalLength;

    void Start ()
    {
        rb2d = GetComponent<Rigidbody2D>();
        // Velocity is set once here, so the body keeps this speed unless something else changes
        // it.
        rb2d.velocity = new Vector2 (scrollSpeed, 0);
        boxCollider = GetComponent<BoxCollider2D>();
        horizontalLength = boxCollider.size.x;
    }

    void Update ()
    {
        if (transform.localPosition.x < -horizontalLength)
        {
            Vector2 groundOffset = new Vector2(horizontalLength * 2f, 0);
            transform.localPosition = (Vector2)transform.localPosition + groundOffset;
        }
    }
}
