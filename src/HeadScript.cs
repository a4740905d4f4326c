/*
 * Controls a thrown head's physics, look and sound. Awake puts it on layer 12, behind other
 * sprites, with the spawn outline. Start shrinks it to 75% and picks its animation. The first hit
 * on a Background object moves it to layer 11, restores full scale and enables collision sounds.
 * Each Update clears the team once the head slows below minimumVelocity, scales animation and
 * volume to speed, and lowers gravity while floating. Trigger zones flip gravity or start
 * floating, and a Goal trigger marks the head dead so LateUpdate destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadScript : MonoBehaviour
{
    private Rigidbody2D rb2d;

    [HideInInspector]
    public SpriteOutline headOutline;

    [HideInInspector]
    public AudioSource sfx;
    public AudioClip[] sfxClips;
    public AudioClip[] gruntClips;
    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public SpriteRenderer sRenderer;
    [HideInInspector]
    public TrailRenderer trail;
    public Color trailStartColor;
    public Color trailEndColor;
    public Color neutralOutlineColor;
    public Color spawnOutlineColor;

    public int teamId;
    public int playerId = -1;
    /// <summary>
    /// Team that last owned the head, saved by Update just before teamId drops to 0; it stays -1
    /// until that first happens.
    /// </summary>
    public int lastTeamId = -1;
    public float minimumVelocity;

    /// <summary>
    /// Set by code outside this class; while true the team is never cleared and the animation is
    /// held still.
    /// </summary>
    public bool isAttached;
    public bool headIsDead = false;

    private float defaultSfxVolume;
    /// <summary>
    /// FlipGravity negates this together with the current gravity, so SetDefaultGravity restores
    /// the sign that matches the zone the head is in.
    /// </summary>
    private float defaultGravity;

    private Vector3 defaultScale;
    private Vector3 headScale;

    private GameController gameController;

    private bool headFloating = false;

    private void Awake()
    {
        sRenderer = GetComponent<SpriteRenderer>();
        headOutline = GetComponent<SpriteOutline>();

        gameController = GameObject.FindWithTag("GameController").GetComponent<GameController>();

        gameObject.layer = 12;
        sRenderer.sortingOrder = -10;
        headOutline.color = spawnOutlineColor;
    }

    private void Start()
    {
        headIsDead = false;

        rb2d = GetComponent<Rigidbody2D>();

        trail = GetComponentInChildren<TrailRenderer>();
        trail.startColor = trailStartColor;
        trail.endColor = trailEndColor;

        rb2d.AddTorque(Random.Range(-4.0f, 4.0f));

        anim = GetComponent<Animator>();

        // A missing or zero setting falls back to Head_Mel; a value of 2 plays Head_Alternate2.
        int headType = PlayerPrefs.GetInt("setting_head_type");
        if (headType > 0)
        {
            anim.Play("Head_Alternate" + headType);
        }
        else
        {
            anim.Play("Head_Mel");
        }

        sfx = GetComponent<AudioSource>();
        defaultSfxVolume = sfx.volume;
        defaultGravity = rb2d.gravityScale;

        // defaultScale keeps the full size for OnCollisionEnter2D to restore on Background
        // contact; until then the head is 75% as wide and as tall.
        defaultScale = transform.localScale;
        headScale = transform.localScale;
        headScale.x *= 0.75f;
        headScale.y *= 0.75f;
        transform.localScale = headScale;
    }

    private void Update()
    {
        if (teamId != 0)
        {
            // Layer 12 is the layer set in Awake, so a head still on it keeps its team however
            // slowly it moves.
            if (rb2d.velocity.magnitude < minimumVelocity && !isAttached && gameObject.layer != 12)
            {
                lastTeamId = teamId;
                Debug.Log("Last Head Team ID: " + lastTeamId);

                teamId = 0;
                trail.startColor = trailStartColor;
                trail.endColor = trailEndColor;
                headOutline.color = neutralOutlineColor;
            }
        }

        if(!isAttached)
        {
            // A speed of 0.55 gives anim.speed 0.5 and volume 0.2. Below 0.2 the animation stops
            // and the volume drops to 0.1. Above 1 both return to their defaults.
            if (rb2d.velocity.magnitude <= 1.0f)
            {
                anim.speed = rb2d.velocity.magnitude / 1.1f;
                sfx.volume = 0.2f;

                if (rb2d.velocity.magnitude < 0.2f)
                {
                    anim.speed = 0.0f;
                    sfx.volume = 0.1f;
                }
            } else
            {
                anim.speed = 1.0f;
                sfx.volume = defaultSfxVolume;
            }
        } else
        {
            anim.speed = 0.0f;
            sfx.volume = defaultSfxVolume;
        }

        if(headFloating)
        {
            // This runs once per frame, so from a gravity scale of 1 it reaches the -1 floor on
            // the fourteenth frame and the head then rises.
            rb2d.gravityScale -= 0.15f;
            rb2d.gravityScale = Mathf.Max(rb2d.gravityScale, -1.0f);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        switch(other.tag)
        {
            case "FlippedGravity":
                FlipGravity();
                return;
            case "Wind":
                StartFloat();
                return;
            case "Goal":
                if(!headIsDead)
                {
                    headIsDead = true;
                }
                return;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        switch (other.tag)
        {
            case "FlippedGravity":
                FlipGravity();
                return;
            case "Wind":
                headFloating = false;
                // StopFloat resets to the default gravity, which FlipGravity keeps flipped while
                // inside a flipped-gravity zone.
                StartCoroutine(StopFloat(0.0f));
                return;
        }
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Sounds play only once the head is on layer 11, which a Background hit sets below. That
        // first Background hit is silent because the layer changes after this check.
        if(gameObject.layer == 11)
        {
            if (coll.gameObject.CompareTag("Player"))
            {
                int rand = Random.Range(0, gruntClips.Length);
                sfx.volume = defaultSfxVolume;
                sfx.PlayOneShot(gruntClips[rand], 0.7f);
            } 
            else
            {
                sfx.clip = sfxClips[0];
                sfx.Play();

                // The int overload returns 0 to 99, so 24 of the 100 values add a grunt over the
                // impact sound.
                if (Random.Range(0, 100) > 75)
                {
                    int rand = Random.Range(0, gruntClips.Length);
                    sfx.PlayOneShot(gruntClips[rand], 0.7f);
                }
            }
        }      
        if (coll.gameObject.CompareTag("Background"))
        {
            gameObject.layer = 11;
            sRenderer.sortingOrder = 2;
            headOutline.color = neutralOutlineColor;
            transform.localScale = defaultScale;
        }
    }

    private void StartFloat()
    {
        headFloating = true;
    }

    private void FlipGravity()
    {
        rb2d.gravityScale *= -1;
        defaultGravity *= -1;
    }

    IEnumerator StopFloat(float delay)
    {
        yield return new WaitForSeconds(delay);
        headFloating = false;
        SetDefaultGravity();
    }

    private void SetDefaultGravity()
    {
        rb2d.gravityScale = defaultGravity;
    }

    private void LateUpdate()
    {
        // The Goal trigger only sets the flag; the object itself is removed here in LateUpdate.
        if(headIsDead)
        {
            Destroy(gameObject);
        }
    }
}
