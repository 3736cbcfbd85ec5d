/*
 * Drives one figure on the court (player, referee or cheerleader) once per physics step. Integer
 * action counters such as run, shot, dunk and faint act as a state machine: each do* method clears
 * them with resetStats, sets one, and sends a matching Animator trigger. FixedUpdate advances the
 * timers and then, outside playback, runs a fixed chain. Anim advances the current action and
 * moves pos3d, Dribble places the bouncing ball, Position copies pos3d to the transform, Rotations
 * eases the heading, LookAt chooses the next heading, and DrawShadowsArrows places the shadow and
 * marker sprites. SetRole swaps in and colours a character model, and dunks change the global
 * Time.timeScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Stick : MonoBehaviour {

	[Header("Assembling")]
	public GameEngineAnimatedCharacter animatedCharacterPlayer;
	public GameEngineAnimatedCharacter animatedCharacterPlayerGirl;
	public GameEngineAnimatedCharacter animatedCharacterCheerleader;
	public GameEngineAnimatedCharacter animatedCharacterReferee1;
	public GameEngineAnimatedCharacter animatedCharacterReferee2;
	public GameEngineAnimatedCharacter animatedCharacterSkeleton;
	public Transform visualParts;
	public Transform shadow1;
	public Transform control;
	public Transform arrow;
	public Transform shotMeterBack;
	public Transform shotMeterBar;
	public Transform bodyCollider;

	protected SpriteRenderer spriteRendererArrow;
	protected SpriteRenderer spriteRendererControl;

	protected Animator animator;

	/// <summary>
	/// The model being animated. Awake points it at the player prefab field; SetRole replaces it
	/// with an instantiated child and later destroys that child, but never the prefab reference.
	/// </summary>
	public GameEngineAnimatedCharacter animatedCharacter;

	[Header("Configuration")]
	public Ball ball;
	public Game game;

	/// <summary>
	/// Compared with game.hasBall and game.passTarget and passed to game.HasCtrl to identify this
	/// figure inside Game; a value of 0 also resets the shared colour flags in SetRole.
	/// </summary>
	public int KI;
	[HideInInspector] public bool playbackAnimatorWasEnabled;
	public Game.Team team;

	private Game.Role _role;

	/// <summary>
	/// Assigning a role always rebuilds and recolours the model, even when the value is unchanged.
	/// </summary>
	public Game.Role role { 
		set { SetRole(value); }
		get { return _role; }
	}

	/// <summary>
	/// Filled in Start with the profile's active or standard dunks. The entries are references, so
	/// the dunkUsedCount increments made in doDunk show up for every Stick holding the same
	/// definition.
	/// </summary>
	public List<DunkDefinition> rewardedDunks = new List<DunkDefinition>();

	/// <summary>
	/// Scales the 0.1 run or 0.07 walk top speed in Anim.
	/// </summary>
	public float speed;
	public bool active = false;
	public bool isWoman = false;
	public bool dontRun;
	public bool dontMove;
	public bool dontWalk;
	/// <summary>
	/// When true, SetRot3d leaves rot3d untouched; throw-in headings set in LookAt still apply.
	/// </summary>
	public bool rotationFixed;

	//position-things
	public Vector3 basePosDef;
	public Vector3 basePosOff;
	/// <summary>
	/// Logical position; Anim moves it and Position copies it to the transform, unless a collision
	/// or ragdoll takes over.
	/// </summary>
	public Vector3 pos3d;
	public Vector3 runTo;
	/// <summary>
	/// Unit direction on the floor stored as (x, z), so runDir.y is the z component.
	/// </summary>
	public Vector2 runDir;
	public Vector3 posShadow;
	/// <summary>
	/// rot3d is the target heading in degrees, rot3dnow the eased current one, and rot3dspeed the
	/// maximum change per step at a deltaTimeFactor of 1.
	/// </summary>
	public float rot3d;
	public float rot3dnow;
	public float rot3dspeed;

	public float curSpeed;
	public float interceptCnt;

	public bool defend;

	/// <summary>
	/// Action counters: a nonzero value means that action is running. resetStats clears them all,
	/// and Anim handles only the first nonzero one in its fixed priority order.
	/// </summary>
	public int run;
	public int faint;
	public int standup;
	public int chearJump;
	public int kickoffJump;
	public int blockJump;
	public int dance;
	public int waitMs;
	public int trip;
	public int pass;
	public int shot;
	public int dunk;
	public int steal;
	public int receive;
	public int jump;
	public int chear;
	public bool holdingBall;

	public int refthrowup;
	public int dribbleState;
	public int dribbleAnimation;
	public float dribbleSpeed;

	/// <summary>
	/// resetStats zeroes it, so it counts seconds since the current action began; the jump arcs and
	/// end checks in Anim are all measured against it.
	/// </summary>
	public float timer;
	public float timerEvalRun;
	public float timerDribble;
	public float timerDefend;

	/// <summary>
	/// Never reset here; drives the pulsing alpha of the pass-target marker.
	/// </summary>
	public float life;
	private string gizmo;
	private Vector3 scaleArrow;

	private Joypad joypad;
	/// <summary>
	/// Number of open contacts, raised on enter and lowered on exit; while nonzero, Position lets
	/// the Rigidbody drive x and z.
	/// </summary>
	private int colliding = 0;

	/// <summary>
	/// 0 = both hands, 1 = right, 2 = left; chosen by the DunkBall*Event methods and read while the
	/// ball is carried during a dunk.
	/// </summary>
	private int dunkHand;
	/// <summary>
	/// Name of the selected dunk clip, used by CanResetAnimation to see when the Animator has
	/// entered the dunk state.
	/// </summary>
	private string dunkAnim;

	/// <summary>
	/// Seconds left hanging on the ring; set in doDunk and counted down in Anim.
	/// </summary>
	private float dunkHangOnBasket;
	private Vector3 dunkHangPos;

	private Color teamColor;

	[Header("Audio Clips")]
	public AudioClip audioClipGrunt1;
	public AudioClip audioClipGrunt2;
	public AudioClip audioClipGrunt3;
	public AudioClip audioClipPain;
	public AudioClip audioClipGrunt1girl;
	public AudioClip audioClipGrunt2girl;
	public AudioClip audioClipGrunt3girl;
	public AudioClip audioClipPaingirl;

	/// <summary>
	/// Maps animation state names to Animator.StringToHash results, filled lazily by getHash.
	/// </summary>
	private Hashtable animationHashes = new Hashtable();

	private enum AnimLayers
	{
		Default = 0,
		Dribble = 1,
	}
	/// <summary>
	/// Member names double as Animator trigger, integer and state names through ToString, so
	/// renaming a member also means renaming the matching Animator parameter and state.
	/// </summary>
	public enum AnimationState
	{
		Unknown = -1,
		Stand,
		Run,
		Walk,
		ShootJump,
		ShootRelease,
		ShootLand,
		StandUp,
		Tackle,
		Stumble,
		ChearJump,
		DanceAnimation,
		RefThrowUp,
		StandDribble,
		Pass,
		ReceiveJump,
		Receive,
		Dunk

	}
	/// <summary>
	/// Last state requested. SetAnimationState ignores a repeat, so Anim sets this to Stand or
	/// Unknown on purpose when a trigger must be sent again.
	/// </summary>
	public AnimationState animationState;

	void Awake()
	{
		animatedCharacter = animatedCharacterPlayer;

		animator = GetComponent<Animator>();

		// Unknown never matches a real state, so the first SetAnimationState call always goes
		// through.
		animationState = AnimationState.Unknown;

		spriteRendererArrow = arrow.GetComponent<SpriteRenderer>();
		spriteRendererControl = control.GetComponent<SpriteRenderer> ();

		// The body collider and the ball never produce contacts with each other.
		Physics.IgnoreCollision(bodyCollider.GetComponent<Collider>(), ball.GetComponent<Collider>());
	}

	void Start()
	{
		// Awake has run on every object by now, so game.joypad is available; the arrow's initial
		// scale is the base that DrawShadowsArrows shrinks from.
		scaleArrow = arrow.transform.localScale;

		joypad = game.joypad;

		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		foreach (var item in playerProfile.dunkDefinitions)
		{
			if (item.active || item.isStandard)
			{
				rewardedDunks.Add(item);
			}
		}
	}

	void SetRole(Game.Role value)
	{
		// The Animator is off while its avatar is swapped, then turned back on and rebound once
		// the new model is in place.
		animator.enabled = false;

		var teamDef = (TeamDefinition) null;
		var colorVariant = 0;
		var profile = GameEngineSingleton<PlayerProfile>.Instance;

		// Every team other than Team1, NotSet included, reads the second selected team and the
		// second colour variant.
		if (team == Game.Team.Team1)
		{
			teamDef = profile.selectedTeam1;
			colorVariant = profile.teamColors[0];
		}
		else
		{
			teamDef = profile.selectedTeam2;
			colorVariant = profile.teamColors[1];
		}

		// A model built by an earlier call is replaced, not kept beside the new one.
		if (animatedCharacter != null && animatedCharacter != animatedCharacterPlayer)
		{
			Destroy(animatedCharacter.gameObject);
		}

		// Order of choice: a referee picks one of two models at 50/50, then a graveyard match
		// gives everyone else the skeleton, then cheerleaders, then the woman or man player model.
		if (value == Game.Role.Referee)
		{
			animatedCharacter = Instantiate(Random.value < 0.5f ? animatedCharacterReferee1 : animatedCharacterReferee2, transform);
		}
		else if (game.isGraveyard)
		{
			animatedCharacter = Instantiate(animatedCharacterSkeleton, transform);

		}
		else if (value == Game.Role.Chearleader)
		{
			animatedCharacter = Instantiate(animatedCharacterCheerleader, transform);
		}
		else if (teamDef.isWoman)
		{
			animatedCharacter = Instantiate(animatedCharacterPlayerGirl, transform);
		}
		else
		{
			animatedCharacter = Instantiate(animatedCharacterPlayer, transform);

		}

		animatedCharacter.transform.localPosition = Vector3.zero;
		animatedCharacter.transform.localRotation = Quaternion.Euler(0, 0, 0);
		animatedCharacter.parentAnimator = GetComponent<Animator>();

		animator.avatar = animatedCharacter.avatar;
		animator.enabled = true;
		animator.Rebind();

		// Taken from the team definition for every role, referees included, so it also picks the
		// pain clip in doFaint.
		isWoman = teamDef.isWoman;
		_role = value;

		var pantsColor = Color.black;
		var shirtColor = Color.black;
		var socksColor = Color.black;

		// Variants 0 and 1 use the team's stored colour sets, 2 and 3 are computed by the team
		// definition, and any other value leaves all three colours black.
		if (colorVariant == 0)
		{
			pantsColor = teamDef.colPants1;
			shirtColor = teamDef.colShirt1;
			socksColor = teamDef.colSocks1;
		}
		else if (colorVariant == 1)
		{
			pantsColor = teamDef.colPants2;
			shirtColor = teamDef.colShirt2;
			socksColor = teamDef.colSocks2;
		}
		else if (colorVariant == 2)
		{
			teamDef.CalcAlternativeColor1(ref pantsColor, ref shirtColor, ref socksColor);
		}
		else if (colorVariant == 3)
		{
			teamDef.CalcAlternativeColor2(ref pantsColor, ref shirtColor, ref socksColor);
		}

		teamColor = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor((int)team - 1);

		// A white team colour is swapped for gray before it tints the marker and arrow sprites.
		if(teamColor == Color.white)
		{
			teamColor = Color.gray;
		}

		var colorizer = animatedCharacter.GetComponent<GameEngineAnimatedCharacterMeshUVColorizer>();

		if (team != Game.Team.NotSet && colorizer != null)
		{
			var colorIndex = 0;

			// role reads _role, already set above. Team1, or a cheerleader in a home match, uses
			// colour slot 0; Team2, or a cheerleader away, uses slot 1.
			if (team == Game.Team.Team1 || (role == Game.Role.Chearleader && profile.homeMatch))
			{
				colorIndex = 0;
			}
			else if (team == Game.Team.Team2 || (role == Game.Role.Chearleader && !profile.homeMatch))
			{
				colorIndex = 1;
			}

			// teamColorSet is static and shared by every Stick, so once per batch of SetRole calls
			// (a fresh array when KI is 0) each slot's texture is rewritten only the first time.
			if (KI == 0 || teamColorSet == null)
			{
				teamColorSet = new bool[5];
			}

			// A cheerleader uses the flag two places above its team's player flag, so players and
			// cheerleaders of one team are tracked apart.
			var teamIndex = (int)team + (role == Game.Role.Chearleader ? 2 : 0);

			// The texture slot is modified and applied once; Colorize below still runs for every
			// figure so it picks up that slot.
			if (!teamColorSet[teamIndex])
			{
				teamColorSet[teamIndex] = true;
				colorizer.ModifyColor(colorizer.GetPartIndex("Pants"), colorIndex, pantsColor);
				colorizer.ModifyColor(colorizer.GetPartIndex("Socks"), colorIndex, socksColor);
				colorizer.ModifyColor(colorizer.GetPartIndex("Shirt"), colorIndex, shirtColor);
				colorizer.ModifyColor(colorizer.GetPartIndex("Headband"), colorIndex, shirtColor);
				colorizer.ApplyTexture();
			}

			colorizer.Colorize(colorizer.GetPartIndex("Pants"), colorIndex);
			colorizer.Colorize(colorizer.GetPartIndex("Socks"), colorIndex);
			colorizer.Colorize(colorizer.GetPartIndex("Shirt"), colorIndex);
			colorizer.Colorize(colorizer.GetPartIndex("Headband"), colorIndex);
		}
	}
	public Game globalGame()
	{
		return game;
	}
	/// <summary>
	/// A nonzero faint means the ragdoll is active; most do* methods return early while it is.
	/// </summary>
	public bool isPhysics()
	{
		return faint != 0;
	}
	/// <summary>
	/// False when inactive, without a game, or while no team has the ball; otherwise true when the
	/// other team holds it.
	/// </summary>
	public bool IsDefending()
	{
		if (!active || game == null)
		{
			return false;
		}

		var ht = game.hasBallTeam;

		if (ht == Game.Team.NotSet)
		{
			return false;
		}

		return ht != team;
	}
	public void FixedUpdate()
	{
		// The timers advance even in playback mode, where the update chain below is skipped.
		timer += Game.deltaTime;
		timerEvalRun += Game.deltaTime;
		life += Game.deltaTime;
		timerDefend += Game.deltaTime;

		if(!Game.playbackModeActive)
		{
			// Order matters: Anim moves pos3d before Position writes it to the transform, and
			// LookAt sets a new rot3d that Rotations eases toward on the next step.
			Player();
			Anim();
			Dribble();
			Position();
			Rotations();
			LookAt();
			DrawShadowsArrows();
		}
	}
	/// <summary>
	/// x is clamped at all times, z only between match start and end. The body collider is then
	/// switched off and the Rigidbody made kinematic every step.
	/// </summary>
	public void Player()
	{
		pos3d.x = Mathf.Clamp(pos3d.x, -Game.MAXX, Game.MAXX);
		runTo.x = Mathf.Clamp(runTo.x, -Game.MAXX, Game.MAXX);
		if (game.start != 0 && game.end == 0)
		{
			pos3d.z = Mathf.Clamp(pos3d.z, -Game.MAXZ, Game.MAXZ);
			runTo.z = Mathf.Clamp(runTo.z, -Game.MAXZ, Game.MAXZ);
		}

		SetBodyColliderActive(false);
	}
	public void Position()
	{
		if (!animatedCharacter.isRagdoll)
		{
			if (colliding == 0)
			{
				transform.position = pos3d;
			}
			else
			{
				// While colliding, y still comes from pos3d but x and z come back from the
				// Rigidbody, which is pushed at 5 units along runDir. A controlled figure with the
				// stick centred gets runTo set to where it stands, so it stops.
				transform.position = new Vector3(transform.position.x, pos3d.y, transform.position.z);
				pos3d = new Vector3(GetComponent<Rigidbody>().position.x, pos3d.y, GetComponent<Rigidbody>().position.z);
				GetComponent<Rigidbody>().velocity = new Vector3(runDir.x * 5.0f, 0.0f, runDir.y * 5.0f);
				var takeCtrlOfStick = game.HasCtrl(KI);

				if (takeCtrlOfStick && joypad.joy.x == 0 && joypad.joy.y == 0)
				{
					runTo = pos3d;
				}
			}
		}
		else
		{
			// position stick on ragdoll position
			pos3d = animatedCharacter.bodyPelvis.position;
		}
	}
	/// <summary>
	/// Outside a dunk, rot3dnow is unwrapped by whole turns toward rot3d. Example: now 170 and
	/// target -170 differ by 340, so now becomes -190 and the gap is 20. During a dunk the unwrap
	/// is skipped, so a spin over 180 degrees added in doDunk plays out in full.
	/// </summary>
	public void Rotations()
	{
		if (dunk == 0)
		{
			while (Mathf.Abs(rot3dnow - rot3d) > 180.0f && rot3dnow > 0.0f)
			{
				rot3dnow -= 360.0f;
			}
			while (Mathf.Abs(rot3dnow - rot3d) > 180.0f && rot3dnow < 0.0f)
			{
				rot3dnow += 360.0f;
			}
		}
		// Moves at most rot3dspeed × deltaTimeFactor per step and snaps to the target once it is
		// closer than that.
		float value = rot3dspeed * Game.deltaTimeFactor;
		if (Mathf.Abs(rot3dnow - rot3d) >= value)
		{
			rot3dnow += (rot3dnow < rot3d) ? value : -value;
		}
		else
		{
			rot3dnow = rot3d;
		}

		if (!animatedCharacter.isRagdoll)
		{
			// standing instantly straight up, fixes bug in blocking-animation
			animatedCharacter.transform.rotation = Quaternion.Euler(0, rot3dnow + 90.0f, 0);
		}
	}
	public void LookAt()
	{
		// A ball holder standing still outside a shot, free throw or throw-in keeps its heading,
		// and the actions listed next also keep theirs.
		runTo.y = 0.0f;

		if (game.hasBall == KI && run == 0 && shot == 0 && game.freethrow == 0 && game.throwin == 0)
		{
			// dont set any rotation;
			return;
		}

		if (isPhysics()
			|| standup != 0
			|| chearJump != 0
			|| trip != 0
			|| dunk != 0
			|| kickoffJump != 0)
		{
			return;
		}

		// Looks at the ball by default; a shot faces the team's basket, dancing faces a point at z
		// = -90, running faces runTo, and a free throw faces the basket picked by game.freethrow.
		Vector3 lookAt = ball.transform.position;

		if (shot != 0)
		{
			lookAt.Set(team == Game.Team.Team1 ? Game.BASKETX : -Game.BASKETX, 0.0f, 0.0f);
		}
		else if (dance != 0)
		{
			lookAt.Set(0.0f, 0.0f, -90.0f);
		}
		else if (run != 0 || isPhysics())
		{
			lookAt.Set(runTo.x, 0.0f, runTo.z);
		}
		else if (game.freethrow != 0)
		{
			lookAt.Set(game.freethrow == 1 ? Game.BASKETX : -Game.BASKETX, 0.0f, 0.0f);
		}

		// A throw-in taker holding the ball faces into the court from whichever edge it stands
		// past, bypassing rotationFixed; inside all four edges rot3d is left as it is.
		if (game.throwin != 0 && holdingBall)
		{
			// check which edge of the field we are moving to
			if (pos3d.x <= -Game.HALFX)
			{
				rot3d = 0.0f;
			}
			else if (pos3d.x >= Game.HALFX)
			{
				rot3d = 180.0f;
			}
			else if (pos3d.z >= Game.HALFZ)
			{
				rot3d = 90.0f;
			}
			else if (pos3d.z <= -Game.HALFZ)
			{
				rot3d = -90.0f;
			}
		}
		else
		{
			SetRot3d(lookAt);
		}

	}
	/// <summary>
	/// 57.29578 is degrees per radian. The sign flip matches Rotations, which adds 90 for the
	/// model. Example: a target on +x gives 0, so the model turns 90 about y and faces +x; a target
	/// on +z gives -90, so the model faces +z.
	/// </summary>
	public void SetRot3d(Vector3 lookAt)
	{
		if(rotationFixed)
		{
			return;
		}

		rot3d = -57.29578f * Mathf.Atan2(lookAt.z - pos3d.z, lookAt.x - pos3d.x);
	}

	public void DrawShadowsArrows()
	{
		var takeCtrlOfStick = game.HasCtrl(KI);

		// The shadow sits under the feet midpoint only for a figure that neither holds the ball,
		// is controlled, is fainting nor is tripping; otherwise it stays at pos3d.
		posShadow = pos3d;

		//if we are running, the left foot the right foot stand infront of the body, that is why we do not need an offset
		//in idle mode
		if (game.hasBall != KI && !takeCtrlOfStick && faint == 0 && trip == 0)
		{
			posShadow = Vector3.Lerp(animatedCharacter.transformRightFoot.position, animatedCharacter.transformLeftFoot.position, 0.5f);
		}

		// A small height above the floor keeps the shadow and markers visible over it.
		posShadow.y = 0.01f;

		visualParts.position = posShadow;

		var profile = GameEngineSingleton<PlayerProfile>.Instance;

		// The ring marker shows only outside demo and auto-run, before the match end or a goal,
		// and only for the controlled figure or the pass target; the arrow additionally needs
		// control.
		spriteRendererControl.enabled = !profile.demo && !profile.autoRun
											&& game.endMatch == 0 && game.goal == 0
											&& (takeCtrlOfStick || KI == game.passTarget);

		spriteRendererArrow.enabled = spriteRendererControl.enabled && takeCtrlOfStick;

		// With several players the controlled marker takes the colour of joypad 0 to 3; any other
		// index keeps the earlier colour.
		if (profile.players > 1 && takeCtrlOfStick)
		{
			if (joypad.currentJoypad == 0)
			{
				spriteRendererArrow.color = spriteRendererControl.color = Color.red;
			}
			if (joypad.currentJoypad == 1)
			{
				spriteRendererArrow.color = spriteRendererControl.color = Color.blue;
			}
			if (joypad.currentJoypad == 2)
			{
				spriteRendererArrow.color = spriteRendererControl.color = Color.green;
			}
			if (joypad.currentJoypad == 3)
			{
				spriteRendererArrow.color = spriteRendererControl.color = Color.yellow;
			}
		}
		else if (team == Game.Team.Team1 || team == Game.Team.Team2)
		{
			spriteRendererArrow.color = spriteRendererControl.color = profile.players > 1 ? Color.gray : teamColor;
		}

		// During kickoff the arrow is always hidden, and the pass target's marker is hidden in
		// single-player.
		if (game.kickoff != 0)
		{
			if (KI == game.passTarget && profile.players == 1)
			{
				spriteRendererControl.enabled = false;
			}
			spriteRendererArrow.enabled = false;
		}

		if(spriteRendererControl.enabled)
		{
			if(KI == game.passTarget)
			{
				var c = spriteRendererControl.color;
				// Alpha is 0.4 + 0.4·sin(life·20), swinging between 0 and 0.8 about every 0.31 s.
				spriteRendererControl.color = new Color(c.r, spriteRendererControl.color.g, spriteRendererControl.color.b, 0.4f + Mathf.Sin(life * 20.0f) * 0.4f);
			}
			else
			{
				spriteRendererControl.color = new Color(spriteRendererControl.color.r, spriteRendererControl.color.g, spriteRendererControl.color.b, 0.4f);
			}
		}
		if (spriteRendererArrow.enabled)
		{
			// Without stick input the arrow points to 0 for Team1 and 180 for Team2. With input
			// the angle is atan2(x, y) in degrees minus 90: a stick held right (1, 0) gives 0, and
			// up (0, 1) gives -90.
			float newRotation = team == Game.Team.Team1 ? 0 : 180;
			if (joypad.joy.x != 0 || joypad.joy.y != 0)
			{
				newRotation = 57.29578f * Mathf.Atan2(joypad.joy.x, joypad.joy.y) - 90;
			}
			float diff = 0.0f;

			arrow.rotation = Quaternion.Euler(90.0f, newRotation, 0.0f);
			// The arrow's width shrinks by up to 1.5 as the angle nears ±90 (|sin| = 1) and stays
			// at full width at 0 or 180.
			arrow.localScale = new Vector3(scaleArrow.x - Mathf.Abs(Mathf.Sin(newRotation * Mathf.Deg2Rad) * 1.5f) + diff, scaleArrow.y - diff, 1.0f);
		}

		shotMeterBack.gameObject.SetActive(false);
		shotMeterBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stores the Animator's enabled state on entering playback and restores it on leaving, so a
	/// call with true has to come before the call with false.
	/// </summary>
	public void OnPlayback(bool playbackMode)
	{
		if (playbackMode)
		{
			playbackAnimatorWasEnabled = GetComponent<Animator>().enabled;
			GetComponent<Animator>().enabled = false;
		}
		else
		{
			GetComponent<Animator>().enabled = playbackAnimatorWasEnabled;
		}
	}

	/// <summary>
	/// The collider being active and the Rigidbody being non-kinematic always go together.
	/// </summary>
	public void SetBodyColliderActive(bool active)
	{
		bodyCollider.gameObject.SetActive(active);
		GetComponent<Rigidbody>().isKinematic = !active;
	}

	public void ResetCollision()
	{
		colliding = 0;
	}

	void OnCollisionEnter(Collision other)
	{
		// Contact with a collider whose physic material name starts with "Bande" plays the ball
		// stop clip.
		if (other.collider.material.name.StartsWith("Bande"))
		{
			Game.PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 0.5f);
		}
		colliding++;
	}
	void OnCollisionExit(Collision collision)
	{
		// The count is floored at zero when exits outnumber enters.
		colliding -= 1;
		if (colliding < 0)
			ResetCollision();
	}

	int getHash(string anim)
	{
		int res = 0;
		object h = animationHashes[anim];
		if(h == null)
		{
			res = Animator.StringToHash(anim);
			animationHashes.Add(anim, res);
		}
		else
		{
			res = (int)h;
		}
		return res;
	}

	bool IsAnimationRunning(AnimationState state)
	{
		return IsAnimationRunning(state.ToString());
	}

	/// <summary>
	/// For the first 0.2 s of an action this reports true, so the action is not ended before the
	/// Animator has entered the newly triggered state. Only layer 0 is checked.
	/// </summary>
	bool IsAnimationRunning(string anim)
	{
		if (timer < 0.2f)
			return true;
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == getHash(anim);
	}

	/// <summary>
	/// True once layer 0 is in the named state and not in a transition; Anim then zeroes the Dunk
	/// or DanceAnimation integer so the state is not entered again.
	/// </summary>
	bool CanResetAnimation(string anim)
	{
		return animator.IsInTransition(0) == false
			&& animator.GetCurrentAnimatorStateInfo(0).shortNameHash == getHash(anim);
	}

	// replaces current animation state
	void SetAnimationState(AnimationState newState, int param = 0)
	{
		if (animationState == newState)
		{
			return;
		}

		animationState = newState;

		// reset all triggers
		animator.ResetTrigger(AnimationState.Stand.ToString());
		animator.ResetTrigger(AnimationState.StandDribble.ToString());
		animator.ResetTrigger(AnimationState.Run.ToString());
		animator.ResetTrigger(AnimationState.Walk.ToString());
		animator.ResetTrigger(AnimationState.ShootRelease.ToString());
		animator.ResetTrigger(AnimationState.ShootLand.ToString());

		// reset all params
		animator.SetInteger(AnimationState.DanceAnimation.ToString(), 0);

		switch (animationState)
		{
			case AnimationState.Dunk:
				animator.SetInteger(animationState.ToString(), param);
				break;

			case AnimationState.ShootRelease:
				animator.SetTrigger(animationState.ToString());
				animator.Play(animationState.ToString(), (int)AnimLayers.Default);
				break;

			case AnimationState.StandUp:
				// Parameter 1 chooses the back stand-up; any other value chooses the front.
				if (param == 1)
				{
					animator.SetTrigger("StandUpBack");
					animator.Play("StandUpBack", (int)AnimLayers.Default);
				}
				else
				{
					animator.SetTrigger("StandUpFront");
					animator.Play("StandUpFront", (int)AnimLayers.Default);
				}
				break;

			case AnimationState.DanceAnimation:
				animator.SetInteger(animationState.ToString(), param);
				break;

			case AnimationState.StandDribble:
			case AnimationState.Stand:
				animator.SetTrigger(animationState.ToString());
				break;

			default:
				animator.SetTrigger(animationState.ToString());
				break;
		}
	}

	/// <summary>
	/// Advances whichever action is running: faint, trip, standup, refthrowup, receive, shot, pass,
	/// chearJump, kickoffJump, blockJump, dance, steal, dunk, waitMs, and otherwise walking or
	/// running toward runTo. Jump heights follow sin over a fixed time window.
	/// </summary>
	void Anim()
	{
		var dist = new float[3] {
			animatedCharacter.transformLeftFoot.position.y,
			animatedCharacter.transformRightFoot.position.y,
			animatedCharacter.bodyHead.position.y - Game.HEAD_R };
		// difY is 0.1 minus the lowest of the feet and head, so adding half of it each step sinks
		// the body until that point rests 0.1 up. Example: lowest point at 0.3 gives difY -0.2,
		// and pos3d.y drops 0.1.
		var difY = -Mathf.Min(dist) + 0.1f;
		var deltaTimeFactor = Game.deltaTimeFactor;

		if (holdingBall)
		{
			var h1 = Vector3.Lerp(animatedCharacter.transformRightHand.position, animatedCharacter.transformLeftHand.position, 0.5f);
			var h2 = Vector3.Lerp(animatedCharacter.bodyLeftArm.transform.position, animatedCharacter.bodyRightArm.transform.position, 0.5f);
			// The held ball aims at the hand midpoint pushed 25% further out from the spine and
			// closes a quarter of the gap each step.
			h1 = Vector3.LerpUnclamped(animatedCharacter.bodyMiddleSpine.transform.position, h1, 1.25f);
			ball.fixedPos = Vector3.Lerp(ball.transform.position, h1, 0.25f);
		}

		if (faint != 0)
		{
			if (faint == 1)
			{
				// Phase 1: the ragdoll slides with speed decaying by 5% per step. Random shoves
				// are applied while the pelvis still rises and an upward one otherwise, until the
				// head drops below 0.5 or 3 s pass. Phase 2 then waits 0.5 s before doStandUp.
				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
				curSpeed *= 0.95f;
				if (animatedCharacter.bodyPelvis.velocity.y > 0)
				{
					/* ragdoll enabled bodyparts*/
					float f = 250.0f + UnityEngine.Random.Range(-50.0f, 50.0f);
					animatedCharacter.bodyLeftKnee.AddForce(runDir.x * f, f * -0.2f, runDir.y * f);
					f = 250.0f + UnityEngine.Random.Range(-50.0f, 50.0f);
					animatedCharacter.bodyRightKnee.AddForce(runDir.x * f, f * -0.2f, runDir.y * f);

					animatedCharacter.bodyHead.AddForce(runDir.x * -f, f * 0.75f, runDir.y * -f);
					animatedCharacter.bodyPelvis.AddForce(runDir.x * -f, 0, runDir.y * -f);

				}
				else
				{
					// real ball :)
					var f = 250.0f;
					animatedCharacter.bodyPelvis.AddForce(0, f, 0);
				}

				if (animatedCharacter.bodyHead.transform.position.y < 0.5f || timer > 3.0f)
				{
					faint = 2;
					timer = 0.0f;
				}
			}
			else if (faint == 2)
			{
				if (timer > 0.5f)
				{
					doStandUp();
				}
			}
		}
		else if (trip > 0)
		{
			// Trip 1 is a tackle that hops in a sin arc peaking at height 1 when timer is 0.225,
			// then settles while Tackle plays. Trip 2 is a stumble that slides at 0.05 until
			// Stumble ends.
			pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
			pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			if (trip == 1)
			{
				curSpeed *= 0.92f;
				if (timer <= 0.5f)
				{
					float th = (timer / 0.45f) * Mathf.PI; /* !<! als magic value!! nicht 0.5 sondern die dauer der sprungkurve!!*/
					float lx = 1.0f;  /* !<! als magic value!!*/
					pos3d.y = Mathf.Sin(th) * lx;
				}
				else if (IsAnimationRunning(AnimationState.Tackle))
				{
					pos3d.y += difY * 0.5f;
				}
				else
				{
					trip = 0;
				}
			}
			else if (trip == 2)
			{
				curSpeed = 0.05f;
				pos3d.y += difY * 0.5f;
				if (!IsAnimationRunning(AnimationState.Stumble))
				{
					trip = 0;
				}
			}
		}
		else if (standup != 0)
		{
			pos3d.y += difY * 0.5f;

			if (!IsAnimationRunning("StandUpBack") && !IsAnimationRunning("StandUpFront"))
			{
				doStand();
			}
		}
		else if (refthrowup != 0)
		{
			if (!IsAnimationRunning(AnimationState.RefThrowUp))
			{
				doStand();
			}
		}
		else if (receive > 0)
		{
			// The figure stops when the ball's speed / 70 is above 0.1 and below curSpeed. With a
			// jump, the body rises in an arc peaking at 1.25 when timer is 0.25.
			float ballSpeedCapture = ball.speed / 70.0f;

			if (ballSpeedCapture > 0.1f && curSpeed > ballSpeedCapture)
			{
				curSpeed = 0;
			}

			if (jump != 0)
			{
				float th = (timer / 0.5f) * Mathf.PI;
				float lx = 1.25f;
				pos3d.y = Mathf.Sin(th) * lx;
			}

			// Horizontal drift only happens inside |x| < 13.65 and |z| < 7.3125.
			if (Mathf.Abs(pos3d.x) < 13.65) { pos3d.x += runDir.x * curSpeed * deltaTimeFactor; }
			if (Mathf.Abs(pos3d.z) < 7.3125) { pos3d.z += runDir.y * curSpeed * deltaTimeFactor; }
			if (jump != 0)
			{
				curSpeed *= 0.75f;
			}
			else
			{
				curSpeed *= 0.95f;
			}
			if (timer > 0.05f && game.distToBall(this) < 0.777775f)
			{
				holdingBall = true;
			}

			// The catch ends after 0.1 s, or 0.5 s with a jump. holdingBall and timerDribble are
			// cleared at that point, so Dribble starts over from phase zero.
			if ((jump == 0 && timer > 0.1f) || (jump != 0 && timer > 0.5f))
			{
				timerDribble = 0.0f;
				holdingBall = false; /* maybe ball was handed to another player */
				doStand();
			}
		}
		else if (shot != 0)
		{
			// While shot is 1 (jump) or 3 (landing before release) the ball follows the hands;
			// after release (2 or 4) fixedPos is cleared.
			if(shot == 1 || shot == 3)
			{
				var h1 = Vector3.Lerp(animatedCharacter.transformRightHand.position, animatedCharacter.transformLeftHand.position, 0.5f);
				var h2 = Vector3.Lerp(animatedCharacter.bodyLeftArm.transform.position, animatedCharacter.bodyRightArm.transform.position, 0.5f);
				h1 = Vector3.LerpUnclamped(animatedCharacter.bodyMiddleSpine.transform.position, h1, 1.75f);
				ball.fixedPos = Vector3.Lerp(ball.transform.position, h1, timer < 1.0f ? 0.666f : 0.333f);
				ball.fixedPosRotateSpeed = 0.0f;
			}
			else
			{
				ball.fixedPos = Vector3.zero;
				ball.fixedPosRotateSpeed = 1.0f;
			}

			// For the first 0.25 s the figure drifts at a quarter of curSpeed. The arc then runs
			// from 0.25 s over 0.75 s and peaks at 1.25 at 0.625 s, but it stops at 0.9 s. Landing
			// runs to 1.3 s, and shot += 2 records it once, turning 1 into 3 and 2 into 4.
			if (timer <= 0.9f)
			{
				if (timer < 0.25)
				{
					pos3d.x += runDir.x * curSpeed * 0.25f * deltaTimeFactor;
					pos3d.z += runDir.y * curSpeed * 0.25f * deltaTimeFactor;
				}
				else
				{
					pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
					pos3d.z += runDir.y * curSpeed * deltaTimeFactor;

					float th = ((timer - 0.25f) / 0.75f) * Mathf.PI; /* !<! als magic value!! nicht 0.5 sondern die dauer der sprungkurve!!*/
					float lx = 1.25f;  /* !<! als magic value!!*/
					pos3d.y = Mathf.Sin(th) * lx;
				}
			}
			else if (timer <= 1.3f)
			{
				pos3d.y += difY * 0.5f;
				SetAnimationState(AnimationState.ShootLand);
				if (shot <= 2)
				{
					shot += 2;  /* !!!! land */
				}
			}
			else
			{
				doStand();
			}
		}
		else if (pass > 0)
		{
			// A pass from doPass starts with a 0.25 push and moves to 2. A throw-in starts at 2
			// with speed 0, and that push is skipped.
			if (pass == 1)
			{
				curSpeed = 0.25f;
				pass++;
			}
			// The step runs along the current heading, using cos and -sin to match the sign used
			// in SetRot3d.
			runDir.Set(Mathf.Cos(rot3d * Mathf.Deg2Rad), -Mathf.Sin(rot3d * Mathf.Deg2Rad));
			pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
			pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			curSpeed *= 0.65f;
			if (!IsAnimationRunning(AnimationState.Pass))
			{
				doStand();
			}
		}
		else if (chearJump != 0)
		{
			// Rises in an arc peaking at 1.5 when timer is 0.4. When the ChearJump state ends the
			// jump is cleared and restarted, so it repeats for as long as canRun allows, which
			// also needs active to be true.
			if (timer > 0.1f && timer <= 0.7f)
			{
				float th = ((timer - 0.1f) / 0.6f) * Mathf.PI; /* !<! als magic value!! nicht 0.5 sondern die dauer der sprungkurve!!*/
				float lx = 1.5f;  /* !<! als magic value!!*/

				pos3d.y = Mathf.Sin(th) * lx;

				curSpeed = 0.025f;
				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			}
			else
			{
				pos3d.y += difY * 0.5f;
				if (!IsAnimationRunning(AnimationState.ChearJump))
				{
					chearJump = 0;
					animationState = AnimationState.Unknown;
					doChearJump();
				}
			}
		}
		else if (kickoffJump != 0)
		{
			// Same timing as the cheer jump with a 1.875 peak, using the ChearJump animation; ends
			// in doStand.
			if (timer > 0.1f && timer <= 0.7f)
			{
				float th = ((timer - 0.1f) / 0.6f) * Mathf.PI; /* !<! als magic value!! nicht 0.5 sondern die dauer der sprungkurve!!*/
				float lx = 1.875f;  /* !<! als magic value!!*/

				pos3d.y = Mathf.Sin(th) * lx;

				curSpeed = 0.01f;
				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			}
			else
			{
				pos3d.y += difY * 0.5f;
				if (!IsAnimationRunning(AnimationState.ChearJump))
				{
					doStand();
				}
			}
		}
		else if (blockJump != 0)
		{
			if (timer > 0.1f && timer <= 0.7f)
			{
				float th = ((timer - 0.1f) / 0.6f) * Mathf.PI;
				float lx = 1.875f;

				pos3d.y = Mathf.Sin(th) * lx;

				curSpeed = 0.01f;
				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			}
			else
			{
				pos3d.y += difY * 0.5f;
				if (!IsAnimationRunning(AnimationState.ChearJump))
				{
					doStand();
				}
			}
		}
		else if (dance != 0)
		{
			pos3d.y += difY * 0.5f;

			// Once inside the dance state the integer is cleared so the state is not re-entered.
			// When the state ends the next dance number plays, wrapping after DANCEANIMATIONS to
			// 1. doStand clears dance first so doDance accepts it.
			if (CanResetAnimation("Dancing" + dance))
			{
				animator.SetInteger(AnimationState.DanceAnimation.ToString(), 0);
			}

			if (!IsAnimationRunning("Dancing" + dance))
			{
				int nb = dance + 1;
				if (nb > Game.DANCEANIMATIONS)
					nb = 1;

				doStand();
				doDance(nb);
			}
		}
		else if (steal != 0)
		{
			pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
			pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
			if (!IsAnimationRunning(AnimationState.Receive))
			{
				steal = 0;
			}
		}
		else if (dunk != 0)
		{
			pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
			pos3d.z += runDir.y * curSpeed * deltaTimeFactor;

			if (CanResetAnimation(dunkAnim))
			{
				animator.SetInteger(AnimationState.Dunk.ToString(), 0);
			}

			bool hang = false;
			holdingBall = false;

			// Until 0.65 s the ball is carried 50% beyond the chosen hand or hands, measured from
			// the arm, and closes a third of the gap per step at first and then two thirds.
			if (timer < 0.65f)
			{
				Vector3 h1, h2;
				if (dunkHand == 0)
				{
					h1 = Vector3.Lerp(animatedCharacter.transformRightHand.position, animatedCharacter.transformLeftHand.position, 0.5f);
					h2 = Vector3.Lerp(animatedCharacter.bodyLeftArm.transform.position, animatedCharacter.bodyRightArm.transform.position, 0.5f);
				}
				else if (dunkHand == 1)
				{
					h1 = animatedCharacter.transformRightHand.position;
					h2 = animatedCharacter.bodyRightArm.transform.position;
				}
				else
				{
					h1 = animatedCharacter.transformLeftHand.position;
					h2 = animatedCharacter.bodyLeftArm.transform.position;
				}
				h1 = Vector3.LerpUnclamped(h2, h1, 1.5f);
				ball.fixedPos = Vector3.Lerp(ball.transform.position, h1, timer < 0.05f ? 0.333f : 0.666f);
				ball.fixedPosRotateSpeed = 0.0f;
			}
			else
			{
				// At or after 0.65 s, while ball.fixedPos is still set, the ball is dunked into
				// the ring on the pos3d side (x < 0 uses basket1), speed drops to a tenth, and the
				// slow-motion sound stops.
				if(ball.fixedPos != Vector3.zero)
				{
					ball.dunkIntoRing();
					var basket = pos3d.x < 0.0f ? game.basket1 : game.basket2;
					basket.DunkRing();
					curSpeed *= 0.1f;
					var rv = new Vector2(pos3d.x - basket.ring.position.x, pos3d.z - basket.ring.position.z);
					rv.Normalize();
					// The hang point is on the ring's edge, one ring radius toward the player.
					// Example: player at x 12 and ring at x 13 give rv (-1, 0), so the hang x is
					// 13 minus the radius.
					dunkHangPos = new Vector3(basket.ring.position.x + rv.x * Game.BASKETRING_R, Game.BASKETY, basket.ring.position.z + rv.y * Game.BASKETRING_R);
					game.audioSourceSlomo.Stop();
				}
				if(dunkHangOnBasket > 0.0f)
				{
					// Taking back FixedUpdate's increment freezes the dunk timeline while hanging,
					// and the body is shifted so the hands meet the hang point.
					timer -= Game.deltaTime;
					dunkHangOnBasket -= Game.deltaTime;
					var basket = pos3d.x < 0.0f ? game.basket1 : game.basket2;
					dunkHangPos.y = basket.ring.position.y;
					var h1 = Vector3.Lerp(animatedCharacter.transformRightHand.position, animatedCharacter.transformLeftHand.position, 0.5f);
					var h2 = Vector3.Lerp(animatedCharacter.bodyLeftArm.transform.position, animatedCharacter.bodyRightArm.transform.position, 0.5f);
					h1 = Vector3.LerpUnclamped(h2, h1, 1.3f);
					pos3d += dunkHangPos - h1;
					if(dunkHangOnBasket > 0.0f)
					{
						basket.HangingOnRing();
					}
					else
					{
						basket.LetGoRing();
					}
					hang = true;
				}
				if (hang)
				{
					Time.timeScale = 0.90f;
				}
				else
				{
					Time.timeScale = 1.0f;
				}

				// Keeps 60 physics steps per scaled second: fixedDeltaTime is timeScale / 60, for
				// example 0.015 at a scale of 0.9.
				Time.fixedDeltaTime = 1.0f / (60.0f / Time.timeScale);
			}

			if (timer <= 0.9f)
			{
				// The flight is an arc peaking at 2.73 halfway through DUNKFLYTIME; it is skipped
				// while hanging.
				float th = ((timer - 0.0f) / Game.DUNKFLYTIME) * Mathf.PI; /* !<! als magic value!! nicht 0.5 sondern die dauer der sprungkurve!!*/
				float lx = 2.73f;  /* !<! als magic value!!*/
				if (!hang)
				{
					pos3d.y = Mathf.Sin(th) * lx;
				}
			}
			else if (timer <= 1.3f)
			{
				curSpeed = 0.0f;
				pos3d.y += difY * 0.5f;
				SetAnimationState(AnimationState.ShootLand);
			}

			else
			{
				// After 1.3 s the dunk ends, runTo is set to the origin with runDir toward it, and
				// a cheer jump starts.
				dunk = 0;
				runTo = Vector3.zero;
				runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
				runDir.Normalize();
				doChearJump();
			}
		}
		else if (waitMs != 0)
		{
			// Compared with timer × 100, so waitMs counts hundredths of a second; 50 waits 0.5 s.
			if (timer * 100.0f > waitMs)
			{
				waitMs = 0;
			}
		}
		else
		{
			pos3d.y += difY * 0.5f;
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			float distRun = runDir.magnitude;
			runDir.Normalize();

			// The figure moves only when it is more than 0.0777775 from runTo. Setting
			// animationState to Stand when the clip is not already playing lets SetAnimationState
			// send the Walk or Run trigger again.
			if (distRun > 0.0777775f && !dontMove)
			{
				float maxspeed = 0.1f;
				if (dontRun && !dontWalk)
				{
					// check if we haven't already these animation, else this resets the animation
					if (!IsAnimationRunning(AnimationState.Walk))
					{
						animationState = AnimationState.Stand;
					}

					SetAnimationState(AnimationState.Walk);
					maxspeed = 0.07f;
				}
				else
				{
					if (!IsAnimationRunning(AnimationState.Run))
					{
						animationState = AnimationState.Stand;
					}

					SetAnimationState(AnimationState.Run);
				}

				// Speed eases a fifth of the way to speed × max each step. Example: speed 1 when
				// running gives 0.02, then 0.036, and so on toward 0.1. pos3d snaps to runTo once
				// a step is longer than the remaining distance.
				curSpeed = (speed * maxspeed + curSpeed * 4.0f) / 5.0f;
				pos3d.x += runDir.x * curSpeed * deltaTimeFactor;
				pos3d.z += runDir.y * curSpeed * deltaTimeFactor;
				if (curSpeed > distRun)
				{
					pos3d.x = runTo.x;
					pos3d.z = runTo.z;
				}
				doRun();
			}
			else
			{
				// On arrival an active ball holder switches to the standing dribble; everyone else
				// stands.
				if(active == true)
				{
					if (game.hasBall == KI)
					{
						doStandDribble();
					}
					else
					{
						doStand();
					}
				}
				else
				{
					doStand();
				}
				run = 0;
				curSpeed = 0;
			}
		}
	}
	/// <summary>
	/// Runs only for an active ball holder that can run, has not caught the ball and is not in a
	/// throw-in. The phase advances π per clip length at 60 steps per second, giving a height of
	/// cos(phase + 0.1) × amp + 0.176, capped 0.264 below the right hand.
	/// </summary>
	void Dribble()
	{
		if (faint != 0)
		{
			dribbleState = 0;
			animator.SetLayerWeight((int)AnimLayers.Dribble, 0.0f);
		}
		else
		{
			if (active == true
				&& game.hasBall == KI
				&& canRun()
				&& !holdingBall
				&& game.throwin == 0)
			{
				float curAnimLen = animator.GetCurrentAnimatorStateInfo((int)AnimLayers.Dribble).length;

				timerDribble += (Mathf.PI / (curAnimLen * 60.0f));

				var handPos = animatedCharacter.transformRightHand.position;

				{
					// While running in a dribble animation, the ball leads the hand along runDir
					// by 0.132 plus 70% of how far its fixed height is below BALLD.
					float reduce = (Game.BALLD - ball.fixedPos.y) * 0.7f;
					if (reduce < 0.0f || run == 0 || dribbleAnimation == 0)
					{
						reduce = 0.0f;
					}

					handPos.x += runDir.x * (0.132f + reduce);
					handPos.z += runDir.y * (0.132f + reduce);
				}

				ball.fixedPos = Vector3.Lerp(ball.transform.position, handPos, run == 0 ? 0.5f : 0.9f);

				float amp = Game.BALLD * (run == 0 ? 1.3f : 1.6f);
				float h = Mathf.Cos(timerDribble + 0.1f) * amp + 0.176f;

				var maxHeight = animatedCharacter.transformRightHand.position.y - 0.264f;

				if (h > maxHeight)
				{
					h = maxHeight;
					ball.fixedPosRotateSpeed = 0.75f;
				}
				else
				{
					ball.fixedPosRotateSpeed = run == 0 ? 1.25f : 0.50f;
				}

				// After a release, the first time h drops under the ball radius plays the bounce
				// and jumps the phase by π; wrapping past 2π marks the next release.
				if (dribbleState == 2 && h < Game.BALL_R)
				{
					Game.PlayRecordableAudioClip(
						game.isGraveyard ? ball.audioClipBallBounceGraveyard : ball.audioClipBallBounce,
						Vector3.zero,
						dribbleAnimation == 0
						? 0.5f
						: UnityEngine.Random.Range(0.5f, 1.0f));

					dribbleState = 3;
					timerDribble += Mathf.PI;
				}

				if (timerDribble > Mathf.PI * 2.0f)
				{
					dribbleState = 2;
					timerDribble -= Mathf.PI * 2.0f;
				}

				// abs turns the negative half of the cosine into the rebound off the floor.
				ball.fixedPos.y = Mathf.Abs(h);

				float gDribbleLayerState = animator.GetLayerWeight((int)AnimLayers.Dribble);
				// The dribble layer weight moves by 0.1 per step at factor 1, so fading in or out
				// takes about 10 steps.
				animator.SetLayerWeight((int)AnimLayers.Dribble, Mathf.Clamp01(gDribbleLayerState + 0.1f * Game.deltaTimeFactor));
			}
			else
			{
				dribbleState = 0;
				float gDribbleLayerState = animator.GetLayerWeight((int)AnimLayers.Dribble);
				animator.SetLayerWeight((int)AnimLayers.Dribble, Mathf.Clamp01(gDribbleLayerState - 0.1f * Game.deltaTimeFactor));
			}
		}
	}
	/// <summary>
	/// Clears every action counter and timer. holdingBall, curSpeed, the dribble state and the
	/// headings are kept.
	/// </summary>
	public void resetStats()
	{
		run = 0;
		faint = 0;
		standup = 0;
		receive = 0;
		jump = 0;
		pass = 0;
		shot = 0;
		dunk = 0;
		trip = 0;
		steal = 0;
		chear = 0;
		dance = 0;
		chearJump = 0;
		kickoffJump = 0;
		blockJump = 0;
		refthrowup = 0;
		waitMs = 0;
		timer = 0.0f;
	}
	/// <summary>
	/// True only when active and when none of the listed counters is set; run, dance, waitMs and
	/// refthrowup do not block it.
	/// </summary>
	public bool canRun()
	{
		bool isInterceptive = true;
		return faint == 0 && standup == 0 && chearJump == 0 && kickoffJump == 0 && blockJump == 0 && trip == 0 && pass == 0 &&
			shot == 0 && dunk == 0 && steal == 0 && receive == 0 && jump == 0 &&
			active == isInterceptive;
	}
	/// <summary>
	/// Ignored while fainted. A figure that is active but not the ball holder also drops
	/// holdingBall.
	/// </summary>
	public void doStand()
	{
		if (isPhysics())
			return;

		resetStats();

		rot3dspeed = 10.0f;

		if (active == true && KI != game.hasBall)
		{
			holdingBall = false;
		}

		SetAnimationState(AnimationState.Stand);
	}
	/// <summary>
	/// Takes effect only when run is 0, so the run reset and the shoe sound happen once when a run
	/// starts.
	/// </summary>
	public void doRun()
	{
		if (isPhysics())
			return;

		// check if we haven't already these animation, else this resets the animation
		if (run != 0)
		{
			return;
		}

		resetStats();
		run = 1;
		rot3dspeed = 10.0f;
		holdingBall = false;
		game.TryPlayShoeSound();
	}


	/// <summary>
	/// Type 0 is the cheer jump; any other type is passed on as the dance number.
	/// </summary>
	public void doChear(int type)
	{
		if (type == 0)
		{
			doChearJump();
		}
		else
		{
			doDance(type);
		}
	}

	public void doDance(int type)
	{
		if (dance != 0)
		{
			return;
		}
		resetStats();
		dance = type;
		SetAnimationState(AnimationState.DanceAnimation, dance);
	}

	public void doChearJump()
	{
		if (chearJump != 0 || isPhysics() || !canRun())
		{
			return;
		}

		resetStats();
		chearJump = 1;
		// Adds game.rnd(-180, 180) degrees to the current heading.
		rot3d += game.rnd(-180, 180);
		rot3dspeed = 10.0f;
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		SetAnimationState(AnimationState.ChearJump);
	}

	public void doKickoffJump()
	{
		if (kickoffJump != 0 || isPhysics() || !canRun())
		{
			return;
		}
		resetStats();
		kickoffJump = 1;
		// Faces 90, which the SetRot3d convention makes -z, and turns at half the usual speed.
		rot3d = 90.0f;
		rot3dspeed = 5.0f;
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		SetAnimationState(AnimationState.ChearJump);
		game.TryPlayShoeSound();
	}

	public void doBlockJump()
	{
		if (blockJump != 0 || isPhysics() || !canRun())
		{
			return;
		}
		resetStats();
		blockJump = 1;
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		SetAnimationState(AnimationState.ChearJump);
		game.TryPlayShoeSound();
	}

	/// <summary>
	/// Starts the ragdoll at a third of speed. The pelvis is launched 10 along runDir and 70 up
	/// when nearly on the floor (y &lt; 0.125), otherwise 20 up.
	/// </summary>
	public void doFaint()
	{
		if (isPhysics())
			return;

		resetStats();
		faint = 1;

		if (isWoman)
		{
			Game.PlayRecordableAudioClip(audioClipPaingirl, Vector3.zero, 1.0f);
		}
		else
		{
			Game.PlayRecordableAudioClip(audioClipPain, Vector3.zero, 1.0f);
		}
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		curSpeed = speed * 0.33f;

		animatedCharacter.EnableRagdoll();
		animatedCharacter.bodyPelvis.velocity = new Vector3(runDir.x * 10.0f, pos3d.y < 0.125f ? 70.0f : 20.0f, runDir.y * 10.0f);
	}
	public void doStandUp()
	{
		if (standup > 0)
			return;

		resetStats();
		standup = 1;

		// Only a ragdolled figure, with its Animator off, is turned around. Pelvis forward.y >= 0
		// means it is lying on its back and gets the back stand-up, otherwise the front one. The
		// yaw minus 90 matches the +90 that Rotations adds.
		if (!animator.enabled)
		{

			Quaternion storeRot;

			if (animatedCharacter.bodyPelvis.transform.forward.y >= 0)
			{
				var getupDir = -animatedCharacter.bodyPelvis.transform.up;
				getupDir.y = 0.0f;
				storeRot = Quaternion.LookRotation(getupDir, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 1);
			}
			else
			{
				var getupDir = animatedCharacter.bodyPelvis.transform.up;
				getupDir.y = 0.0f;
				storeRot = Quaternion.LookRotation(getupDir, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 0);
			}

			animatedCharacter.transform.rotation = storeRot;
			transform.position = pos3d;

			rot3d = rot3dnow = storeRot.eulerAngles.y - 90.0f;

			animatedCharacter.EnableAnimation();

			colliding = 0;
		}
	}

	/// <summary>
	/// Starting at 2 skips the 0.25 push that Anim gives a pass, so the taker stays put.
	/// </summary>
	public void doThrowin()
	{
		if (pass > 0)
			return;

		resetStats();
		curSpeed = 0.0f;
		pass = 2;
		SetAnimationState(AnimationState.Pass);
	}

	public void doSteal()
	{
		if (steal > 0)
			return;

		resetStats();
		curSpeed = 0.05f;
		steal = 1;
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		SetAnimationState(AnimationState.Receive);
	}

	public void doPass()
	{
		if (pass > 0)
			return;

		resetStats();
		pass = 1;
		holdingBall = false;
		SetAnimationState(AnimationState.Pass);
	}

	public void doShot(bool moveFast = false)
	{
		if (shot > 0)
			return;

		resetStats();
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();

		// moveFast gives a fixed 0.04; otherwise the jump keeps a quarter of the current speed.
		curSpeed = moveFast ? 0.04f : 0.25f * curSpeed;

		shot = 1;
		SetAnimationState(AnimationState.ShootJump);
		game.TryPlayShoeSound();
	}
	/// <summary>
	/// resetStats is not called, so timer keeps running from the jump and the landing code in Anim
	/// still applies.
	/// </summary>
	public void doShotRelease()
	{
		if (shot == 2) // release shot (nth frame)
		{
			return;
		}

		shot = 2;
		holdingBall = false;
		SetAnimationState(AnimationState.ShootRelease);
	}
	public void doReceive(bool dojump)
	{
		if (receive > 0 || isPhysics())
			return;

		resetStats();

		receive = 1;
		// Turns twice as fast as the default 10 to face the ball.
		rot3dspeed = 20.0f;
		if (dojump)
		{
			jump = 1;
			SetAnimationState(AnimationState.ReceiveJump);
		}
		else
		{
			SetAnimationState(AnimationState.Receive);
		}
	}

	public void doTrip(bool randomType = true)
	{
		if (trip > 0)
			return;

		resetStats();

		// A 33% chance gives a tackle; randomType false forces a stumble. A stumble sets runTo
		// BLOCKX/BLOCKZ opposite the previous runDir and points runDir at it.
		float r = UnityEngine.Random.value;

		if (!randomType)
		{
			r = 1.0f;
		}

		if (r < 0.33f)
		{
			trip = 1;
		}
		else
		{
			trip = 2;
			/* slide forward */
			runTo = new Vector3(pos3d.x - runDir.x * Game.BLOCKX, 0.0f, pos3d.z - runDir.y * Game.BLOCKZ);
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			runDir.Normalize();
		}
		if (trip == 1)
		{
			SetAnimationState(AnimationState.Tackle);
		}
		else if (trip == 2)
		{
			SetAnimationState(AnimationState.Stumble);
		}
	}

	public void doRefThrowUp()
	{
		if (refthrowup > 0)
			return;

		resetStats();
		refthrowup = 1;
		SetAnimationState(AnimationState.RefThrowUp);
	}

	public void doStandDribble()
	{
		if (isPhysics())
			return;

		resetStats();
		SetAnimationState(AnimationState.StandDribble);
	}

	public void DribbleHoldEvent()
	{
		if(game.hasBall != KI)
		{
			return;
		}

		// Only for the ball holder. A standing holder picks dribble animation 0 or 1 at random,
		// while running always uses 1.
		dribbleState = 1;
		dribbleAnimation = 1;
		if(run == 0)
		{
			dribbleAnimation = Random.Range(0, 2);
		}

		animator.SetInteger("DribbleAnimation", dribbleAnimation);
	}
	public void DribbleReleaseEvent()
	{
		if(game.hasBall != KI)
		{
			return;
		}

		// Marks the release and sets the phase to 1.0 rad; the fast variant sets 0.75 rad, so the
		// ball comes down sooner.
		dribbleState = 2;
		timerDribble = 1.0f;
	}

	public void DribbleReleaseFastEvent()
	{
		if (game.hasBall != KI)
		{
			return;
		}

		dribbleState = 2;
		timerDribble = 0.75f;
	}

	public void doDunk()
	{
		// The dunk is chosen and, for a controlled figure, counted before the dunk > 0 check, so a
		// call during a running dunk still adds a use.
		var selectedDunk = selectDunk();

		if(game.HasCtrl(KI))
		{
			selectedDunk.dunkUsedCount++;
		}

		var d = selectedDunk.dunkNo;

		if (dunk > 0)
			return;
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		float dist = runDir.magnitude;
		runDir.Normalize();

		// The new heading toward runTo is set and eased one step before the dunk's extra spin is
		// added.
		SetRot3d(runTo);
		Rotations();

		resetStats();

		dunk = d;

		dunkHand = 0;
	
		// Crosses the distance to runTo minus 0.616 over 39 steps; for example a distance of 4.516
		// gives 0.1.
		curSpeed = (dist - 0.616f) / 39.0f;

		// The extra spin adds to the heading's magnitude, so its direction follows the heading's
		// sign.
		if (rot3d < 0.0f)
		{
			rot3d -= selectedDunk.rotate;
		}
		else
		{
			rot3d += selectedDunk.rotate;
		}

		// The turn finishes in rotateTime × 60 steps; for example 360 degrees over 1 s gives 6 per
		// step.
		rot3dspeed = Mathf.Abs((rot3dnow - rot3d) / (selectedDunk.rotateTime * 60.0f));

		dunkAnim = selectedDunk.animationClip.name.ToString();

		dunkHangOnBasket = selectedDunk.hangOnBasket ? Game.DUNKHANGTIME : 0.0f;

		SetAnimationState(AnimationState.Dunk, d);

		// A controlled figure outside the tutorial dunks at half speed, with fixedDeltaTime 1/120
		// and the slow-motion clip recorded; any other figure uses the dunk's own time scale.
		if(isSlowmo())
		{
			Time.timeScale = 0.5f;
			Time.fixedDeltaTime = 1.0f / (60.0f / Time.timeScale);
			game.audioSourceSlomo.Play();
			Game.recorder.RecordAudioClip(game.audioSourceSlomo.clip);
		}
		else
		{
			Time.timeScale = selectedDunk.timeScale;
			Time.fixedDeltaTime = 1.0f / (60.0f / Time.timeScale);
			game.TryPlayShoeSound();
		}
	}

	/// <summary>
	/// Returns the profile's first dunk when none were rewarded. Otherwise it takes the first
	/// unused dunk, else the last one used once, else a random one. Example: counts [2, 1, 1]
	/// choose the third, and [2, 0, 1] the second.
	/// </summary>
	DunkDefinition selectDunk()
	{
		if(rewardedDunks.Count == 0)
		{
			return GameEngineSingleton<PlayerProfile>.Instance.dunkDefinitions[0];
		}

		DunkDefinition result = null;

		for (int i = 0, n = rewardedDunks.Count; i < n; i++)
		{
			var d = rewardedDunks[i];

			if(d.dunkUsedCount == 0)
			{
				result = d;
				break;
			}

			if (d.dunkUsedCount == 1)
			{
				result = d;
			}
		}

		if (result != null)
		{
			return result;
		}

		int r = Random.Range(0, rewardedDunks.Count);
		return rewardedDunks[r];
	}

	bool isSlowmo()
	{
		if (!game.HasCtrl(KI)
			|| game.isTutor)
		{
			return false;
		}

		return true;
	}

	public void DunkBallBothHandsEvent()
	{
		dunkHand = 0;
	}
	public void DunkBallRightHandEvent()
	{
		dunkHand = 1;
	}
	public void DunkBallLeftHandEvent()
	{
		dunkHand = 2;
	}

	/// <summary>
	/// Shared by every Stick; indexed by team value plus 2 for cheerleaders and reset by SetRole
	/// when KI is 0.
	/// </summary>
	static bool[] teamColorSet = null;

}
