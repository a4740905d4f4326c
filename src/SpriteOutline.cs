using UnityEngine;

/// <summary>
/// The outline drawn around a sprite, in this colour.
/// </summary>
public class SpriteOutline : MonoBehaviour
{
    public Color color;
}
