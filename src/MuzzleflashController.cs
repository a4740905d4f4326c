/*
 * Spawns smoke at this transform's position. When the local z angle is non-zero, the smoke takes
 * that angle; otherwise it keeps the identity rotation.
 */
using UnityEngine;

public class MuzzleflashController : MonoBehaviour
{
    public GameObject muzzleSmoke;

    public void SpawnSmoke()
    {
        GameObject newSmoke = Instantiate(muzzleSmoke, transform.position, Quaternion.identity);
        if (transform.localRotation.eulerAngles.z != 0)
        {
            // Only the z angle is copied.
            Quaternion newRotation = Quaternion.Euler(0, 0, transform.localRotation.eulerAngles.z);
            newSmoke.transform.localRotation = newRotation;
        }
    }
}
