/*
 * Destroys the door, plays its particles and then spawns explosions at every position in two
 * passes. Each explosion gets a random z rotation and follows the previous one by 0.075 s.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartMenuController : MonoBehaviour
{
    public GameObject explosion;
    public GameObject door;
    public Transform[] positions;
    public ParticleSystem doorParticles;
    int counter;
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void DestroyDoor()
    {
        print("destroying door");
        StartCoroutine(DetonateExplosions());
    }

    IEnumerator DetonateExplosions()
    {
        Destroy(door);
        doorParticles.Play();

        // counter is a field and is not reset, so all runs of the coroutine share the same two
        // passes.
        while (counter < 2)
        {
            counter += 1;

            for (int i = 0; i < positions.Length; i++)
            {
                // Example: with three positions, six explosions appear over about 0.45 seconds.
                float randomFloat = Random.Range(0.0f, 359.0f);
                Instantiate(explosion, positions[i].position, Quaternion.Euler(0f, 0f, randomFloat));
                yield return new WaitForSeconds(0.075f);
            }            
        }
    }
}
