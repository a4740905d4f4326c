using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Controller2D))]

public class Player : MonoBehaviour
{
	//Components
	[Header("Components")]
	public GameObject bullet;
	public Transform bulletSpawn;
	public Transform headLaunchCheck;
	public GameObject muzzleflash;
	public GameObject muzzlesmoke;
	public GameObject invincibilityShield;

	public Material matWhite;
	private Material matDefault;
	public Transform muzzleflashSpawn;
	public GameObject explosion;
	public GameObject bloodParticles;
	public GameObject[] smokePuffs;
	public Transform smokeSpawn;
	private CameraController mainCamera;
	private Controller2D controller;
	public Animator playerAnimator;
	private GameController gameController;
	private GoalScript goalToAimAt;
	private AudioSource sfx;
	private BoxCollider2D collPlayer;
	private GameObject head;
	private Rigidbody2D rb2dHead;
	private HeadScript headScript;
	private SpriteOutline headOutline;
	private Collider2D collHead;
	private SpriteRenderer sr;
	private SpriteRenderer playerGunRenderer;
	private SpriteRenderer playerHeadRenderer;

	//Death Animations
	[Header("Death Animation Objects")]
	public GameObject gunDetached;
	public GameObject headShotDeath;
	public GameObject groundDeath;
	public LayerMask obstacleMask;

	[Header("Bools")]
	public bool carryingHead;
	public bool startFlipped;
	public bool invincible;
	public bool isDummy;
	private bool facingRight = true;
	private int direction = 1;

	//Firing Settings
	[Header("Firing Settings")]
	public float fireRate;
	public float jumpFireRate;
	public float headForce = 40f;
	public float headUpwardForce = .1f;

	//Jump Settings
	[Header("Jump Settings")]
	public float maxJumpHeight = 4;
	public float minJumpHeight = 1;
	public float timeToJumpApex = .4f;
	public float headJumpVelocityDivider = 1.1f;
	float accelerationTimeAir = .3f;
	float accelerationTimeGround = .1f;
	public float moveSpeed = 10;

	//Wall Slide + Jump Settings
	public float wallSlideSpeedMax = 3;
	public float wallStickTime = .25f;
	public Vector2 wallJumpClimb;
	public Vector2 wallJumpOff;
	public Vector2 wallLeap;


	//Energy UI
	[Header("Energy UI")]
	public GameObject[] energyIndicators;

	//Team Settings
	[Header("Team Settings")]
	public int playerId;
	public int playerTeam;

	public Color[] teamColours;

	//Input Settings
	[Header("Input Settings")]
	public string fireButton;
	public string jumpButton;
	public string horizontalAxis;
	public string verticalAxis;

	//Scene Strings
	[Header("Scene Strings")]
	public string startMenuString;

	//Sound Settings
	[Header("Audio Settings")]
	public float randomPitchMin;
	public float randomPitchMax;

	//little trick to pick up the animator parameters faster
	int jumpHash = Animator.StringToHash("jump");
	int fireHash = Animator.StringToHash("fire");
	int runHash = Animator.StringToHash("run");
	int landedHash = Animator.StringToHash("landed");
	int headJumpHash = Animator.StringToHash("headJump");

	//Hideinspector Variables
	[HideInInspector]
	public int doubleJump;
	[HideInInspector]
	public Vector3 velocity;

	//Private Variables
	private float nextFire;
	private float randomPitch;
	private bool grounded;
	private bool airborne;
	private bool playerIsDead;
	public bool spawning;
	private int fallFrameCount;
	private bool upsideDown;
	private float gravity;
	private float maxJumpVelocity;
	private float minJumpVelocity;
	private float velocityXSmoothing;
	private float timeToWallUnstick;
	private float invincibilityTimer;
	private float maxInvincibilityDuration = 1.2f;
	private string gameSceneString;
	private bool playerFloating;
	private bool playerBouncing;
	private GameObject Hover;
	private Collider2D WindZone;
	private Collider2D GravityZone;

	// Use this for initialization
	void Start()
	{
		collPlayer = GetComponent<BoxCollider2D>();
		gameSceneString = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		spawning = true;
		playerIsDead = false;
		StartCoroutine(Spawning());
		mainCamera = Camera.main.gameObject.GetComponent<CameraController>();
		sfx = GetComponent<AudioSource>();
		controller = GetComponent<Controller2D>();
		playerAnimator = GetComponent<Animator>();
		gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		sr = GetComponent<SpriteRenderer>();

		// Team 1 aims at the red flame and team 2 at the blue one. Any other team leaves
		// goalToAimAt unset.
		if (playerTeam == 1)
		{
			goalToAimAt = GameObject.Find("Flame_Red").GetComponent<GoalScript>();
		}
		else if (playerTeam == 2)
		{
			goalToAimAt = GameObject.Find("Flame_Blue").GetComponent<GoalScript>();
		}

		matDefault = sr.material;
		playerGunRenderer = gameObject.transform.Find("Gun").GetComponent<SpriteRenderer>();
		playerHeadRenderer = gameObject.transform.Find("PlayerHead").GetComponent<SpriteRenderer>();

		//make sure game controller exists??
		if (gameController == null)
		{
			print("FUCK! No game controller!!");
		}

		SetDefaultGravity();
		carryingHead = false;

		// Flip mirrors scale and direction, so every shot and effect afterwards uses the flipped
		// direction.
		if (startFlipped)
		{
			Flip();
		}
		
		if (invincible)
		{
			StartCoroutine(Invincibility());
			Debug.Log("Invincible!");
		}
	}

	// Update is called once per frame
	void Update()
	{
		// While paused or after the match ends, input, zones, gravity and movement all stop, so
		// velocity is kept as it was until play resumes.
		if (gameController.pauseController.paused || gameController.endGameActive)
		{
			return;
		}

		bool jumpPressed = Input.GetButtonDown(jumpButton);
		bool firePressed = Input.GetButtonDown(fireButton);
		bool jumpUnpressed = Input.GetButtonUp(jumpButton);
		bool wallSliding = false;

		if (WindZone)
		{
			// Floating starts and stops on whether the player's centre is inside the zone bounds,
			// not on trigger contact. This means the edges of the player collider alone do not
			// toggle it.
			if (playerFloating)
			{
				if (!CentreIntersection(WindZone))
				{
					playerFloating = false;
					StartCoroutine(StopFloat(0));
				}
			}
			else
			{
				if (CentreIntersection(WindZone))
				{
					StartFloat();
				}
			}

			
		}

		if (GravityZone)
		{
			// Gravity follows centre containment as well. It flips only when inside-ness and the
			// current orientation disagree, so it flips once per crossing rather than every frame.
			if (!upsideDown)
			{
				if (CentreIntersection(GravityZone))
				{
					FlipGravity();
				}
			}
			else
			{
				if (!CentreIntersection(GravityZone))
				{
					FlipGravity();
				}
			}
			
		}
			
		//get inputs from virtual actionbuttons in order to properly handle touch input
		Vector2 input = new Vector2(Input.GetAxisRaw(horizontalAxis), Input.GetAxisRaw(verticalAxis));
		// -1 when touching a wall on the left, otherwise 1, including when no wall is touched.
		int wallDirX = (controller.collisions.left) ? -1 : 1;

		//calculate the velocity of the player
		RunningAnimation(input);
		MovePlayer(input);

		if (!facingRight && input.x > 0 || facingRight && input.x < 0)
		{
			Flip();
		}

		//check if the player is currently grounded, in order to handle the landing animation
		if (!upsideDown)
		{
			if (!grounded && controller.collisions.below)
			{
				Landed();
			}
			else if (!spawning && !controller.collisions.below && !airborne)
			{
				// Walking off a ledge only counts as falling after 5 consecutive frames without
				// ground. This stops small bumps from triggering the air animation. The counter
				// resets on ground contact.
				fallFrameCount++;
				if (fallFrameCount >= 5)
				{
					Falling();
				}
			}
			else if (controller.collisions.below)
			{
				fallFrameCount = 0;
			}
		}
		else
		{
			if (!grounded && controller.collisions.above)
			{
				Landed();
			}
			else if (!spawning && !controller.collisions.above && !airborne)
			{
				fallFrameCount++;
				if (fallFrameCount >= 5)
				{
					Falling();
				}
			}
			else if (controller.collisions.above)
			{
				fallFrameCount = 0;
			}
		}

		//reset velocity if player collide top or bottom, unless bouncing on a jumppad
		if (controller.collisions.above || controller.collisions.below)
		{
			// Keeps the jump pad's launch velocity on the frame the pad is touched. StopBounce
			// clears the flag at end of frame.
			if (playerBouncing == false)
			{
				velocity.y = 0;
			}
		}


		//handle jump input from button or W/space
		if (jumpPressed)
		{
			Jump(wallSliding, input, wallDirX);
		}

		//handle firing from button or F/left shift
		if (firePressed)
		{
			HandleFiring();
		}

		if (playerFloating)
		{
			float YDiff = (Hover.gameObject.transform.position.y - transform.position.y);
			float forceConstant = 15;

			// Pulls the player toward the hover point, and pulls harder the faster they are
			// falling. With YDiff 3 and velocity.y -5, the step is 3 / (15 / 5) = +1 per frame.
			// While rising and above the hover point, no pull is applied.
			if ((YDiff > 0) || (velocity.y < 0))
			{ 
				velocity.y += YDiff / (forceConstant / Mathf.Max(1, -velocity.y));
			}

			// Caps upward speed at 6 while floating, so the pull cannot launch the player out of
			// the zone.
			velocity.y = Mathf.Min(velocity.y, 6);
		}
		else
		{
			//apply gravity to velocity
			velocity.y += gravity * Time.deltaTime;
		}

		//move player
		controller.Move(velocity * Time.deltaTime, input);
		
		//handle variable jump height
		if (jumpUnpressed)
		{
			VariableJumpHeight();
		}
			
	}

	bool CentreIntersection(Collider2D IntersectionObject)
	{
		return IntersectionObject.bounds.Contains(gameObject.transform.position);
	}

	IEnumerator Spawning()
	{
		yield return new WaitForSeconds(1);
		spawning = false;
	}
		
	IEnumerator Invincibility()
	{
		//flash the player white while they are invincible
		invincibilityTimer = 0;

		// Each pass is 0.1s white plus 0.1s default, counted as 0.2. With the 1.2 limit, that
		// gives 6 flashes.
		while (invincibilityTimer < maxInvincibilityDuration)
		{
			sr.material = matWhite;
			playerGunRenderer.material = matWhite;
			playerHeadRenderer.material = matWhite;
			yield return new WaitForSeconds(0.1f);
			sr.material = matDefault;
			playerGunRenderer.material = matDefault;
			playerHeadRenderer.material = matDefault;
			yield return new WaitForSeconds(0.1f);
			invincibilityTimer += 0.2f;
		}

		if (invincible)
		{
			StopInvincibility();
		}
	}

	void StopInvincibility()
	{
		// Setting invincibilityTimer to the maximum makes the flashing loop exit on its next
		// check.
		StopCoroutine(Invincibility());
		invincibilityTimer = maxInvincibilityDuration;
		invincible = false;
		Debug.Log("End Invincibility");
	}

	void SetDefaultGravity()
	{
		// Standard jump kinematics from apex height and time. With maxJumpHeight 4 and
		// timeToJumpApex 0.4, gravity is -50, maxJumpVelocity is 20, and minJumpVelocity is
		// sqrt(2*50*1) = 10 for minJumpHeight 1.
		gravity = -(2 * maxJumpHeight) / Mathf.Pow(timeToJumpApex, 2);
		maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
		minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);
		Debug.Log("gravity: " + gravity.ToString());
	}

	IEnumerator FireDown()
	{
		float randomRot = Random.Range(0f, 359f);

		//let the animation play for a little bit before instantiating projectile
		yield return new WaitForSeconds(0.075f);

		//get references for the new muzzle flash, firing either up or down depending on direction
		GameObject newBullet = Instantiate(bullet, new Vector2(transform.position.x - 0.03f, transform.position.y - 0.75f),
			Quaternion.Euler(new Vector3(0, 0, 90)));

		GameObject muzzleFlash = Instantiate(muzzleflash, new Vector2(transform.position.x, transform.position.y - 0.25f),
			Quaternion.Euler(new Vector3(0, 0, randomRot)));

		//assign the newly created bullet its player ID so it can credit kills properly;
		newBullet.GetComponent<Mover>().id = playerId;

		if (upsideDown)
		{
			newBullet.GetComponent<Mover>().direction.y = 1;
		}
		else
		{
			newBullet.GetComponent<Mover>().direction.y = -1;
		}
			

		Vector2 MFScale = muzzleFlash.transform.localScale;
		Vector2 NBScale = newBullet.transform.localScale;

		NBScale.x *= direction;
		newBullet.transform.localScale = NBScale;


		MFScale.x *= -1;
		MFScale.y *= -1 * direction;

		//spawn the muzzleflash slightly off set

		if (upsideDown)
		{
			MFScale.x *= -1;
		}

		muzzleFlash.transform.localScale = MFScale;
		muzzleFlash.transform.SetParent(gameObject.transform);

		if (upsideDown)
		{
			muzzleFlash.transform.localPosition = new Vector3(0f, -0.67f + 0, 0f);
		}
	}

	IEnumerator PickUpHead()
	{
		//waiting at the end of the frame avoids insta pickups and edge cases ( i think)
		yield return new WaitForEndOfFrame();
		carryingHead = true;

		headScript.isAttached = true;
		headScript.trail.enabled = false;
		collHead.enabled = false;

		// teamColours is indexed by playerTeam, so it needs more entries than the highest team
		// number.
		headScript.trail.startColor = teamColours[playerTeam];
		headScript.trail.endColor = teamColours[playerTeam];
		headOutline.color = teamColours[playerTeam];
		headScript.teamId = playerTeam;
		headScript.playerId = playerId;
		// Parenting to bulletSpawn makes the carried head follow aim and facing.
		head.transform.SetParent(bulletSpawn);
		head.transform.localPosition = Vector3.zero;
		head.transform.localScale = new Vector3(1, 1, 1);
		rb2dHead.bodyType = RigidbodyType2D.Kinematic;
		Debug.Log("Head is now attached to Player: " + (playerId + 1));
		UpdateEnergyIndicator();
		UpdateGoalSprite(true);
	}

	void MovePlayer(Vector2 input)
	{
		float targetVelocityX = input.x * moveSpeed;

		if (upsideDown)
		{
			velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX / 1.25f, ref velocityXSmoothing, (controller.collisions.above) ? accelerationTimeGround : accelerationTimeAir);
		}
		else
		{
			velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX / 1.25f, ref velocityXSmoothing, (controller.collisions.below) ? accelerationTimeGround : accelerationTimeAir);
		}
	}

	void RunningAnimation(Vector2 input)
	{
		if (Mathf.Abs(input.x) > 0.1f && grounded)
		{
			playerAnimator.SetFloat(runHash, 1);
		}
		else
		{
			playerAnimator.SetFloat(runHash, 0);
		}
	}

	void Falling()
	{
		playerAnimator.SetBool(landedHash, false);
		playerAnimator.SetTrigger(headJumpHash);
		grounded = false;
		airborne = true;
	}

	void StartFloat()
	{
		playerFloating = true;
	}

	IEnumerator StopFloat(float delay)
	{
		yield return new WaitForSeconds(delay);
		playerFloating = false;
	}

	IEnumerator StopBounce()
	{
		//waiting at the end of the frame blocks the player from jumping after jump pad at very high speeds
		yield return new WaitForEndOfFrame();
		playerBouncing = false;
	}

	void WallJump(bool wallSliding, Vector2 input, int wallDirX)
	{
		//handling wall jump
		if ((controller.collisions.left || controller.collisions.right) && !controller.collisions.below && velocity.y < 0)
		{
			wallSliding = true;
			doubleJump = 0;

			if (velocity.y < -wallSlideSpeedMax)
			{
				velocity.y = -wallSlideSpeedMax;
			}

			if (timeToWallUnstick > 0)
			{
				velocity.x = 0;
				velocityXSmoothing = 0;

				if (input.x != wallDirX && input.x != 0)
				{
					timeToWallUnstick -= Time.deltaTime;
				}
				else
				{
					timeToWallUnstick = wallStickTime;
				}
			}
			else
			{
				timeToWallUnstick = wallStickTime;
			}
		}
	}

	void Jump(bool wallSliding, Vector2 input, int wallDirX)
	{
		//firerate logic. set the below statement in the first parameter to a much lower value to test firing rate at high speed/spam
		if (Time.time > nextFire / 1.75f)
		{
			grounded = false;
			airborne = true;
			playerAnimator.SetBool(landedHash, false);
			//if player is on the ground(or bounced by a jumping), handle a regular jump
			if (!upsideDown)
			{
				if (controller.collisions.below)
				{
					HandleJumping();
				}
			}
			else
			{
				if (controller.collisions.above)
				{
					HandleJumping();
				}
			}

		}

		//handle double jump
		if (!upsideDown)
		{
			// doubleJump counts air actions, from 0 to 2. Both double jumps and midair shots use
			// it up, Landed and jump pads reset it, and it is never used while carrying the head.
			if (doubleJump < 2 && !controller.collisions.below && !carryingHead)
			{
				HandleDoubleJumping();
			}
		}
		else
		{
			if (doubleJump < 2 && !controller.collisions.above && !carryingHead)
			{
				HandleDoubleJumping();
			}
		}
	
	}

	void HandleJumping()
	{
		//create bullet + muzzleflash + animation and attach muzzleflash to ship movement transform + random sound pitch

		nextFire = Time.time + jumpFireRate;
		velocity.y = maxJumpVelocity;

		//if there is no head in players posession, bullet fires
		if (carryingHead == false)
		{
			// A ground jump already fires a shot, so it costs one of the two air actions.
			doubleJump = 1;
			UpdateEnergyIndicator();
			playerAnimator.SetTrigger(jumpHash);
			StartCoroutine(FireDown());

			//sound
			randomPitch = Random.Range(randomPitchMin, randomPitchMax);
			sfx.pitch = randomPitch;
			sfx.Play();
		}
		//if there is head, launch a boost jump with the head
		else
		{
			// Jumping while carrying the head is lower, fires nothing and does not touch
			// doubleJump.
			velocity.y = maxJumpVelocity / headJumpVelocityDivider;
			playerAnimator.SetTrigger(headJumpHash);
			playerAnimator.SetBool(landedHash, false);
		}

	}

	void HandleDoubleJumping()
	{
		playerAnimator.SetTrigger(jumpHash);
		StartCoroutine(FireDown());

		//jump higher if player jumps after falling
		velocity.y = maxJumpVelocity;
		doubleJump += 1;
		UpdateEnergyIndicator();
		nextFire = Time.time + jumpFireRate;

		randomPitch = Random.Range(randomPitchMin, randomPitchMax);
		sfx.pitch = randomPitch;
		sfx.Play();
	}

	public void Boost(float boostPowerMinimum, float boostPowerMaximum, float boostMultiplier)
	{
		grounded = false;
		airborne = true;
		playerAnimator.SetBool(landedHash, false);

		// Scales the current vertical speed, then clamps it between the minimum and maximum. With
		// |velocity.y| 8, a multiplier of 1.5 and a range of 5 to 10, the result is 10.
		float boostVelocity = (Mathf.Abs(velocity.y) * boostMultiplier);

		if (boostVelocity < boostPowerMinimum)
		{
			boostVelocity = boostPowerMinimum;
		}
		else if (boostVelocity > boostPowerMaximum)
		{
			boostVelocity = boostPowerMaximum; 
		}

		velocity.y = boostVelocity;
	}

	void WallSlide(Vector2 input, int wallDirX)
	{
		//doesn't do anything anyway actually
		if (wallDirX == input.x)
		{
			velocity.x = -wallDirX * wallJumpClimb.x;
			velocity.y = wallJumpClimb.y;
		}
		else if (input.x == 0)
		{
			velocity.x = -wallDirX * wallJumpOff.x;
			velocity.y = wallJumpOff.y;
		}
		else
		{
			velocity.x = -wallDirX * wallLeap.x;
			velocity.y = wallLeap.y;
		}
	}

	void VariableJumpHeight()
	{
		if(!upsideDown)
		{
			if (velocity.y > minJumpVelocity)
			{
				velocity.y = minJumpVelocity;
			}
		}
		else
		{
			// Upside down, jump velocities are negative, so the comparison is reversed. Velocity
			// is clamped toward zero, to -minJumpVelocity rather than below it.
			if (velocity.y < minJumpVelocity)
			{
				velocity.y = minJumpVelocity;
			}
		}
	}

	void HandleFiring()
	{
		//firing only possible when on the ground/bounced, with no head carried
		if (carryingHead == true)
		{
			FireHead();
		}

		else if (Time.time > nextFire)
		{
			if (grounded)
			{
				Fire();
				nextFire = Time.time + fireRate;
			}
			else
			{
				//allow firing in midair when player has double jump active
				if (doubleJump < 2)
				{
					Fire();
					nextFire = Time.time + fireRate;
					doubleJump += 1;
					UpdateEnergyIndicator();
				}
			}
		}
		//I wonder how much punishment I can dish out for firing shortly after getting the invincibility power up
		if (invincible)
		{
			StopInvincibility();
		}
	}

	void Flip()
	{
		facingRight = !facingRight;
		direction *= -1;
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;
	}

	/// <summary>
	/// Negates every signed jump value together with gravity, so the same jump and release code
	/// works upside down. Any new signed vertical setting must be negated here too, or it will push
	/// the wrong way after a flip.
	/// </summary>
	void FlipGravity()
	{
		Vector3 theScale = transform.localScale;
		theScale.y *= -1;
		transform.localScale = theScale;
		gravity *= -1;
		maxJumpHeight *= -1;
		minJumpHeight *= -1;
		maxJumpVelocity *= -1;
		minJumpVelocity *= -1;
		Debug.Log("gravity: " + gravity.ToString());
		Debug.Log("max jump velocity: " + maxJumpVelocity.ToString());
		upsideDown = !upsideDown;
		headUpwardForce *= -1;
	}

	void Fire()
	{
		//spawn a new bullet and a muzzleflash at the firing position, then attach muzzleflash to bulletspawn ~ worked after troubleshooting
		float randomRot = Random.Range(0f, 359f);
		GameObject newBullet = Instantiate(bullet, bulletSpawn.transform.position, Quaternion.identity);
		GameObject muzzleFlash = Instantiate(muzzleflash, muzzleflashSpawn.transform.position, Quaternion.Euler(new Vector3(0, 0, randomRot)));
		GameObject muzzleSmoke = Instantiate(muzzlesmoke, muzzleflashSpawn.transform.position, Quaternion.identity);

		//assign the newly created bullet its player ID so it can credit kills properly;
		newBullet.GetComponent<Mover>().id = playerId;

		newBullet.GetComponent<Mover>().direction.x = direction;
		Vector2 NBScale = newBullet.transform.localScale;
		NBScale.x *= direction;
		newBullet.transform.localScale = NBScale;

		Vector2 MFScale = muzzleFlash.transform.localScale;
		MFScale.x *= direction;

		//flip the muzzleflashes vertical scale if the player is upside down
		if (upsideDown)
		{
			MFScale.y *= -1;
		}

		muzzleFlash.transform.localScale = MFScale;

		//spawn the muzzleflash slightly off set
		muzzleFlash.transform.SetParent(muzzleflashSpawn);

		//spawn the muzzlesmoke slightly off set
		Vector2 MSScale = muzzleSmoke.transform.localScale;
		MSScale.x *= direction;
		muzzleSmoke.transform.localScale = MSScale;

		//fire animation
		playerAnimator.SetTrigger(fireHash);

		//sound effect
		randomPitch = Random.Range(randomPitchMin, randomPitchMax);
		sfx.pitch = randomPitch;
		sfx.Play();
	}

	void FireHead()
	{
		//only launch the head when the player has room for it

		Collider2D launchCheck = Physics2D.OverlapCircle(headLaunchCheck.position, 0.01f, obstacleMask);

		if (launchCheck)
		{
			Debug.Log("head can't be launched, overlapping with: " + launchCheck);
			return;
		}

		//spawn a new head pretty much in the same fashion as the bullet firing but with a ton of additional changes to the physics layers, rigidbody etc.

		float torque = Random.Range(3f, 5f);
		headScript.isAttached = false;
		head.transform.SetParent(null);
		head.transform.localScale = new Vector3(.4f, .4f, 1);
		headScript.trail.enabled = true;
		headScript.anim.speed = 1;
		headScript.sfx.volume = 0.75f;
		headScript.sfx.clip = headScript.sfxClips[1];
		headScript.sfx.Play();

		rb2dHead.bodyType = RigidbodyType2D.Dynamic;
		collHead.enabled = true;
		// The impulse direction uses facing and headUpwardForce. FlipGravity negates
		// headUpwardForce, so the arc mirrors when upside down.
		rb2dHead.AddForce(new Vector2(direction, headUpwardForce) * headForce, ForceMode2D.Impulse);
		rb2dHead.AddTorque(torque);

		carryingHead = false;
		playerAnimator.SetTrigger(fireHash);
		UpdateEnergyIndicator();
		UpdateGoalSprite(false);
	}

	void Landed()
	{
		doubleJump = 0;
		UpdateEnergyIndicator();
		fallFrameCount = 0;
		grounded = true;
		airborne = false;
		playerAnimator.SetBool(landedHash, true);

		//show a smoke puff beneath the player
		GameObject newPuff = Instantiate(smokePuffs[2], smokeSpawn.transform.position, Quaternion.identity);

		if (upsideDown)
		{
			Vector2 newPuffScale = newPuff.transform.localScale;
			newPuffScale.y *= -1;
			newPuff.transform.localScale = newPuffScale;
		}
		print("LANDED!");
	}

	public void Bounce(JumpPadScript jumpPad)
	{
		// Only a lower bound applies here. Fast falls give proportionally higher bounces with no
		// cap.
		float bounceVelocity = (Mathf.Abs(velocity.y) * jumpPad.bounceMultiplier);

		if (bounceVelocity < jumpPad.bounceMinimum)
		{
			bounceVelocity = jumpPad.bounceMinimum;
		}
		velocity.y = bounceVelocity;
		playerBouncing = true;
		StartCoroutine(StopBounce());
	}

	void ReleaseHead()
	{
		//release a head but dont fire it out

		if (carryingHead)
		{
			carryingHead = false;
			head.transform.SetParent(null);
			head.transform.localScale = new Vector3(.4f, .4f, 1);
			head.transform.position = new Vector2(transform.position.x + collPlayer.offset.x , transform.position.y);
			rb2dHead.bodyType = RigidbodyType2D.Dynamic;
			headScript.isAttached = false;
			collHead.enabled = true;
			UpdateEnergyIndicator();
			UpdateGoalSprite(false);
		}
	}

	void DestroyPlayer()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Releasing the head must happen before destruction so the ball stays in play.
	/// </summary>
	void KillPlayer(bool extraBlood, bool shakeCamera, GameObject deathAnimation = null)
	{
		playerIsDead = true;
		ReleaseHead();

		collPlayer.enabled = false;

		if (!isDummy)
		{
			gameController.Respawn(playerId);
		}

		// Destroy takes effect at end of frame, so transform and direction are still readable by
		// the effects below.
		DestroyPlayer();

		//show blood particles and death sequence + camera shake if enabled
		Instantiate(bloodParticles, transform.position + (extraBlood ? new Vector3(0, .3f, 0) : new Vector3(0, 0, 0) ), Quaternion.identity);

		//set the direction of the deathanimation, for a headshot only
		if (deathAnimation)
		{
			deathAnimation.transform.localScale = new Vector3(direction * deathAnimation.transform.localScale.x
				, deathAnimation.transform.localScale.y
				, deathAnimation.transform.localScale.z);
		}

		if (shakeCamera)
		{
			mainCamera.ShakeCamera(0.25f, 1.5f, 0, 0.3f); // shake the camera
		}
			
		UpdateGoalSprite(false);
	}

	void ThrowGun(Vector2 force, float torque)
	{
		//spawn the detached gun + add extra force in fixedupdate
		GameObject detachedGun = Instantiate(gunDetached, transform.position, Quaternion.identity);
		detachedGun.GetComponent<Rigidbody2D>().AddForce(force);
		detachedGun.GetComponent<Rigidbody2D>().AddTorque(torque);
	}

	public void ShowSmokePuff()
	{
		// The integer Random.Range excludes its upper bound, so the last entry of smokePuffs is
		// never picked here. Landed uses index 2, so the array needs at least three entries.
		int i = Random.Range(0, smokePuffs.Length - 1);

		if (grounded)
		{
			//only show smoke when user is grounded, variate between smoke puff types randomly
			if (controller.collisions.below)
			{
				Instantiate(smokePuffs[i], transform.position + new Vector3(-0f, -0.275f, 0), Quaternion.identity);
			}
		}
	}

	public void UpdateEnergyIndicator()
	{
		// Assumes energyIndicators has at least two entries. Values outside 0 to 2 leave the
		// indicators unchanged.
		switch (doubleJump)
		{
			case 0:
				//two energy indicators
				for (int i = 0; i < energyIndicators.Length; i++)
				{
					energyIndicators[i].SetActive(true);
				}
				energyIndicators[0].transform.localPosition = new Vector3(-0.2f, 0, 0);
				energyIndicators[1].transform.localPosition = new Vector3(0.2f, 0, 0);
				break;
			case 1:
				//one energy indicator
				energyIndicators[0].SetActive(true);
				energyIndicators[0].transform.localPosition = new Vector3(0, 0, 0);
				energyIndicators[1].SetActive(false);
				break;
			case 2:
				//no energy indicators
				for (int i = 0; i < energyIndicators.Length; i++)
				{
					energyIndicators[i].SetActive(false);
				}
				break;
		}
		// Carrying the head hides all indicators, regardless of doubleJump.
		if (carryingHead)
		{
			for (int i = 0; i < energyIndicators.Length; i++)
			{
				energyIndicators[i].SetActive(false);
			}
		}
	}

	void UpdateGoalSprite(bool flash)
	{
		if (flash)
		{
			goalToAimAt.headInPossession = true;
		}
		else
		{
			goalToAimAt.headInPossession = false;
		}
	}

	public void OnTriggerEnter2D(Collider2D other)
	{

		if (!playerIsDead)
		{
			if (other.tag == "FlippedGravity")
			{
				GravityZone = other;
			}
			else if (other.tag == "Wind")
			{
				WindZone = other;
				Hover = WindZone.gameObject.transform.GetChild(0).gameObject;
			}

			else if (other.tag == "JumpPad")
			{
				//triggered by collision with jump pads
				JumpPadScript jumpPad = other.gameObject.GetComponent<JumpPadScript>();
				Bounce(jumpPad);
				jumpPad.ReleaseHead(false);
				doubleJump = 0;
				UpdateEnergyIndicator();

				// Stats persist in PlayerPrefs. Achievements unlock only in achievements mode with
				// Steam initialised.
				PlayerPrefs.SetInt("stat_frogstomps", PlayerPrefs.GetInt("stat_frogstomps") + 1);
				if (PlayerPrefs.GetInt("stat_frogstomps") >= 1000 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
				{
					SteamAchievements.script.UnlockSteamAchievement("achievement_14");
				}

			}


			else if (other.tag == "Bullet")
			{
				//triggered by collision with player bullets unless player is invincible or its own bullet
				if (invincible == false && other.gameObject.GetComponent<Mover>().id != playerId)
				{
					bool extraBlood = false;
					bool shakeCamera = false;
					bool insideToKill = false;

					//this is ugly
					//default character death if no other death is triggered by collision being checked
					GameObject deathAnimation = null;

					int bulletTraj;
					float randomExplode = Random.Range(0f, 1f);

					//get the new Mover component of the bullet for player testing
					Mover moverScript = other.gameObject.GetComponent<Mover>();

					//destroy the bullet that the player was hit by
					Destroy(other.gameObject);

					//add a kill to whom ever killed the player
					gameController.AddKill(moverScript.id, false);

					//instantiate the new headshot death sequence if player is hit from above and they are grounded
					if (moverScript.direction.y < 0  && grounded && controller.collisions.below)
					{
						print("HEADSHOT!");
						extraBlood = true;
						deathAnimation = Instantiate(headShotDeath, transform.position, Quaternion.identity);
						shakeCamera = true;
						insideToKill = true;
						PlayerPrefs.SetInt("stat_headshot", PlayerPrefs.GetInt("stat_headshot") + 1);
						if (PlayerPrefs.GetInt("stat_headshot") >= 1979 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
						{
							SteamAchievements.script.UnlockSteamAchievement("achievement_15");
						}
					}
					//random "ground death"
					else if (randomExplode > 0.3f && grounded && controller.collisions.below && !carryingHead)
					{
						print("GROUND DEATH!");
						extraBlood = true;
						shakeCamera = true;
						deathAnimation = Instantiate(groundDeath, transform.position, Quaternion.identity);
					}

					//instantiate the regular gun throwing when not hit by a headshot
					if (insideToKill == false)
					{
						if (moverScript.direction.x > 0)
						{
							bulletTraj = 1;
						}
						else
						{
							bulletTraj = -1;
						}

						// Torque is drawn between -8 and -14 times the bullet direction, so the
						// gun spins away from the shooter.
						ThrowGun(new Vector2(bulletTraj * 200, 140), Random.Range(bulletTraj * -8f, bulletTraj * -14f));
						shakeCamera = true;
					}

					KillPlayer(extraBlood, shakeCamera, deathAnimation);
				}

			}

			else if (other.tag == "Goal")
			{

				float randomExplode = Random.Range(0f, 359f);
				float randomDist = Random.Range(0.1f, 0.25f);

				GoalScript goal = other.GetComponent<GoalScript>();

				//check if the player with the head is the one to score the goal
				if (carryingHead)
				{
					//reset the stuff
					carryingHead = false;

					// Goal 1 counts as an own goal for team 1, and goal 0 counts as an own goal
					// for team 2.
					if (goal.goalId == 1)
					{
						if (playerTeam == 1)
						{
							goal.ownGoal = true;
						}
					}
					else if (goal.goalId == 0)
					{
						if (playerTeam == 2)
						{
							goal.ownGoal = true;
						}
					}

					goal.GoalWasScored(playerId);

					PlayerPrefs.SetInt("stat_kamikaze_goals", PlayerPrefs.GetInt("stat_kamikaze_goals") + 1);
					if (PlayerPrefs.GetInt("stat_kamikaze_goals") >= 100 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
					{
						SteamAchievements.script.UnlockSteamAchievement("achievement_13");
					}
				}

				// Touching a goal always kills the player, whether or not they scored.
				KillPlayer(false, true);
				Instantiate(explosion, new Vector3(transform.position.x + randomDist, transform.position.y + randomDist, transform.position.z),
					Quaternion.Euler(new Vector3(0, 0, randomExplode)));

				PlayerPrefs.SetInt("stat_immolations", PlayerPrefs.GetInt("stat_immolations") + 1);
				if (PlayerPrefs.GetInt("stat_immolations") >= 500 && DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
				{
					SteamAchievements.script.UnlockSteamAchievement("achievement_09");
				}

			}

			else if (other.tag == "OtherDeath")
			{
				//common "death zones" = walls, usually
				if (invincible == false)
				{
					KillPlayer(false, true);
				}
			}
		}
	}
		
	/// <summary>
	/// Clearing a zone does not undo a gravity flip or a float already in effect. Update only
	/// re-checks while a zone is set.
	/// </summary>
	public void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag == "FlippedGravity")
		{
			GravityZone = null;
		}
		else if (other.tag == "Wind")
		{
			WindZone = null;
		}
	}

	public void OnCollisionEnter2D(Collision2D coll)
	{
		//attaching a head to the player
		if (coll.gameObject.CompareTag("Head") == true)
		{
			head = coll.gameObject;
			headScript = head.GetComponent<HeadScript>();
			headOutline = head.GetComponent<SpriteOutline>();
			rb2dHead = head.GetComponent<Rigidbody2D>();
			collHead = head.GetComponent<Collider2D>();

			int bulletTraj;
	
			// A head moving straight up or down, with velocity x of exactly 0, counts as -1.
			if (rb2dHead.velocity.x > 0)
			{
				bulletTraj = 1;
			}
			else
			{
				bulletTraj = -1;
			}
			
			// teamId 0 marks a neutral head that anyone can pick up. A head tagged with another
			// team kills on contact instead.
			if (headScript.teamId == 0 || headScript.teamId == playerTeam)
			{
				//startcoroutine. This avoids insta pick ups (or some bullshit)
				StartCoroutine(PickUpHead());
			}
			//destroy player if flaming head collides with them while they are alive and have no invincibility
			else
			{
				if (!playerIsDead && !invincible)
				{
					gameController.AddKill(headScript.playerId, true);
					ThrowGun(new Vector2(bulletTraj * -200, 140), Random.Range(bulletTraj * 8f, bulletTraj * 14f));
					KillPlayer(false, true);
				}
					
			}

			if (invincible)
			{
				//count heads touched while invincible
				PlayerPrefs.SetInt("stat_invincible_headblocks", PlayerPrefs.GetInt("stat_invincible_headblocks") + 1);
				// Any head touched while invincible unlocks this achievement, with no count
				// threshold.
				if (DebugModeController.achievementsMode == "achievements_on" && SteamManager.Initialized)
				{
					SteamAchievements.script.UnlockSteamAchievement("achievement_03");
				}
			}
		}
	}
}
