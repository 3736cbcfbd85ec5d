/*
 * Builds the match scene in code by creating named GameObjects, adding components and linking
 * their fields the way a saved scene would link them. Build is the only public entry. It first
 * registers the animator controllers' states, then creates the game, HUD, ball, first player,
 * courts, cameras, HUD labels and menus. It then hands the listed roots to Engine.FillPlaceholders
 * and only after that builds the sound lists. Every object comes from the local Obj helper, except
 * the buttons and dialogs, which come from LoadingScene's helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

// The Game scene (the match), built in code: the objects the game finds by name or field, linked as the
// scene would link them. Prefabs (animated characters, dialogs, reward bubble) are templates under the
// inactive "Prefabs" object. Everything else the scripts reference is left to Engine.FillPlaceholders.
public static class GameScene
{
	public static void Build()
	{
		// The states are registered under "Stick" and "RewardBubble", the same names given to the
		// RuntimeAnimatorController objects that BuildStick and BuildHud create later.
		SetUpAnimatorControllers();

		GameObject prefabs = Obj("Prefabs");
		// Deactivated before anything is parented under it, so every character, dialog and bubble
		// template built below is inactive in the hierarchy.
		prefabs.SetActive(false);

		// "Game" comes first: its Start sets up the joypad and the players before theirs run.
		Game game = Obj("Game").AddComponent<Game>();
		game.gameObject.AddComponent<AudioListener>();
		// Canvas, Hud and Joypad must share this one object, because BuildHud later fetches the
		// Canvas and the Joypad through hud.GetComponent.
		GameObject hudObject = Obj("Hud");
		hudObject.AddComponent<Canvas>();
		Hud hud = hudObject.AddComponent<Hud>();
		hudObject.AddComponent<Joypad>();
		Obj("Recorder").AddComponent<Recorder>();
		game.hud = hud;

		// The ball is built before the stick because BuildStick stores it in stick.ball.
		Ball ball = BuildBall();
		BuildStick(game, ball, prefabs.transform);
		BuildLocations();
		BuildCameras(game);
		BuildHud(hud, prefabs.transform);
		BuildMenus(hud);
		// The floor collider is a top-level object at the origin carrying its own "Floor" physic
		// material; ball and bodies get "Ball" and "Body".
		Obj("FloorPhysic").AddComponent<Collider>().material = new PhysicMaterial("Floor");

		// Stickman is looked up by name because BuildStick does not return it, and GameObject.Find
		// only finds active objects, so it must still be active here. The three menus are listed
		// separately because their parent MenuManager is not in this list, and Locations and the
		// cameras are not passed at all.
		foreach (GameObject root in new[] { game.gameObject, hudObject, ball.gameObject, GameObject.Find("Stickman"), prefabs, hud.menuPause.gameObject, hud.menuRecord.gameObject, hud.menuSeasonDone.gameObject })
		{
			Engine.FillPlaceholders(root);
		}
		// Sound lists the code picks from at random need entries.
		game.audioClipWhistle = Clips(game.audioClipWhistleEnd, 3);
		// Every list is a set of fresh copies of one clip field that nothing above assigns and
		// that the placeholder pass fills, so these lines have to stay after the loop. The whistle
		// list gets 3 copies; the shoe and overlay lists get 2 each, the overlays copied from the
		// crowd clip.
		game.audioClipsShoes = Clips(game.audioClipWhistleEnd, 2);
		game.audioClipsShoesSkeleton = Clips(game.audioClipWhistleEnd, 2);
		game.audioClipsCrowdOverlays = Clips(game.audioClipCrowdFew, 2);
		game.audioClipsGraveyardOverlays = Clips(game.audioClipCrowdFew, 2);
	}

	// What the animator controllers hold: the Stick's states (layer 0 actions, layer 1 dribbling with its
	// events, the dances and dunks chosen by int parameters) and the reward bubble's show animation.
	static void SetUpAnimatorControllers()
	{
		// Dribble is the only state here given a trailing 1, matching Default(1, "Dribble"), and
		// it carries the hold event at 0.1 and the release event at 0.5; Dribble, Run and Walk are
		// the states passed true.
		AnimatorStates stick = AnimatorStates.Of("Stick")
			.Default(0, "Stand").Default(1, "Dribble")
			.State("Dribble", 0.5f, true, 1).Event("Dribble", 0.1f, "DribbleHoldEvent").Event("Dribble", 0.5f, "DribbleReleaseEvent")
			.State("Pass", 0.5f).State("Receive", 0.4f).State("ReceiveJump", 0.6f)
			.State("Tackle", 1.2f).State("Stumble", 1.0f).State("StandUpBack", 1.2f).State("StandUpFront", 1.2f)
			.State("RefThrowUp", 0.8f).State("ChearJump", 0.8f).State("ShootJump", 1.0f).State("ShootRelease", 0.5f).State("ShootLand", 0.4f)
			.State("Run", 0.7f, true).State("Walk", 1.0f, true);
		// One state per dance number from 1 through Game.DANCEANIMATIONS inclusive, named
		// "Dancing1", "Dancing2" and so on, each selected when DanceAnimation equals its number;
		// with DANCEANIMATIONS at 0 no dance state is added.
		for (int dance = 1; dance <= Game.DANCEANIMATIONS; dance++)
		{
			stick.State("Dancing" + dance, 4.0f).MapInteger("DanceAnimation", dance, "Dancing" + dance);
		}
		// DribbleAnimation 0 selects Dribble and 1 selects DribbleFast; DribbleFast also gets the
		// trailing 1 and the same hold event at 0.1, but a different release event at 0.5.
		stick.MapInteger("DribbleAnimation", 0, "Dribble").MapInteger("DribbleAnimation", 1, "DribbleFast").State("DribbleFast", 0.4f, true, 1)
			.Event("DribbleFast", 0.1f, "DribbleHoldEvent").Event("DribbleFast", 0.5f, "DribbleReleaseFastEvent");
		// The profile singleton must already hold its dunk definitions when Build runs. Each
		// dunk's state is named after its animation clip, so definitions that share a clip share a
		// state name.
		PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
		foreach (DunkDefinition dunk in profile.dunkDefinitions)
		{
			string clip = dunk.animationClip.name;
			stick.State(clip, 1.3f).MapInteger("Dunk", dunk.dunkNo, clip).Event(clip, 0.2f, "DunkBallBothHandsEvent");
		}
		// The bubble's single Show state on layer 0 lasts 3.0, with events at 0.15 and 0.99 of it.
		AnimatorStates.Of("RewardBubble").Default(0, "Show").State("Show", 3.0f)
			.Event("Show", 0.15f, "OnFullyVisible").Event("Show", 0.99f, "OnAnimationDone");
	}

	static Ball BuildBall()
	{
		// The ball starts at height Game.BALL_R above the origin and is scaled uniformly by
		// Game.BALLD.
		GameObject go = Obj("Ball", null, new Vector3(0, Game.BALL_R, 0));
		go.transform.localScale = new Vector3(Game.BALLD, Game.BALLD, Game.BALLD);
		go.AddComponent<Rigidbody>();
		go.AddComponent<Collider>().material = new PhysicMaterial("Ball");
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TrailRenderer>();
		Ball ball = go.AddComponent<Ball>();
		// Shadow and landspot are top-level objects, not children of the ball, so they take
		// neither the ball's movement nor its scale.
		ball.shadow = Obj("BallShadow").transform;
		ball.landspot = Obj("BallLandspot").transform;
		return ball;
	}

	// The first player; Game clones it into the players, cheerleaders and referee.
	static void BuildStick(Game game, Ball ball, Transform prefabs)
	{
		GameObject go = Obj("Stickman");
		go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "Stick" };
		// Kinematic, so the physics step does not move the stickman; its position comes from code
		// or animation.
		go.AddComponent<Rigidbody>().isKinematic = true;
		Stick stick = go.AddComponent<Stick>();
		stick.game = game;
		stick.ball = ball;
		// The shadow, control sprite and arrow hang under VisualParts; the shot meter and body
		// collider sit directly under the stickman.
		stick.visualParts = Obj("VisualParts", go.transform).transform;
		stick.shadow1 = Obj("Shadow", stick.visualParts).transform;
		stick.control = SpriteObject("Control", stick.visualParts).transform;
		stick.arrow = SpriteObject("Arrow", stick.visualParts).transform;
		stick.shotMeterBack = Obj("ShotMeterBack", go.transform).transform;
		stick.shotMeterBar = Obj("ShotMeterBar", go.transform).transform;
		stick.bodyCollider = Obj("BodyCollider", go.transform).transform;
		stick.bodyCollider.gameObject.AddComponent<Collider>().material = new PhysicMaterial("Body");
		// All six character models are built under the inactive prefabs object and are only
		// referenced from the stick here.
		stick.animatedCharacterPlayer = Character("Player", prefabs);
		stick.animatedCharacterPlayerGirl = Character("PlayerGirl", prefabs);
		stick.animatedCharacterCheerleader = Character("Cheerleader", prefabs);
		stick.animatedCharacterReferee1 = Character("Referee1", prefabs);
		stick.animatedCharacterReferee2 = Character("Referee2", prefabs);
		stick.animatedCharacterSkeleton = Character("Skeleton", prefabs);
	}

	// A character model: coloured parts, the ragdoll body parts in a standing pose, hands and feet.
	static GameEngineAnimatedCharacter Character(string name, Transform prefabs)
	{
		// The part names Pants, Socks, Shirt and Headband are the same four that the preview
		// characters in LoadingScene use.
		GameObject go = Obj(name, prefabs);
		GameEngineAnimatedCharacter character = go.AddComponent<GameEngineAnimatedCharacter>();
		go.AddComponent<GameEngineAnimatedCharacterMeshUVColorizer>();
		foreach (string part in new[] { "Pants", "Socks", "Shirt", "Headband" })
		{
			Obj(part, go.transform).AddComponent<MeshRenderer>();
		}
		character.avatar = new Avatar { name = name };
		// Local heights above the root: head 1.7, spine 1.3, pelvis 1.0, arms 1.4 at x ±0.25 and
		// slightly forward, knees 0.5 at x ±0.12; left is always negative x.
		character.bodyHead = BodyPart("Head", go, 0, 1.7f, 0);
		character.bodyMiddleSpine = BodyPart("MiddleSpine", go, 0, 1.3f, 0);
		character.bodyPelvis = BodyPart("Pelvis", go, 0, 1.0f, 0);
		character.bodyLeftArm = BodyPart("LeftArm", go, -0.25f, 1.4f, 0.1f);
		character.bodyRightArm = BodyPart("RightArm", go, 0.25f, 1.4f, 0.1f);
		character.bodyLeftKnee = BodyPart("LeftKnee", go, -0.12f, 0.5f, 0);
		character.bodyRightKnee = BodyPart("RightKnee", go, 0.12f, 0.5f, 0);
		// Holds the same seven bodies as the fields above, in the same order.
		character.ragdollBodyParts = new[] { character.bodyHead, character.bodyMiddleSpine, character.bodyPelvis, character.bodyLeftArm, character.bodyRightArm, character.bodyLeftKnee, character.bodyRightKnee };
		// Hands held in front at chest height (a shot from the top of the jump leaves at Game.BALLBESTSHOT_Y).
		character.transformLeftHand = Obj("LeftHand", go.transform, new Vector3(-0.2f, 1.5f, 0.3f)).transform;
		character.transformRightHand = Obj("RightHand", go.transform, new Vector3(0.2f, 1.5f, 0.3f)).transform;
		// The feet sit 0.1 above the root at the knees' x of ±0.12.
		character.transformLeftFoot = Obj("LeftFoot", go.transform, new Vector3(-0.12f, 0.1f, 0)).transform;
		character.transformRightFoot = Obj("RightFoot", go.transform, new Vector3(0.12f, 0.1f, 0)).transform;
		return character;
	}

	/// <summary>
	/// Each part is a child scaled 0.3 on all axes, with a "Body" collider and a kinematic
	/// rigidbody, so forces do not move it.
	/// </summary>
	static Rigidbody BodyPart(string name, GameObject character, float x, float y, float z)
	{
		GameObject go = Obj(name, character.transform, new Vector3(x, y, z));
		go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		go.AddComponent<Collider>().material = new PhysicMaterial("Body");
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.isKinematic = true;
		return body;
	}

	// Both courts (1 normal, 2 graveyard): a court sprite of 28 x 15 units lying on the floor, and apart
	// from it the court's objects with the two baskets and a billboard.
	static void BuildLocations()
	{
		GameObject locations = Obj("Locations");
		// One texture is shared by both court sprites. With Sprite.Create's default of 100 pixels
		// per unit, 2800 x 1500 pixels gives the 28 x 15 units.
		Texture2D texture = new Texture2D(2800, 1500);
		for (int no = 1; no <= 2; no++)
		{
			GameObject court = Obj(no == 1 ? "Court" : "Graveyard", locations.transform);
			// The 90 degree turn about x lays the sprite flat on the floor.
			court.transform.rotation = Quaternion.Euler(90, 0, 0);
			court.AddComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, 2800, 1500), new Vector2(0.5f, 0.5f));
			Location location = court.AddComponent<Location>();
			location.no = no;
			// The objects root is a sibling under Locations, named "CourtObjects" or
			// "GraveyardObjects", not a child of the court, so the court's 90 degree turn does not
			// tilt the baskets.
			location.FieldObjects = Obj(court.name + "Objects", locations.transform);
			// Side -1 puts the left basket at negative x and +1 the right one at positive x.
			location.BasketLeft = Basket("BasketLeft", location.FieldObjects.transform, -1);
			location.BasketRight = Basket("BasketRight", location.FieldObjects.transform, 1);
			GameObject billboard = Obj("Bande", location.FieldObjects.transform, new Vector3(0, 0.5f, Game.HALFZ + 1));
			billboard.AddComponent<MeshRenderer>();
			billboard.AddComponent<Bande>();
		}
	}

	// A basket: the swinging top with the ring (four rim blocks around its centre, 3.1 above the floor)
	// and the glass board behind it.
	static GameObject Basket(string name, Transform parent, int side)
	{
		// The basket root sits on the floor at x = Game.BASKETX * side.
		GameObject go = Obj(name, parent, new Vector3(Game.BASKETX * side, 0, 0));
		Basket basket = go.AddComponent<Basket>();
		// The top is shifted 0.5 outward and 3.5 up; the ring goes back 0.5 toward the court and
		// 0.4 down. For the left basket, the top sits at local x -0.5 and the ring at +0.5 from
		// it, so the ring centre lies above the basket root at 3.5 - 0.4 = 3.1.
		basket.basketTop = Obj("BasketTop", go.transform, new Vector3(0.5f * side, 3.5f, 0)).transform;
		basket.ring = Obj("Ring", basket.basketTop, new Vector3(-0.5f * side, -0.4f, 0)).transform;
		// The blocks are 0.06 thick, so with centres at BASKETRING_R + 0.03 their inner faces sit
		// exactly BASKETRING_R from the ring centre; each block is 2r long so they meet at the
		// corners.
		float r = Game.BASKETRING_R + 0.03f;
		Block("Ring", basket.ring, new Vector3(r, 0, 0), new Vector3(0.06f, 0.04f, 2 * r));
		Block("Ring", basket.ring, new Vector3(-r, 0, 0), new Vector3(0.06f, 0.04f, 2 * r));
		Block("Ring", basket.ring, new Vector3(0, 0, r), new Vector3(2 * r, 0.04f, 0.06f));
		Block("Ring", basket.ring, new Vector3(0, 0, -r), new Vector3(2 * r, 0.04f, 0.06f));
		// The board sits 0.05 further outward than the top, behind the ring, 1.05 tall and 1.8
		// wide along z.
		Block("Glass", basket.basketTop, new Vector3(0.05f * side, 0, 0), new Vector3(0.05f, 1.05f, 1.8f));
		return go;
	}

	/// <summary>
	/// The size is applied as the block's scale; the collider gets no physic material.
	/// </summary>
	static void Block(string name, Transform parent, Vector3 position, Vector3 size)
	{
		GameObject go = Obj(name, parent, position);
		go.transform.localScale = size;
		go.AddComponent<Collider>();
	}

	static void BuildCameras(Game game)
	{
		// The main camera starts at the same position CameraMove gets as basePos, tilted down 30
		// degrees.
		game.mainCamera = NewCamera("Main Camera", new Vector3(0, 10, -17), 30);
		CameraMove move = game.mainCamera.gameObject.AddComponent<CameraMove>();
		move.basePos = new Vector3(0, 10, -17);
		// The bounds are marker objects with renderers: ±Game.MAXX on x, and on z Game.MAXZ + 2 at
		// the top and -Game.MAXZ - 4 at the bottom.
		move.maxLeft = Marker("MaxLeft", new Vector3(-Game.MAXX, 0, 0));
		move.maxRight = Marker("MaxRight", new Vector3(Game.MAXX, 0, 0));
		move.maxBottom = Marker("MaxBottom", new Vector3(0, 0, -Game.MAXZ - 4));
		move.maxTop = Marker("MaxTop", new Vector3(0, 0, Game.MAXZ + 2));
		game.cameraChearleader = NewCamera("CameraChearleader", new Vector3(0, 3, -6), 10);
		game.cameraChearleader2 = NewCamera("CameraChearleader2", new Vector3(4, 3, -6), 10);
		game.cameraKickoff = NewCamera("CameraKickoff", new Vector3(0, 8, -12), 30);
		game.cameraGoal1 = NewCamera("CameraGoal1", new Vector3(-8, 5, -6), 20);
		game.cameraGoal2 = NewCamera("CameraGoal2", new Vector3(8, 5, -6), 20);
		// Only the main camera stays enabled; the other five start switched off.
		foreach (Camera camera in new[] { game.cameraChearleader, game.cameraChearleader2, game.cameraKickoff, game.cameraGoal1, game.cameraGoal2 })
		{
			camera.enabled = false;
		}
	}

	/// <summary>
	/// Only the pitch is set, so every camera faces +z; each one gets a field of view of 13.
	/// </summary>
	static Camera NewCamera(string name, Vector3 position, float pitch)
	{
		GameObject go = Obj(name, null, position);
		go.transform.rotation = Quaternion.Euler(pitch, 0, 0);
		Camera camera = go.AddComponent<Camera>();
		camera.fov = 13;
		return camera;
	}

	static GameObject Marker(string name, Vector3 position)
	{
		GameObject go = Obj(name, null, position);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// The Hud's labels, found by name or linked in its fields, and its prefabs.
	static void BuildHud(Hud hud, Transform prefabs)
	{
		// These four labels are never stored in a field.
		Transform t = hud.transform;
		foreach (string name in new[] { "Name (1)", "Name (2)", "Score (1)", "Score (2)" })
		{
			Label(name, t);
		}
		hud.periodText = Label("Period", t);
		hud.timeText = Label("Time", t);
		hud.timeShotText = Label("TimeShot", t);
		hud.warningText = Label("Warning", t);
		hud.canvas = hud.GetComponent<Canvas>();
		// Four party slots, PartyPlayer1 to PartyPlayer4, each with a name label and a score label
		// whose names repeat inside every slot.
		hud.partyPlayer = new Transform[4];
		hud.labelPartyPlayerName = new Text[4];
		hud.labelPartyPlayerScore = new Text[4];
		for (int i = 0; i < 4; i++)
		{
			hud.partyPlayer[i] = Obj("PartyPlayer" + (i + 1), t).transform;
			hud.labelPartyPlayerName[i] = Label("PartyPlayerName", hud.partyPlayer[i]);
			hud.labelPartyPlayerScore[i] = Label("PartyPlayerScore", hud.partyPlayer[i]);
		}
		// The swipe image starts 800 up and inactive.
		GameObject swipe = Obj("SwipeImage", t, new Vector3(0, 800, 0));
		swipe.SetActive(false);
		hud.swipeImage = swipe.transform;
		hud.GetComponent<Joypad>().controls = Obj("Controls", t);
		// The buttons come from LoadingScene.Btn, so unlike the objects made by this file's Obj
		// they get a RectTransform.
		hud.buttonPause = LoadingScene.Btn("ButtonPause", t, "Pause", hud.OnPauseClicked);
		hud.buttonRecord = LoadingScene.Btn("ButtonRecord", t, "Replay", hud.OnRecordClicked);

		// Both dialog templates land under the inactive prefabs object.
		hud.prefabTutorDialog = LoadingScene.BuildDialog<DialogTutor>(prefabs);
		hud.prefabDialog = LoadingScene.BuildDialog<Dialog>(prefabs);
		GameObject bubble = Obj("RewardBubble", prefabs);
		bubble.AddComponent<AudioSource>();
		bubble.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "RewardBubble" };
		// The bubble's two labels are children of the bubble template itself, so they come along
		// when it is cloned.
		hud.rewardBubblePrefab = bubble.AddComponent<RewardBubble>();
		hud.rewardBubblePrefab.rewardText = Label("RewardText", bubble.transform);
		hud.rewardBubblePrefab.rewardCondition = Label("RewardCondition", bubble.transform);
	}

	// "MenuManager" with the in-game menus, closed until shown.
	static void BuildMenus(Hud hud)
	{
		GameObject manager = Obj("MenuManager");
		manager.AddComponent<MenuManager>();

		MenuPause pause = Menu<MenuPause>("MenuPause", manager);
		pause.labelTeam1 = Label("Team1", pause.transform);
		pause.labelTeam2 = Label("Team2", pause.transform);
		// Twelve stat row captions. Each row makes a caption label "Stat<n>" and team labels
		// "Stat<n>.1" and "Stat<n>.2". Both team arrays are sized from this list, so adding a
		// caption adds a row everywhere.
		string[] rows = { "得分", "投篮命中", "三分球", "扣篮", "投篮", "传球", "成功传球", "抢断", "犯规", "篮板", "盖帽", "控球率" };
		pause.labelStatsTeam1 = new Text[rows.Length];
		pause.labelStatsTeam2 = new Text[rows.Length];
		for (int row = 0; row < rows.Length; row++)
		{
			Label("Stat" + row, pause.transform).text = rows[row];
			pause.labelStatsTeam1[row] = Label("Stat" + row + ".1", pause.transform);
			pause.labelStatsTeam2[row] = Label("Stat" + row + ".2", pause.transform);
		}
		pause.buttonResume = LoadingScene.Btn("ButtonResume", pause.transform, "Resume", pause.OnResumeClicked).gameObject;
		LoadingScene.Btn("ButtonMainMenu", pause.transform, "Main menu", pause.OnMainMenuClicked);
		hud.menuPause = pause;
		// The chained assignment stores the menu in hud.menuRecord and keeps a local handle for
		// wiring its buttons.
		MenuRecord record = hud.menuRecord = Menu<MenuRecord>("MenuRecord", manager);
		LoadingScene.Btn("ButtonRewind", record.transform, "Rewind", record.OnRewindClicked);
		LoadingScene.Btn("ButtonPlayPause", record.transform, "Play/pause", record.OnPlayPauseClicked);
		record.sliderPosition = LoadingScene.Add<Slider>("SliderPosition", record.transform);
		// ControlInput.Set writes the slider's value before it calls changed, so OnSeek receives
		// the new position.
		record.sliderPosition.gameObject.AddComponent<ControlInput>().changed = () => record.OnSeek(record.sliderPosition.value);
		hud.menuSeasonDone = Menu<MenuSeasonDone>("MenuSeasonDone", manager);
		hud.menuSeasonDone.hud = hud;
		LoadingScene.Btn("ButtonContinue", hud.menuSeasonDone.transform, "Continue", hud.menuSeasonDone.OnContinueClicked);
	}

	/// <summary>
	/// The object is deactivated before the component is added, so the menu component starts on an
	/// inactive object.
	/// </summary>
	static T Menu<T>(string name, GameObject manager) where T : Component
	{
		GameObject go = Obj(name, manager.transform);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// SetParent with false keeps the local values, and the local position is then set, defaulting
	/// to zero. Objects stay active and get no RectTransform.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = localPosition;
		return go;
	}

	static Text Label(string name, Transform parent)
	{
		return Obj(name, parent).AddComponent<Text>();
	}

	/// <summary>
	/// The renderer is added without a sprite.
	/// </summary>
	static GameObject SpriteObject(string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	/// <summary>
	/// Each entry is a separate copy made with Object.Instantiate; a count of 0 gives an empty
	/// array.
	/// </summary>
	static AudioClip[] Clips(AudioClip blank, int count)
	{
		List<AudioClip> clips = new List<AudioClip>();
		for (int i = 0; i < count; i++)
		{
			clips.Add(Object.Instantiate(blank));
		}
		return clips.ToArray();
	}
}
