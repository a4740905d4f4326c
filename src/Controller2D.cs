using UnityEngine;

/// <summary>
/// Moves its object by raycasting from the edges of its BoxCollider2D, stopping at colliders on
/// collisionMask. Platforms tagged "Through" only stop a downward move, and not while input.y is
/// -1. Collisions are reported in world terms, even for a player flipped upside down.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class Controller2D : MonoBehaviour
{
    const float skinWidth = 0.015f;
    const int horizontalRayCount = 4;
    const int verticalRayCount = 4;

    public LayerMask collisionMask;
    public CollisionInfo collisions;

    private BoxCollider2D coll;

    /// <summary>
    /// Which sides were blocked during the last Move.
    /// </summary>
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;

        public void Reset()
        {
            above = below = false;
            left = right = false;
        }
    }

    void Awake()
    {
        coll = GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Moves by moveAmount, shortened to stop at obstacles, and fills collisions for this move.
    /// </summary>
    public void Move(Vector2 moveAmount, Vector2 input)
    {
        collisions.Reset();

        Bounds bounds = coll.bounds;
        bounds.Expand(skinWidth * -2);

        if (moveAmount.x != 0)
        {
            HorizontalCollisions(ref moveAmount, bounds);
        }
        if (moveAmount.y != 0)
        {
            VerticalCollisions(ref moveAmount, input, bounds);
        }

        transform.position += new Vector3(moveAmount.x, moveAmount.y, 0);
    }

    void HorizontalCollisions(ref Vector2 moveAmount, Bounds bounds)
    {
        float directionX = Mathf.Sign(moveAmount.x);
        float rayLength = Mathf.Abs(moveAmount.x) + skinWidth;
        float spacing = bounds.size.y / (horizontalRayCount - 1);

        for (int i = 0; i < horizontalRayCount; i++)
        {
            Vector2 rayOrigin = new Vector2(directionX == -1 ? bounds.min.x : bounds.max.x, bounds.min.y + spacing * i);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            // One-way platforms never block sideways.
            if (!hit || hit.collider.gameObject.CompareTag("Through"))
            {
                continue;
            }

            moveAmount.x = (hit.distance - skinWidth) * directionX;
            rayLength = hit.distance;
            collisions.left = directionX == -1;
            collisions.right = directionX == 1;
        }
    }

    void VerticalCollisions(ref Vector2 moveAmount, Vector2 input, Bounds bounds)
    {
        float directionY = Mathf.Sign(moveAmount.y);
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth;
        float spacing = bounds.size.x / (verticalRayCount - 1);

        for (int i = 0; i < verticalRayCount; i++)
        {
            // Rays start where the horizontal part of the move has already taken the object.
            Vector2 rayOrigin = new Vector2(bounds.min.x + spacing * i + moveAmount.x, directionY == -1 ? bounds.min.y : bounds.max.y);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, rayLength, collisionMask);

            if (!hit)
            {
                continue;
            }

            // Through platforms let the object pass moving up, falling through on input.y -1,
            // and while it is still partly inside one.
            if (hit.collider.gameObject.CompareTag("Through") && (directionY == 1 || input.y == -1 || hit.distance == 0))
            {
                continue;
            }

            moveAmount.y = (hit.distance - skinWidth) * directionY;
            rayLength = hit.distance;
            collisions.below = directionY == -1;
            collisions.above = directionY == 1;
        }
    }
}
