/*
 * Pushes this object once along direction scaled by force when it starts. On touching an Obstacle,
 * Through or JumpPad tag, or any Player whose playerId differs from id, it spawns an explosion and
 * destroys itself.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    private Rigidbody2D rb2d;
    public GameObject explosion;

    [HideInInspector] public int id;
    public float force = 0;
    [HideInInspector] public Vector3 direction = new Vector3(0f, 0f, 0f);

    private JumpPadScript jumpPad;

    void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        rb2d.AddForce(direction * force);
    }

    void Update()
    {
        Destroy(gameObject, 4f);
    }

    private void KillSelf()
    {
        // The int overload of Random.Range gives a whole angle from 0 to 358.
        float randomAngle = Random.Range(0, 359);
        // The explosion is placed back along direction by one eighth of it. For example, direction
        // (8, 0, 0) puts it 1 unit behind in x.
        Instantiate(explosion,new Vector3(transform.position.x - direction.x / 8, transform.position.y - direction.y / 8, transform.position.z), Quaternion.Euler(0, 0, randomAngle));
        Destroy(gameObject);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Obstacle") || other.CompareTag("Through") || other.CompareTag("JumpPad"))
        {
            KillSelf();
        }
        if(other.CompareTag("Player"))
        {
            int hitPlayerId = other.GetComponent<Player>().playerId;
            if(id != hitPlayerId)
            {
                KillSelf();
            }
        }
    }
}
