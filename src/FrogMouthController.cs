using UnityEngine;

/// <summary>
/// The mouth of a frog jump pad (JumpPadScript.mouth).
/// </summary>
public class FrogMouthController : MonoBehaviour
{
}
