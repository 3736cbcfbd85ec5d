/*
 * Moves the game ball and reports its contacts. shotTo, passTo and setAcceleration launch it by
 * setting the rigidbody velocity, and each launch first clears the per-flight flags. FixedUpdate
 * then runs every physics step: it carries a pinned ball, detects goals from the wasOverRing and
 * near-ring tests, places the shadow, fades the trail and refreshes the ground preview.
 * OnCollisionEnter plays sounds and tells the basket on the ball's side about ring or board hits.
 * While playback mode is active, FixedUpdate does nothing, and OnPlayback saves and restores the
 * trail and kinematic state around it.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class Ball : MonoBehaviour {
	// current stats
	public float x	{ get { return transform.position.x; } set { transform.position = new Vector3(value, transform.position.y, transform.position.z); } }
	public float y	{ get { return transform.position.y; } set { transform.position = new Vector3(transform.position.x, value, transform.position.z); } }
	public float z	{ get { return transform.position.z; } set { transform.position = new Vector3(transform.position.x, transform.position.y, value); } }
	public float speed;											// amount how much the ball is moving
	public float flyTime;
	public float flyTimeShot;
	/// <summary>
	/// Vector3.zero means "not pinned", so the ball cannot be pinned at the exact origin.
	/// </summary>
	public Vector3 fixedPos;									// when set, the ball is positioned fixed
	public float fixedPosRotateSpeed;
	public Vector3 pos3dPrev;
	public Vector3 dir;											// direction
	public bool hitRing;										// hit a ring
	public bool bounce;											// bounce the floor
	public bool netSoundPlayed;
	public bool dunking;
	public bool isGoal;
	public bool isShotOnGoal;
	public bool wasOverRing;
	
	/// <summary>
	/// These are rigidbody velocity components, not accelerations; each setter rewrites the full
	/// velocity vector.
	/// </summary>
	public float accX {
		get { return rigid.velocity.x; }
		set { rigid.velocity = new Vector3(value, rigid.velocity.y, rigid.velocity.z); }
	}

	public float accY {
		get { return rigid.velocity.y; }
		set { rigid.velocity = new Vector3(rigid.velocity.x, value, rigid.velocity.z); }
	}

	public float accZ {
		get { return rigid.velocity.z; }
		set { rigid.velocity = new Vector3(rigid.velocity.x, rigid.velocity.y, value); }
	}
	/// <summary>
	/// Holds horizontal velocity, with x in .x and z in .y, captured at the end of FixedUpdate;
	/// OnCollisionEnter uses it to restore speed after a floor impact.
	/// </summary>
	public Vector2 accPrev;

	// settings and objects
	public Transform shadow;
	public Transform landspot;
	Rigidbody rigid;
	Color trailTargetColor;
	
	Game game;
	PlayerProfile pp;

	Quaternion shadowRot;
	Quaternion landspotRot;

	/// <summary>
	/// Each preview entry advances by velocity/60. For example, accX = 12 gives a step of 0.2, so
	/// preview[59].x = x + 11.8.
	/// </summary>
	public const int PREV_STEPS = 60;
	public const float HardShot = 50f;

	public Vector3[] preview;

	[Header("Audio Clips")]
	public AudioClip audioClipBallBounce;
	public AudioClip audioClipBallBounceGraveyard;
	public AudioClip audioClipBallBoard;
	public AudioClip audioClipBallRing;
	public AudioClip audioClipBallNet;
	public AudioClip audioClipBallStop;

	bool playbackTrailWasEnabled;
	bool playbackWasKinematic;
	
	/// <summary>
	/// Requires a scene object named "Game" with a Game component; the shadow's starting rotation
	/// is cached so FixedUpdate can reapply it every step.
	/// </summary>
	void Awake() {
		preview = new Vector3[PREV_STEPS];

		game = GameObject.Find("Game").GetComponent<Game>();
		pp = PlayerProfile.Instance;
		rigid = GetComponent<Rigidbody>();
		rigid.maxAngularVelocity = 20;

		shadowRot = shadow.rotation;
		landspotRot = landspot.rotation;
	}

	void Start() {
		// refresh colors and trail
		var pp = PlayerProfile.Instance;
		// Only the first active definition is used; the loop breaks even when it has no texture or
		// there is no renderer.
		foreach (var ball in pp.ballDefinitions) {
			if (ball.active) {
				var mr = gameObject.GetComponent<MeshRenderer>();

				if (mr != null) {
					if (ball.ballTexture != null) {
						mr.material.mainTexture = ball.ballTexture;
					}
				}
				break;
			}
		}
	}

	public void reset(float posX, float posY, float posZ) {
		// Keeps the ball resting on the floor: posY = 0 becomes Game.BALL_R.
		if (posY < Game.BALL_R) {
			posY = Game.BALL_R;
		}
		flyTime = 0;
		hitRing = false;
		bounce = false;
		netSoundPlayed = false;

		transform.position = new Vector3(posX, posY, posZ);
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		trailTargetColor = Color.white;
		fixedPos = Vector3.zero;
		speed = 0;
		dunking = false;
		isGoal = false;
		isShotOnGoal = false;
		wasOverRing = false;	
	}

	public void setKickOffRotation() {
		float force = 30;
		rigid.angularVelocity = new Vector3(UnityEngine.Random.Range(-force, force), UnityEngine.Random.Range(-force, force), UnityEngine.Random.Range(-force, force));
	}

	/// <summary>
	/// Clears every per-flight flag, unpins the ball and makes it dynamic before setting the
	/// velocity, so callers must set isShotOnGoal afterwards.
	/// </summary>
	public void setAcceleration(float accX, float accY, float accZ) {
		flyTime = 0;
		hitRing = false;
		bounce = false;
		netSoundPlayed = false;
		fixedPos = Vector3.zero;
		rigid.isKinematic = false;

		rigid.velocity = new Vector3(accX, accY, accZ);
		dunking = false;
		isGoal = false;
		isShotOnGoal = false;	
		wasOverRing = false;
		doPreviews();
	}

	/// <summary>
	/// The sign of dirBasket picks the basket at ±BASKETX, z = 0. The distance band sets the flight
	/// time and the upward speed, and horizontal speed is distance / flight time. For example, dir
	/// = (4,0,0) falls under 4.5, so flyTimeShot is 0.8167, accX ≈ 4.9 and accY = 13 + force.
	/// </summary>
	public void shotTo(int dirBasket, float miss) {
		float basketGoalX = Game.BASKETX * dirBasket;
		float basketGoalZ = 0;
		dir = new Vector3(basketGoalX - x, 0, basketGoalZ - z);
		float missFactor = 1.55555f;
		dir.x += UnityEngine.Random.Range(-1f, 1f) * miss * missFactor;
		dir.z += UnityEngine.Random.Range(-1f, 1f) * miss * missFactor;
		float force = UnityEngine.Random.value * miss * missFactor;
		float distDir;


		distDir = dir.magnitude;


		// distDir was taken before this nudge, so the band choice below ignores the extra x
		// offset.
		if ((Math.Abs(dir.x) > 3.1111f && miss > 0.25f) || distDir > 7.77775f) {
			if (UnityEngine.Random.value < 0.5f) {
				dir.x += 0.777775f * dirBasket;
			}
		}

		if (distDir < 4.5f) {
			flyTimeShot = 0.8167f;
			setAcceleration(dir.x / flyTimeShot, 13 + force, dir.z / flyTimeShot);
		}
		else if (distDir < 6f) {
			flyTimeShot = 0.9334f;
			setAcceleration(dir.x / flyTimeShot, 15 + force, dir.z / flyTimeShot);
		}
		else {
			flyTimeShot = 1.01667f;
			setAcceleration(dir.x / flyTimeShot, 16 + force, dir.z / flyTimeShot);
		}
		dir.Normalize();

		// Must come after setAcceleration, which resets isShotOnGoal to false.
		isShotOnGoal = true;
		wasOverRing = false;

		Game.PlayRecordableAudioClip(audioClipBallStop, Vector3.zero, 0.5f);
	}

	public void passTo(float xx, float zz, float power) {
		float powerOrg = power;

		dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);
		float dis = Mathf.Clamp(dir.magnitude, 0, 7.77775f);
		
		float tmpY;

		// The lower clamp of 5 overrides the first one. For power 0.5 and dis 5: tmpY = 4 + 0.5 +
		// 2.5 = 7, and the horizontal speed is 0.5 × 12 + 5 × 0.8 = 10.
		tmpY = Mathf.Clamp(4 + power * 1f + dis * 0.5f, 0, 15);
		tmpY = Mathf.Clamp(tmpY, 5, 15);

		if (y > 1.25f) {
			tmpY = 1;
		}

		power = power * 12 + dis * 0.8f;

		dir.Normalize();
		setAcceleration(dir.x * power, tmpY, dir.z * power);

		Game.PlayRecordableAudioClip(audioClipBallStop, Vector3.zero, 0.5f);
	}

	/// <summary>
	/// Snaps the ball into the ring on the side given by the sign of x and drops it at −10. The
	/// dunking flag lets FixedUpdate count the goal without wasOverRing being set.
	/// </summary>
	public void dunkIntoRing() {
		x = x < 0 ? -Game.BASKETX : Game.BASKETX;
		y = 3.54f;
		z = 0;

		Game.PlayRecordableAudioClip(audioClipBallRing, Vector3.zero, 1);

		rigid.isKinematic = false;
		accX = UnityEngine.Random.Range(-1.0f, 1.0f);
		accZ = UnityEngine.Random.Range(-1.0f, 1.0f);
		accY = -10;
		fixedPos = Vector3.zero;
		fixedPosRotateSpeed = 1;
		dunking = true;
	}

	void FixedUpdate() {
		if (Game.playbackModeActive) {
			return;
		}
		
		flyTime += Game.deltaTime;
		
		// Once the ball has bounced, is held or is pinned, the ring and shot flags no longer
		// apply.
		if (bounce || game.hasBall != -1 || fixedPos != Vector3.zero) {
			hitRing = false;
		}
		if (bounce || game.hasBall != -1 || fixedPos != Vector3.zero) {
			isShotOnGoal = false;
		}
		

		if (fixedPos != Vector3.zero) {
			rigid.isKinematic = true;
			transform.position = fixedPos;
			float dx = fixedPos.x - pos3dPrev.x;
			float dz = fixedPos.z - pos3dPrev.z;
			dir = new Vector3(dx, 0, dz);
			dir.Normalize();

			// Spins the ball about world axes in proportion to this step's movement, so a carried
			// ball appears to roll: dx = 0.01 gives −3° about z when the factor is 1.
			transform.Rotate(dz * 300 * fixedPosRotateSpeed, 0, -dx * 300 * fixedPosRotateSpeed, Space.World);
		}
		else {
			if (rigid.isKinematic) {
				rigid.isKinematic = false;
			}
			
			// Adds backspin-like torque only while the ball is high and rising.
			if (y > 1 && accY > 0) {
				rigid.AddTorque(-accZ * 0.25f, 0, accX * 0.25f, ForceMode.Impulse);
			}
			
			// fix y
			if (y < 0) {
				transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			}
			
			// is the ball over the ring
			var distanceToRing = new Vector2(Mathf.Abs(x) - Game.BASKETX, z).magnitude;
			var isBallOverRing = distanceToRing < Game.BASKETRING_R;
			if ((isBallOverRing && y > Game.BASKETY) || dunking) {
				// Latches true and is cleared only by reset or setAcceleration.
				wasOverRing = true;
			}

			// is the ball just below the ring
			var wasNearGoal = y > 2.5f && y < Game.BASKETY;

			// is rolling down in right direction
			if (isShotOnGoal || dunking) {
				// Inside the ring column just below the rim: a ball that was never above the rim
				// came from below, so it is knocked down and the shot is cancelled; otherwise the
				// goal counts.
				if (isBallOverRing && wasNearGoal) {
					if (!dunking && !wasOverRing) {
						accY = -10;
						isShotOnGoal = false;
						Game.PlayRecordableAudioClip(audioClipBallRing, Vector3.zero, 0.5f);
					}
					else if (wasOverRing || dunking) {
						isGoal = true;
						isShotOnGoal = false;

						if (!dunking) {
							if (accY < -3) { accY = -3; }
							// Clamps the vertical speed, then pulls the velocity 90% of the way
							// toward (0,−3,0); for example, x = 2 becomes 0.2. The position eases
							// 25% toward the ring centre.
							rigid.velocity = Vector3.Lerp(rigid.velocity, new Vector3(0, -3, 0), 0.9f);

							transform.position = Vector3.Lerp(transform.position, new Vector3(x < 0 ? -Game.BASKETX : Game.BASKETX, transform.position.y, 0), 0.25f);
							if (x > 0) {
								game.basket2.MoveNet();
							}
							else {
								game.basket1.MoveNet();
							}
							
						}

						if (!netSoundPlayed) {
							// The speed here is still last step's value, because it is recomputed
							// further down; netSoundPlayed limits the sound to once per flight.
							Game.PlayRecordableAudioClip(audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed * 0.5f));
							netSoundPlayed = true;
						}

					}
				}
			}
		}

		// shadow
		shadow.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
		shadow.rotation = shadowRot;
		
		// trail renderer
		var accVector = new Vector2(rigid.velocity.x, rigid.velocity.z);
		// Horizontal speed only; vertical motion neither tints the trail nor shows it.
		speed = accVector.magnitude;

		if (speed > Ball.HardShot) {
			trailTargetColor = new Color(0.9f, 0.3f, 0.3f);
		}
		else {
			trailTargetColor = Color.white;
		}

		TrailRenderer trail = GetComponent<TrailRenderer>();
		// Moves the trail colour 8% toward the target each step.
		Color nextColor = Color.Lerp(trail.material.color, trailTargetColor, 0.08f);
		
		if (game.hasBall != -1 && game.HasBall().dunk != 0) {
			trail.material.color = new Color(0.9f, 0.3f, 0.3f);
		}
		else if (game.out_ != 0 && game.timer > 0.75f) {
			trail.material.color = new Color(nextColor.r, nextColor.g, nextColor.b, 0);
		}
		else {
			// Alpha is 0 up to speed 2 and reaches full at speed 22 (22 × 0.05 − 0.1 = 1).
			trail.material.color = new Color(nextColor.r, nextColor.g, nextColor.b, Mathf.Clamp01(speed * 0.05f - 0.1f));
		}
		
		doPreviews();
		// Read by the pinned branch on the next step to derive the movement direction.
		pos3dPrev = transform.position;

		accPrev = new Vector2(accX, accZ);
	}
	
	void OnCollisionEnter(Collision other) {
		// Objects are told apart by name. The floor branch also requires flyTime > 0.1, the name
		// "FloorPhysic" and a vertical speed above 5.
		if (other.gameObject.name == "Ring") {		// ring hit
			Game.PlayRecordableAudioClip(audioClipBallRing, Vector3.zero, Mathf.Clamp01(speed * 0.1f));
			if (x > 0) {
				game.basket2.RingHit(this);
			}
			else {
				game.basket1.RingHit(this);
			}

			hitRing = true;
		}
		else if (other.gameObject.name.StartsWith("Glass")) {// glass
			Game.PlayRecordableAudioClip(audioClipBallBoard, Vector3.zero, Mathf.Clamp01(speed * 0.2f));
			if (x > 0) {
				game.basket2.BoardHit(this);
			}
			else {
				game.basket1.BoardHit(this);
			}
		}
		else if (flyTime > 0.1f) {	// floor
			if (Mathf.Abs(rigid.velocity.y) > 5 && other.gameObject.name == "FloorPhysic") {
				AudioClip audioClip = game.isGraveyard ? audioClipBallBounceGraveyard : audioClipBallBounce;
				Game.PlayRecordableAudioClip(audioClip, Vector3.zero, Mathf.Clamp01(Mathf.Abs(rigid.velocity.y) * 0.1f));
				bounce = true;
				// cut of impact impulse
				if (speed > 1) { // let balls roll after landing
					// Keeps 60% of the pre-impact horizontal velocity recorded in accPrev.
					accX = accPrev.x * 0.6f;
					accZ = accPrev.y * 0.6f;
				}
			}
		}
	}

	/// <summary>
	/// Projects a straight line on the ground at y = 0, ignoring gravity and bounces.
	/// </summary>
	void doPreviews()
	{
		// store trajectory estimate
		preview[0] = new Vector3(x, 0, z);
		var temp = new Vector3(accX / 60f, 0f, accZ / 60f);
		for (int i = 1; i < PREV_STEPS; ++i) {
			preview[i] = preview[i-1] + temp;
		}
	}



	void OnDrawGizmos() {
	}

	/// <summary>
	/// Calls are expected to alternate: true saves the current trail and kinematic state and then
	/// freezes the ball, and false restores whatever the last true call saved.
	/// </summary>
	public void OnPlayback(bool playbackMode)
	{
		if (playbackMode) {
			playbackTrailWasEnabled = GetComponent<TrailRenderer>().enabled;
			playbackWasKinematic = GetComponent<Rigidbody>().isKinematic;

			GetComponent<TrailRenderer>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
		} else {
			GetComponent<TrailRenderer>().enabled = playbackTrailWasEnabled;
			GetComponent<Rigidbody>().isKinematic = playbackWasKinematic;
		}
	}

	public void DisableBallKinematic()
	{
	}
}
