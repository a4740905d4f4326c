/*
 * Runs a frog that swallows a head entering its trigger and later spits it out. On entry the
 * head's body becomes static, its collider is disabled, it is parented to the frog and its trail
 * and outline are reset. ReleaseHead, called with true by a Bullet trigger and otherwise from
 * outside, starts SpitOutHead. After 0.2 seconds that coroutine unparents the head at
 * headReleasePoint, restores its physics and fires it along headSpitDirection. The head reference,
 * swallowedHead and spittingInProgress keep one head per frog and one spit at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JumpPadScript : MonoBehaviour
{
    private Animator anim;
    private GameObject head;
    private HeadScript headScript;
    private Rigidbody2D rb2dHead;
    private Collider2D collHead;
    private SpriteRenderer sprite;
    private AudioSource sfx;

    public FrogMouthController mouth;
    public Transform headReleasePoint;
    public Vector2 headSpitDirection;
    [HideInInspector]
    public bool swallowedHead;
    private bool spittingInProgress = false;
    public float headForce;
    /// <summary>
    /// Frame count driving the every-30-frames check in Update.
    /// </summary>
    private int counter;
    public AudioClip[] audioClips;
    public float bounceMultiplier;
    public float bounceMinimum;

    public float tongueLifetime;
    public bool frogBusy = false;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();

        sprite = GetComponent<SpriteRenderer>();

        sfx = GetComponent<AudioSource>();

        counter = 0;

        // A frog mirrored by a negative x scale spits to the other side, so the horizontal part of
        // the direction is negated once here.
        if(transform.localScale.x < 0)
        {
            headSpitDirection = new Vector2(headSpitDirection.x * -1, headSpitDirection.y);
        }
    }

    // Update is called once per frame
    void Update()
    {
        counter++;

        // Every 30 frames, a frog whose swallowed head was destroyed meanwhile goes back to idle.
        if (counter >= 30)
        {
            if (swallowedHead)
            {
                if (head == null)
                {
                    anim.Play("frog_idle");
                    swallowedHead = false;
                }
            }
            counter = 0;
        }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.CompareTag("Bullet"))
        {
            ReleaseHead(true);
        }

        // A head already held or being spat keeps the frog until it is released.
        if (coll.CompareTag("Head") && head == null)
        {
            head = coll.gameObject;
            AttachHeadToFrog(head);
        }
    }

    private void AttachHeadToFrog(GameObject head)
    {
        headScript = head.GetComponent<HeadScript>();
        rb2dHead = head.GetComponent<Rigidbody2D>();
        collHead = head.GetComponent<Collider2D>();

        // With its collider off and a static body, the head stays at the frog's origin and cannot
        // trigger or hit anything until SpitOutHead turns both back on.
        collHead.enabled = false;

        rb2dHead.bodyType = RigidbodyType2D.Static;

        head.transform.SetParent(transform);
        head.transform.localPosition = new Vector3(0, 0, 0);

        headScript.trail.enabled = false;
        headScript.trail.startColor = headScript.trailStartColor;
        headScript.trail.endColor = headScript.trailEndColor;
        headScript.headOutline.color = headScript.neutralOutlineColor;

        swallowedHead = true;

        anim.Play("frog_eat");
    }

    public void StickOutTongue()
    {

    }

    public void ReleaseHead(bool bullet)
    {
        // A frog holding a head spits it out; otherwise a stomp or hit animation plays. Only
        // non-bullet releases play audio clip 0.
        if (swallowedHead)
        {
            swallowedHead = false;
            GetReadyToSpit();
            if(!bullet) { 
                PlaySFX(0);
            }
        } else
        {
            if (!bullet)
            {
                PlayAnimation("frog_stomped");
                PlaySFX(0);
            } else
            {
                PlayAnimation("frog_hit");
            }
        }
    }

    private void GetReadyToSpit()
    {
        // spittingInProgress stops a second release during the 0.2 second wait from starting
        // another coroutine.
        if (head != null && !spittingInProgress)
        {
            spittingInProgress = true;
            frogBusy = true;

            StartCoroutine(SpitOutHead());

            anim.Play("frog_spit");
        }
    }

    IEnumerator SpitOutHead()
    {
        yield return new WaitForSeconds(0.2f);

        // The head may have been destroyed elsewhere during the delay.
        if (head == null)
        {
            spittingInProgress = false;
            frogBusy = false;
            yield break;
        }

        head.transform.position = headReleasePoint.position;

        head.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

        head.transform.SetParent(null);

        collHead.enabled = true;

        headScript.trail.enabled = true;

        float rand = Random.Range(-15.0f, 15.0f);

        rb2dHead.AddForce(headSpitDirection * headForce, ForceMode2D.Impulse);

        // This keeps the spin at least 5 in either direction: a roll of 2.3 gives 5, and a roll of
        // -9 gives -9.
        if (rand >= 0)
        {
            rb2dHead.AddTorque(Mathf.Max(5.0f, rand));
        } else
        {
            rb2dHead.AddTorque(Mathf.Min(-5.0f, rand));
        }

        // The spit sound is clip 1 of the head's own clip array and plays on the head's audio
        // source.
        headScript.sfx.clip = headScript.sfxClips[1];
        headScript.sfx.Play();

        spittingInProgress = false;

        frogBusy = false;

        // Clearing the reference lets this frog swallow another head.
        head = null;
    }

    public void PlayAnimation(string animName)
    {
        anim.Play(animName);
        Debug.Log("playing frog animation: " + animName);
    }

    public void PlaySFX(int clip)
    {
        sfx.clip = audioClips[clip];
        sfx.Play();
    }
}
