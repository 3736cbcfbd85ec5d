/*
 * Runs one basketball match scene. Start builds the court tiles, ten players, cheerleaders, a
 * referee and the replay recorder hookups, and Update then drives a fixed per-frame pipeline:
 * intro, camera, restarts, ball checks, control switching, player AI, clock and period end. The
 * int fields hasBall, hadBall, getBall and lastTouch hold stick indices (0–4 Team1, 5–9 Team2, −1
 * for none), and the AI, restart and scoring methods all read and rewrite them. Restart phases
 * live in kickoff, throwin, freethrow, out_, goal, foul and end; each prepare method clears the
 * old flags and primes the next phase, so isGameRunning is only true once they are all back to
 * zero. Human input goes through joypad, whose currentJoypad is set as a side effect of HasCtrl,
 * so a button check reads whichever player slot was resolved last.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VacuumShaders.AmbientOcclusionGenerator;

/// <summary>
/// Unity component that expects scene objects named Recorder, Hud, Stickman, Ball and Locations at
/// Start, and MenuManager when the pro dialog opens. Awake runs first, then Start, then Update and
/// LateUpdate once per frame; the per-frame work depends on Start having filled the stick,
/// chearleader, referee and distance arrays.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Static so that the static PlayRecordableAudioClip can reach it. Start assigns it from the
    /// Recorder object, and each kickoff preparation resets it.
    /// </summary>
    public static Recorder recorder;

    /// <summary>
    /// Rolling text buffer written by Log; Log drops the oldest line once it holds more than twenty
    /// lines, and Start empties it at the beginning of each match.
    /// </summary>
    private static string logText = string.Empty;

    /// <summary>
    /// Indexed by (int)Team, so slot 0 stays unused and slots 1 and 2 hold the two teams. Start
    /// fills them with the team definition's defense and offense percentages divided by 100. They
    /// feed player speed, AI shot and lob chances, shot timing spread and pass scatter.
    /// </summary>
    float[] pref_defense;
    float[] pref_offense;
    /// <summary>
    /// The index layout used everywhere (0–4 Team1, 5–9 Team2, loops of five from an offset of 0 or
    /// 5) assumes ten sticks.
    /// </summary>
    int     sticks = 10;
    int     chearleaders = 7;
    int     referees = 1;

    /// <summary>
    /// Court players; chearleader and referee are clones of stick[0] that are told apart by KI
    /// values from 100 and from 200.
    /// </summary>
    Stick[] stick;
    Stick[] chearleader;
    Stick[] referee;

    Ball ball;

    PlayerProfile pp;

    public Hud hud;

    public enum Team
    {
        NotSet,
        Team1,
        Team2,
    }

    public enum Whistle
    {
        KickOff,
        Out,
        Intervention,

        PeriodEnd,
        GameEnd
    }

    public enum Role
    {
        NotSet,
        Def,
        Mid,
        Off,
        Chearleader,
        Referee
    };

    public enum Out
    {
        Goalkick1 = 1,
        Goalkick2 = 2,

        Throwin1 = 20,
        Throwin2 = 21,

        ThrowinDone = 24,

        Foul1 = 100,
        Foul2 = 200,
    }

    /// <summary>
    /// hasBall is the current holder; hadBall the last holder or passer; getBall the intended
    /// receiver of a pass in flight; lastTouch decides which team gets an out-of-bounds throw-in;
    /// lastPass is set to the passer when a pass is caught.
    /// </summary>
    public int hasBall = -1;
    public int hadBall = -1;
    public int getBall = -1;
    public int lastTouch = -1;
    public int lastPass = -1;

    /// <summary>
    /// Recomputed at the start of every updateSticks call; it stays −1 unless a human controls the
    /// holder outside a free throw.
    /// </summary>
    public int passTarget = -1;

    /// <summary>
    /// Starts at 0 and becomes 1 in the first preparePeriod; periods above 4 are overtime with a
    /// shorter clock.
    /// </summary>
    public int period = 0;
    public bool overtime = false;
    /// <summary>
    /// Counts down from 720*60 in regular periods and 300*60 in overtime. timeStep is 48/L for
    /// period length L, and updateTime removes timeStep*deltaTime*60 per frame, so a regular period
    /// lasts 15·L real seconds at any frame rate; for L = 4 that is 60 seconds per period and four
    /// minutes for four periods.
    /// </summary>
    public float time = 0;
    public float timeStep = 0;
    /// <summary>
    /// Shot clock: set to 24 and reduced by 2 per real second, so it runs out after 12 seconds.
    /// Below 0.1 with a holder, checkBall gives a throw-in to the other team.
    /// </summary>
    public float timeShot = 0;
    /// <summary>
    /// Zero while nothing was scored, otherwise the number of the scoring team (1 or 2), which also
    /// indexes the stat arrays.
    /// </summary>
    public int goal = 0;
    /// <summary>
    /// Zero or an Out value; gameStarters turns it into a goal kick or a throw-in after a short
    /// wait.
    /// </summary>
    public int out_ = 0;
    /// <summary>
    /// Stays 0 until the kickoff whistle in gameStarters; isGameRunning needs it nonzero.
    /// </summary>
    public int start = 0;
    /// <summary>
    /// 0 during play, 1 when the clock reached zero while waiting for a shot in flight, then from 2
    /// on it grows by one every frame and serves as a frame counter for the walk-off.
    /// </summary>
    public int end = 0;
    /// <summary>
    /// 0 during the match, 1 on the frame the result is booked, 2 while waiting three seconds, 3
    /// once the stats screen was shown.
    /// </summary>
    public int endMatch = 0;
    public Team won = 0;
    public Vector3 outPos;
    public int shotPoints;

    /// <summary>
    /// Phase timer in seconds that many transitions reset to 0; restarts, whistles and intro steps
    /// compare against it.
    /// </summary>
    public float timer = 0;
    /// <summary>
    /// Throttles the looping crowd cheers after goals and at period end to one every 3–4 seconds.
    /// </summary>
    public float timerSound = 0;
    public float life = 0;
    /// <summary>
    /// Reset in prepareKickoff; recording only begins once a full second has passed since then.
    /// </summary>
    public float timeSincePrepareKickoff = 0;
    public float timeSinceLastCrowdOverlay = 0;

    bool skipIntro = false;

    /// <summary>
    /// doIntro step (1–7), 0 once the intro is over. Update runs only doIntro while it is nonzero.
    /// </summary>
    public int intro = 0;
    /// <summary>
    /// 1 while waiting for the referee to toss, 2 right after the toss animation, 3 while the ball
    /// is in the air for the jump ball, 0 once it has been tipped.
    /// </summary>
    public int kickoff = 0;
    /// <summary>
    /// Random reaction delays for the AI jumpers of Team1 (stick 3) and Team2 (stick 8). Setting
    /// one to 999 makes that jumper jump only once; ReboundJump reuses both as per-team delays.
    /// </summary>
    public float kickoffdelay1 = 0;
    public float kickoffdelay2 = 0;
    /// <summary>
    /// Random offset added to the shooter's animation timer so that AI releases land on varying
    /// heights.
    /// </summary>
    public float shotDelay = 0;
    /// <summary>
    /// Out value of the running throw-in, ThrowinDone from the release until the ball is back
    /// inside the court, then 0.
    /// </summary>
    public int throwin = 0;
    /// <summary>
    /// Team number of the side shooting free throws, or 0.
    /// </summary>
    public int freethrow = 0;
    /// <summary>
    /// Free throws still to take; set from shotPoints when a foul is called.
    /// </summary>
    public int freethrowCnt = 0;
    /// <summary>
    /// Team number of the fouling side as JumpCatch sets it; checkBall can lift 1 or 2 to Out.Foul1
    /// or Out.Foul2.
    /// </summary>
    public int foul = 0;
    /// <summary>
    /// Stick index of the fouled player; prepareFreethrow puts that player on the line.
    /// </summary>
    public int fouled = 0;

    /// <summary>
    /// One entry per player slot (the index into pp.playersTeam) holding the controlled stick or
    /// −1. CtrlUsed and HasCtrl look only at the first four entries.
    /// </summary>
    public int[] hasCtrl;
    /// <summary>
    /// Per joypad, a short run target kept after the stick leaves the ball or the stick is
    /// released, so the controlled player keeps drifting the last way pushed. (0,0) means none;
    /// SetCtrl with resetJoy clears it.
    /// </summary>
    Vector2[] joyRunTo = new Vector2[5];
    /// <summary>
    /// Countdown for the holder AI's next move decision in RunWithBall; at zero or below the AI may
    /// pass, shoot or pick a new run.
    /// </summary>
    public float evalRun = 0;
    /// <summary>
    /// changeControl only switches players automatically when this is at least 2; SetCtrl resets it
    /// to 0.
    /// </summary>
    public float evalCtrl = 0;
    /// <summary>
    /// Seconds the current holder has had the ball; it is reset on every catch, steal and block. It
    /// lengthens passes and pushes the AI to act.
    /// </summary>
    public float timeBall = 0;
    /// <summary>
    /// 0 makes scoring players cheer at random after a goal; any other value is passed to doChear
    /// once a player reaches the celebration spot.
    /// </summary>
    public int goalChearType = 0;

    public bool isTutor = false;
    public bool isFastGame = false;
    public bool isGraveyard = false;
    public bool isSeason = false;
    public bool isParty = false;
    public bool isMultiplayer = false;
    public bool isRecordingSupported = false;

    public bool isCheerleaderChanting = false;

    // For AutoRun
    Vector3 touchEndNodeSpace;
    /// <summary>
    /// Team1 stick the last autoRun tap landed near (within two BLOCKX), or −1; StickOnUserPassline
    /// returns this directly in autoRun mode.
    /// </summary>
    int touchEndPassTo;
    /// <summary>
    /// 0 while no throw-in action is pending; otherwise 1 or 2 for the button that started it, so
    /// the throw finishes on later frames after the button is released.
    /// </summary>
    int lastButtonPushed;
    float lastButtonTime;
    /// <summary>
    /// Throw-in target in court coordinates, fixed when the throw starts and used when the ball
    /// leaves the hand.
    /// </summary>
    float throwinPassX;
    float throwinPassZ;
    int throwinPassTo;

    // For Analytics
    float deltaTimeForAnalyticsSum;
    int deltaTimeForAnalyticsCount;

    // On Player 1
    Defs.Achievements unlockAchievementAtNextThrowin = Defs.Achievements.Nothing;

    /// <summary>
    /// Codes RunWithBall returns to DoShotPass; 0 means neither pass nor shot.
    /// </summary>
    static int PASS_ = 1;
    static int SHOT_ = 2;

    public Joypad joypad;

    /// <summary>
    /// Cursor into balls for Tests; Tests sets it to 0 when it spawns the balls.
    /// </summary>
    private int testBall = 5;
    private Ball[] balls;
    /// <summary>
    /// One flag per tutorial bubble; ShowTutor uses indices 0 and 2–6, and SpecialAI shortens the
    /// toss delay once index 3 is set.
    /// </summary>
    private bool[] tutorShown = new bool[9];

    /// <summary>
    /// Court half-length along x; checkBall calls the ball out beyond ±HALFX or ±HALFZ, and
    /// throw-in spots are clamped to these bounds.
    /// </summary>
    public const float HALFX = 14.0f;
    public const float HALFZ = 7.5f;
    /// <summary>
    /// Grid units along x and z; most positions, tolerances and AI distances are multiples of them.
    /// </summary>
    public const float BLOCKX = 1.55555f;
    public const float BLOCKZ = 1.5f;
    public const float MAXX = 19;
    public const float MAXZ = 10;
    public const float BALLD = 0.44f;
    public const float BALL_R = 0.22f;
    /// <summary>
    /// Basket distance from center along x; Team1 attacks +BASKETX and Team2 −BASKETX.
    /// </summary>
    public const float BASKETX = 12.4f;
    public const float BASKETY = 3.1f;
    public const float BASKETRING_R = 0.37f;
    public const float BASKETNET_DY = 0.6f;
    public const float HEADY = 1.25f;
    public const float HEAD_R = 0.3f;

    /// <summary>
    /// Release height at which the shot deviation bb passed to ball.shotTo is zero; bb grows with
    /// distance from this height.
    /// </summary>
    public const float BALLBESTSHOT_Y = 2.9f;

    public const int DANCEANIMATIONS = 4;

    public const float DUNKFLYTIME = 1f;
    public const float DUNKHANGTIME = 0.75f;

    /// <summary>
    /// distToBasket at or beyond this gives three points and sets the 3-point spots the AI passes
    /// to; DISTDUNK is the largest distance for a dunk.
    /// </summary>
    public const float DIST3POINTER = 6.15f;
    public const float DISTDUNK = 3;

    public SpriteRenderer logoField;
    public Camera mainCamera;
    public Camera cameraChearleader;
    public Camera cameraChearleader2;
    public Camera cameraKickoff;
    public Camera cameraGoal1;
    public Camera cameraGoal2;

    public Basket basket1;
    public Basket basket2;
    private CameraMove cameraMove;
    /// <summary>
    /// Horizontal camera lead that grows toward the attacking basket by 0.25 per frame and is
    /// clamped in moveCamera.
    /// </summary>
    private float cameraShiftX = 0;

    /// <summary>
    /// Per-team match statistics indexed by (int)Team, so slot 0 stays unused; Start allocates them
    /// with three entries.
    /// </summary>
    [HideInInspector] public int[] stat_score;
    [HideInInspector] public int[] stat_fieldgoals;
    [HideInInspector] public int[] stat_3points;
    [HideInInspector] public int[] stat_ball;
    [HideInInspector] public int[] stat_shots;
    [HideInInspector] public int[] stat_passes;
    [HideInInspector] public int[] stat_passok;
    [HideInInspector] public int[] stat_steal;
    [HideInInspector] public int[] stat_foul;
    [HideInInspector] public int[] stat_rebound;
    [HideInInspector] public int[] stat_block;
    [HideInInspector] public int[] stat_dunk;

    /// <summary>
    /// Table side length: distances are looked up for deltas from 0 to 27.9 in steps of 0.1.
    /// </summary>
    public const int distanceTableSize = 280;
    private float[,] distanceTable;

    private float timeSinceLastShoeSound;

    [Header("Audio Clips")]
    public AudioClip audioClipCrowdExcite;
    public AudioClip[] audioClipWhistle;
    public AudioClip audioClipWhistleEnd;
    public AudioClip audioClipCrowdFew;
    public AudioClip audioClipCrowdGoal;
    public AudioClip audioClipCrowdAuuu;
    public AudioClip audioClipCrowdDrums;
    public AudioClip[] audioClipsShoes;
    public AudioClip[] audioClipsShoesSkeleton;
    public AudioClip[] audioClipsCrowdOverlays;
    public AudioClip[] audioClipsGraveyardOverlays;
    public AudioClip audioClipCheerleaders;
    public AudioClip audioClipHorn;
    public AudioClip audioClipNightAmbience;

    public AudioSource audioSourceDance;
    public AudioSource audioSourceSlomo;
    public AudioSource audioSourceShoes;
    public AudioSource audioSourceCrowdOverays;
    public AudioSource audioSourceAmbience;

    /// <summary>
    /// Static flag that stops Update's game pipeline while a replay plays; OnPlayback sets it.
    /// </summary>
    public static bool playbackModeActive = false;

    /// <summary>
    /// Set by recording during Update and consumed in LateUpdate, so at most one recorder frame is
    /// committed per rendered frame.
    /// </summary>
    private bool recordedFrame;
    /// <summary>
    /// Static, so it survives scene reloads: once the menu-less test path was taken, later loads
    /// take it again until RemoveDelegates clears it.
    /// </summary>
    private static bool selectedGameModeDefinitionWasNull = false;

    /// <summary>
    /// True while a kickoff, throw-in or free throw is in progress; updateSticks then runs
    /// SpecialAI instead of GameAI.
    /// </summary>
    public bool isSpecial
    {
        get
        {
            return kickoff != 0 || throwin != 0 || freethrow != 0;
        }
    }

    /// <summary>
    /// Open play: the kickoff whistle has blown, the period has not moved past end = 1, and no
    /// restart, out, goal or foul is pending. Scoring, outs, the shot clock and the game clock only
    /// advance while it holds.
    /// </summary>
    public bool isGameRunning
    {
        get
        {
            return !isSpecial && start != 0 && end <= 1 && out_ == 0 && goal == 0 && foul == 0;
        }
    }

    /// <summary>
    /// Pause sets timeScale to 0, which makes Time.deltaTime 0 too, so every timer driven by
    /// deltaTime stops as well.
    /// </summary>
    public static void SetPause(bool pause)
    {
        Time.timeScale = pause ? 0f : 1f;
    }

    public static bool IsPause()
    {
        return Time.timeScale == 0f;
    }

    /// <summary>
    /// The clock stops and the camera switches to a goal camera while this holds.
    /// </summary>
    public bool IsDunking()
    {
        return hasBall != -1 && stick[hasBall].dunk != 0;
    }

    /// <summary>
    /// Team of the current holder, or NotSet when the ball is loose.
    /// </summary>
    public Team hasBallTeam
    {
        get
        {
            if (hasBall == -1)
            {
                return Team.NotSet;
            }
            else
            {
                return stick[hasBall].team;
            }
        }
    }

    /// <summary>
    /// Books the clip into the replay when the selected game mode supports recording, then plays it
    /// once in the scene.
    /// </summary>
    public static void PlayRecordableAudioClip(AudioClip clip, Vector3 pos, float volume = 1)
    {
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported)
        {
            recorder.RecordAudioClip(clip, volume);
        }
        AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
    }

    /// <summary>
    /// Undoes the two event subscriptions made in Start and clears the static menu-less flag so the
    /// next match uses the menu's selection.
    /// </summary>
    public void RemoveDelegates()
    {
        GameEngineInput.onControllerDisconnected -= this.OnControllerDisconnected;
        RewardManager.OnRewardItemUnlocked       -= this.OnRewardItemUnlocked;

        Game.selectedGameModeDefinitionWasNull = false;
    }

    public void OnShowInterstitial()
    {
        hud.ShowPauseMenu(true);
    }

    public void OnHideInterstitial()
    {
        TryShowProDialog();
    }

    /// <summary>
    /// A persisted counter under kNoAdsShowCalls grows by one on each call, and the dialog opens
    /// when it is a multiple of the config value (default 5), e.g. on calls 5, 10, 15. The new
    /// count is saved whether or not the dialog is shown.
    /// </summary>
    private void TryShowProDialog()
    {
        int dialogCalls = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(Defs.kNoAdsShowCalls, 0) + 1;

        int showEveryN = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getInt("Ads/AskBecomeAProDialogSkips", 5);

        if (dialogCalls % showEveryN == 0)
        {
            GameObject go = (GameObject)Instantiate(this.hud.prefabDialog.gameObject);
            Dialog dialog = go.GetComponent<Dialog>();

            dialog.labelHeader.text      = "成为职业选手";
            dialog.labelButtonLeft.text  = "否";
            dialog.labelButtonRight.text = "是";
            dialog.labelTitle.text       = "立即解锁所有奖励";

            // The title gets an extra sentence for installs whose first install type is not PAID.
            if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType != GameEngineStorage.InstallType.PAID)
            {
                dialog.labelTitle.text += " 并永久移除所有广告";
            }

            dialog.labelText.text              = string.Empty;
            dialog.onRightButton               = this.OnPurchase;
            dialog.initialSelectedGameObject   = dialog.panelButtonRight;
            dialog.onCloseIsLeft               = true;


            // The dialog is shown by pushing it onto the MenuManager found by object name; the
            // right button starts purchase of product 0.
            GameObject menuManagerObject = GameObject.Find("MenuManager");
            MenuManager menuManager = menuManagerObject.GetComponent<MenuManager>();
            menuManager.PushMenu(dialog);
        }

        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(Defs.kNoAdsShowCalls, dialogCalls);
    }

    public void OnPurchase()
    {
        GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct(0);
    }

    public void OnControllerDisconnected()
    {
        hud.ShowTutorDialog("CONTROLLER DISCONNECTED", "Please reconnect the controller and continue with OK.", false);
    }

    /// <summary>
    /// Shows the reward bubble, and a newly unlocked dunk is added to every court player's list so
    /// each can use it.
    /// </summary>
    public void OnRewardItemUnlocked(RewardItem rewardItem)
    {
        hud.ShowRewardBubble(rewardItem);

        if (rewardItem is DunkDefinition)
        {
            foreach (Stick stick in this.stick)
            {
                stick.rewardedDunks.Add(rewardItem as DunkDefinition);
            }
        }
    }

    /// <summary>
    /// Unloads unused assets and forces a garbage collection before the match scene builds its
    /// objects.
    /// </summary>
    void Awake()
    {
        this.recordedFrame = false;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    // Use this for initialization
    void Start()
    {
        // Indexed by pp.time; with a period lasting 15·L seconds, four periods take L minutes,
        // which is the value the analytics event reports.
        float[] period_length = { 4, 6, 8, 16, 2 };

        GameEngineSingleton<RewardManager>.Instance.StartNewGame();

        recorder = GameObject.Find("Recorder").GetComponent<Recorder>();
        joypad = GameObject.Find("Hud").GetComponent<Joypad>();

        GameEngineSingleton<GameEngine>.Initialize();

        GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();

        GameEngineInput.onControllerDisconnected += this.OnControllerDisconnected;
        RewardManager.OnRewardItemUnlocked       += this.OnRewardItemUnlocked;

        pp = GameEngineSingleton<PlayerProfile>.Instance;

        GameEngineSingleton<GameEngine>.Instance.location = "Game";

        hasCtrl = new int[] { -1, -1, -1, -1, -1 };

        // Menu-less start: when no game mode is selected, a QuickGame definition, level 2, manual
        // running, the first period length, a home match, one Team1 player and no intro are
        // forced.
        if (pp.selectedGameModeDefinition == null || selectedGameModeDefinitionWasNull)
        {
            Debug.Log("*** test without menu ***");
            selectedGameModeDefinitionWasNull = true;

            pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(delegate(GameModeDefinition x) { return x.name.Contains("QuickGame"); });
            pp.level = 2;
            pp.autoRun = false;
            pp.time = 0;
            pp.homeMatch = true;
            skipIntro = true;

            pp.demo = false;
            if (!pp.demo)
            {
                pp.players = 1;
                pp.playersTeam[0] = Team.Team1;
            }
        }

        // Without a selected team, teamDefinitions entries 0 and 29 play with color slots 0 and 1;
        // the list must hold at least 30 entries.
        if (pp.selectedTeam1 == null)
        {
            pp.selectedTeam1 = pp.teamDefinitions[0];
            pp.selectedTeam2 = pp.teamDefinitions[29];
            pp.teamColors[0] = 0;
            pp.teamColors[1] = 1;
        }

        // Mode flags are read once here and used by every later step; isMultiplayer means more
        // than one human player.
        isTutor = pp.selectedGameModeDefinition.gameMode == GameMode.Tutorial;
        isFastGame = pp.selectedGameModeDefinition.gameMode == GameMode.QuickGame;
        isGraveyard = pp.selectedGameModeDefinition.gameMode == GameMode.Graveyard;
        isSeason = pp.selectedGameModeDefinition.gameMode == GameMode.Season;
        isParty = pp.selectedGameModeDefinition.partyMode;
        isMultiplayer = (pp.players > 1);
        isRecordingSupported = pp.selectedGameModeDefinition.recordingSupported;

        audioSourceAmbience.volume = 1.0f;

        // Analytics
        if (isFastGame)
        {
            if(isParty)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Quick Game Party" } }, "Play", "Quick Game Party");
            }
            else if(isMultiplayer)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Quick Game Multiplayer" } }, "Play", "Quick Game Multiplayer");
            }
            else
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Quick Game" } }, "Play", "Quick Game");
            }
        }
        else if (isTutor)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Tutorial" } }, "Play", "Tutorial");
        }
        else if(isGraveyard)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Graveyard" } }, "Play", "Graveyard");

            audioSourceAmbience.Stop();
            audioSourceAmbience.clip = audioClipNightAmbience;
            audioSourceAmbience.volume = 0.425f;
        }

        if (isSeason)
        {
            if (pp.selectedGameModeDefinition.seasonDefinition.isEM)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Cup" } }, "Play", "Cup");
            }

            if (pp.selectedGameModeDefinition.seasonDefinition.isSeason)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Season" } }, "Play", "Season");
            }

            if (pp.selectedGameModeDefinition.seasonDefinition.isWBCBL)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "WBCBL" } }, "Play", "WBCBL");
            }
        }

        // Maps level 0–3 to a difficulty label; any other level keeps Easy.
        if (isFastGame || isTutor || isSeason)
        {
            string difficulty = "Easy";
            switch (pp.level)
            {
                case 1:         difficulty = "Normal"; break;
                case 2:         difficulty = "Hard"; break;
                case 3:         difficulty = "Pro"; break;
            }
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Settings", new Dictionary<string, object>() { { "Running", pp.autoRun ? "Automatic" : "Manual" }, { "Time", ((int)period_length[pp.time]).ToString() + " min" }, { "Difficulty", difficulty }, { "Players", "" + GameEngineSingleton<PlayerProfile>.Instance.players + " players" } });
        }

        if (isTutor)
        {
            skipIntro = true;
        }

        // Location 2 is the graveyard court and location 1 the normal one; the graveyard match
        // always uses level 1.
        int loc = (isGraveyard ? 2 : 1);
        if (isGraveyard)
        {
            pp.level = 1;
        }

        GameObject Locations = GameObject.Find("Locations");
        Location[] locs = Locations.transform.GetComponentsInChildren<Location>(true);
        Transform trans = null;
        // For the matching location, its own object is switched off while its FieldObjects are
        // switched on, and its transform and sprite become the field source and its baskets the
        // two Basket references. If it carries a camera, that replaces mainCamera. Every other
        // location is switched off entirely. With no match, trans stays null.
        foreach (Location c in locs)
        {
            if (c.no == loc)
            {
                trans = c.transform;
                c.gameObject.SetActive(false);
                c.FieldObjects.gameObject.SetActive(true);
                basket1 = c.BasketLeft.GetComponent<Basket>();
                basket2 = c.BasketRight.GetComponent<Basket>();
                if (c.camera != null)
                {
                    this.mainCamera.gameObject.SetActive(false);
                    c.camera.gameObject.SetActive(true);
                    this.mainCamera = c.camera;
                }
            }
            else
            {
                c.gameObject.SetActive(false);
                c.FieldObjects.gameObject.SetActive(false);
            }
        }

        // Cuts the field sprite into 20 × 10 tiles, each its own GameObject with a sprite made
        // from one sub-rectangle of the texture. Tile centres run from −wx/2 + rx/2 in steps of
        // rx; for wx = 40, rx = 2, so tile 0 sits at −19 and tile 19 at +19. Each tile's scale is
        // 0.01 above the source, so neighbours overlap slightly.
        int fieldRasterX = 20;
        int fieldRasterZ = 10;
        SpriteRenderer spriteRenderer = trans.GetComponent<SpriteRenderer>();
        float wx = spriteRenderer.sprite.bounds.size.x * trans.localScale.x;
        float rx = wx / fieldRasterX;
        float wz = spriteRenderer.sprite.bounds.size.y * trans.localScale.y;
        float rz = wz / fieldRasterZ;
        for (int x = 0; x < fieldRasterX; x++)
        {
            for (int z = 0; z < fieldRasterZ; z++)
            {
                GameObject go = new GameObject("Field." + x + "." + z);
                go.transform.SetParent(Locations.transform);
                go.transform.position = new Vector3(-wx * 0.5f + rx * 0.5f + x * rx, trans.position.y, -wz * 0.5f + rz * 0.5f + z * rz);
                go.transform.rotation = Quaternion.Euler(90, 0, 0);
                go.transform.localScale = new Vector3(trans.localScale.x + 0.01f, trans.localScale.y + 0.01f, trans.localScale.z + 0.01f);

                go.AddComponent<SpriteRenderer>();
                var res = go.GetComponent<SpriteRenderer>();
                res.sortingOrder = spriteRenderer.sortingOrder;
                float tx = spriteRenderer.sprite.rect.width / fieldRasterX;
                float tz = spriteRenderer.sprite.rect.height / fieldRasterZ;
                var rec = new Rect(x * tx, z * tz, tx, tz);
                res.sprite = Sprite.Create(spriteRenderer.sprite.texture, rec, new Vector2(0.5f, 0.5f));
                res.material = spriteRenderer.material;
            }
        }

        // stick[0] is the scene's Stickman and sticks 1–9 are clones of it. life and timerEvalRun
        // are staggered by 0.015 s per index, so the periodic AI checks of the ten players fall on
        // different frames.
        stick = new Stick[sticks];
        stick[0] = GameObject.Find("Stickman").GetComponent<Stick>();
        for (int i = 0; i < sticks; i++)
        {
            if (i != 0)
            {
                stick[i] = Instantiate(stick[0]);
            }
            stick[i].KI = i;
            stick[i].life = i * 0.015f;
            stick[i].timerEvalRun = i * 0.015f;
            // Indices 0–4 form Team1 facing rotation 0 and 5–9 Team2 facing 180. In the tutorial
            // only Team1 plus sticks 5 and 8 are active; inactive sticks are parked at the
            // sideline in updateSticks.
            stick[i].team = i <= 4 ? Team.Team1 : Team.Team2;
            stick[i].rot3d = stick[i].team == Team.Team1 ? 0 : 180;
            stick[i].active = !isTutor;
            if (isTutor)
            {
                if (stick[i].team == Team.Team1 || i == 5 || i == 8)
                {
                    stick[i].active = true;
                }
            }
            stick[i].name = "Stickman/" + stick[i].team + "/KI:" + stick[i].KI;
            stick[i].doStand();
        }

        // Cheerleaders carry the home team (Team1 for home matches) and stay inactive, so the AI
        // loops over stick never touch them.
        chearleader = new Stick[chearleaders];
        for (int i = 0; i < chearleaders; i++)
        {
            chearleader[i] = Instantiate(stick[0]);
            chearleader[i].KI = 100 + i;
            chearleader[i].team = (pp.homeMatch ? Team.Team1 : Team.Team2);
            chearleader[i].active = false;
            chearleader[i].role = Role.Chearleader;
            chearleader[i].name = "Chearleader/" + i;
        }

        referee = new Stick[referees];
        for (int i = 0; i < referees; i++)
        {
            referee[i] = Instantiate(stick[0]);
            referee[i].KI = 200 + i;
            referee[i].team = Team.NotSet;
            referee[i].active = false;
            referee[i].role = Role.Referee;
            referee[i].name = "Referee/" + i;
        }

        // The ball starts at center, and the camera starts 1.4 times farther out than its base
        // offset for the intro.
        ball = GameObject.Find("Ball").GetComponent<Ball>();
        ball.reset(0, 0, 0);

        cameraMove = mainCamera.GetComponent<CameraMove>();
        cameraMove.transform.position = new Vector3(0, cameraMove.basePos.y * 1.4f, cameraMove.basePos.z * 1.4f);

        cameraGoal1.gameObject.SetActive(false);
        cameraGoal2.gameObject.SetActive(false);

        // Three slots so the arrays can be indexed by (int)Team; slot 0 stays 0.
        pref_defense = new float[3];
        pref_offense = new float[3];
        pref_defense[1] = (float)pp.selectedTeam1.defense / 100;
        pref_offense[1] = (float)pp.selectedTeam1.offense / 100;
        pref_defense[2] = (float)pp.selectedTeam2.defense / 100;
        pref_offense[2] = (float)pp.selectedTeam2.offense / 100;

        if (pp.homeMatch)
        {
            logoField.sprite = pp.selectedTeam1.logo;
        }
        else
        {
            logoField.sprite = pp.selectedTeam2.logo;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.audioListener = this.GetComponent<AudioListener>();
        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1.0f;

        logText = string.Empty;

        stat_score = new int[3];
        stat_fieldgoals = new int[3];
        stat_3points = new int[3];
        stat_ball = new int[3];
        stat_shots = new int[3];
        stat_passes = new int[3];
        stat_passok = new int[3];
        stat_steal = new int[3];
        stat_foul = new int[3];
        stat_rebound = new int[3];
        stat_block = new int[3];
        stat_dunk = new int[3];

        // Order matters: the distance table has to exist before any distance call, preparePeriod
        // sets period 1, roles, base positions and speeds, and prepareKickoff then sets the
        // kickoff run targets that the skip-intro branch below snaps players onto.
        intro = 1;
        timeStep = 48f / period_length[pp.time];
        InitDistanceTable();
        preparePeriod();
        prepareKickoff();

        // Without an intro, players and referee are placed directly on their run targets and the
        // cheerleaders go straight to their game spots.
        if (skipIntro)
        {
            this.intro = 0;
            foreach (Stick o in stick)
            {
                o.pos3d = o.runTo;
                o.doStand();
            }
            foreach (Stick o in referee)
            {
                o.pos3d = o.runTo;
                o.doStand();
            }

            setChearleadersForGame();
        }

        // Registers every object the replay has to restore: player transforms, visuals, arrows and
        // control markers, all ragdoll parts, the ball and its shadow, the main camera and both
        // basket tops.
        if (isRecordingSupported)
        {
            // Prepare recording of objects
            for (int i = 0; i < sticks; i++)
            {
                recorder.AddObject(stick[i].transform, RecordObject.RecordFlags.RecordDefaults);
                recorder.AddObject(stick[i].visualParts, RecordObject.RecordFlags.RecordDefaults);

                recorder.AddObject(stick[i].arrow, RecordObject.RecordFlags.RecordPosition | RecordObject.RecordFlags.RecordRotation | RecordObject.RecordFlags.RecordActive);
                recorder.AddObject(stick[i].control, RecordObject.RecordFlags.RecordPosition | RecordObject.RecordFlags.RecordRotation | RecordObject.RecordFlags.RecordActive);

                foreach (Rigidbody rgd in stick[i].animatedCharacter.ragdollBodyParts)
                {
                    recorder.AddObject(rgd.transform, RecordObject.RecordFlags.RecordDefaults);
                }
            }
            for (int i = 0; i < chearleaders; i++)
            {
                foreach (Rigidbody rgd in chearleader[i].animatedCharacter.ragdollBodyParts)
                {
                    recorder.AddObject(rgd.transform, RecordObject.RecordFlags.RecordDefaults);
                }
            }
            for (int i = 0; i < referees; i++)
            {
                recorder.AddObject(referee[i].transform, RecordObject.RecordFlags.RecordDefaults);
                recorder.AddObject(referee[i].visualParts, RecordObject.RecordFlags.RecordDefaults);

                foreach (Rigidbody rgd in referee[i].animatedCharacter.ragdollBodyParts)
                {
                    recorder.AddObject(rgd.transform, RecordObject.RecordFlags.RecordDefaults);
                }
            }
            recorder.AddObject(ball.transform, RecordObject.RecordFlags.RecordPosition | RecordObject.RecordFlags.RecordRotation | RecordObject.RecordFlags.RecordScale);
            recorder.AddObject(ball.shadow.transform, RecordObject.RecordFlags.RecordDefaults);

            recorder.AddObject(mainCamera.transform, RecordObject.RecordFlags.RecordDefaults);

            recorder.AddObject(basket1.basketTop.transform, RecordObject.RecordFlags.RecordDefaults);
            recorder.AddObject(basket2.basketTop.transform, RecordObject.RecordFlags.RecordDefaults);
        }

        // Raise QuickGame Event
        if (isTutor)
        {
            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.TutorialStarted);
        }
        else if (isFastGame && !pp.demo)
        {
            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.QuickgameStarted);
        }
    }

    /// <summary>
    /// Timers advance every frame, including during the intro and while paused, when deltaTime is
    /// 0.
    /// </summary>
    void Update()
    {
        timer += deltaTime;
        timerSound += deltaTime;
        life += deltaTime;

        timeSincePrepareKickoff += deltaTime;
        timeSinceLastShoeSound += deltaTime;
        timeSinceLastCrowdOverlay += deltaTime;

        if(pp.autoRun)
        {
            this.joypad.showControls = false;
            this.getAutoRunTouch();
        }

        // During the intro only doIntro runs; during replay playback none of the game logic runs.
        if (intro != 0)
        {
            doIntro();
        }
        else if (!playbackModeActive)
        {
            if (isTutor)
            {
                ShowTutor();
            }
            else if (pp.autoRun)
            {
                ShowAutorunInfo();
            }
            else if (pp.level == 0)
            {
                ShowEasyGameInfo();
            }

            // Fixed order: restarts first, then checkBall reacts to the ball, changeControl and
            // updateSticks move players, and updateTime and endPeriodAndGame advance the clock, so
            // flags set late in one frame are acted on at the start of the next.
            moveCamera();
            gameStarters();
            freeThrow();
            checkBall();
            changeControl();
            updateSticks();
            updateReferee();
            updateChearleaders();
            updateTime();
            endPeriodAndGame();

            recording();
        }
    }

    /// <summary>
    /// Commits the frame that recording flagged in this frame's Update.
    /// </summary>
    public void LateUpdate()
    {
        if (this.recordedFrame && isRecordingSupported)
        {
            this.recordedFrame = false;
            recorder.RecordNextFrame();
        }
    }

    /// <summary>
    /// Camera selection by priority: the winner after the match, a goal camera while dunking, the
    /// ball during free throws, a goal camera after a score, otherwise the ball with a lead. During
    /// kickoff the lead decays by 75% per frame; during a throw-in it grows by 0.25 per frame
    /// toward the taking team's attack side.
    /// </summary>
    void moveCamera()
    {
        if (kickoff != 0 || throwin != 0)
        {
            if (kickoff != 0)
            {
                cameraShiftX *= 0.25f;
            }
            else
            {
                cameraShiftX += ((throwin == (int)Out.Throwin1) ? 0.25f : -0.25f);
            }
            cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (hadBall != -1)
        {
            if (stick[hadBall].team == Team.Team1 && stick[hadBall].runDir.x < 0)
            {
                cameraShiftX *= 0.25f;
            }
            else
            {
                cameraShiftX += (stick[hadBall].team == Team.Team1 ? 0.25f : -0.25f);
            }
        }

        // The lead is capped at ±4 with a narrow field of view (≤ 10) and ±5 otherwise, so after
        // 16–20 frames it sits at the cap.
        float x = (this.mainCamera.fov <= 10 ? 4f : 5f);
        cameraShiftX = Mathf.Clamp(cameraShiftX, -x, x);

        if (won != Team.NotSet && timer > 2)
        {
            cameraMove.Follow(won == Team.Team1 ? stick[0].gameObject : stick[5].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (IsDunking())
        {
            // The goal camera tween only starts while the camera is still following an object.
            if (cameraMove.follow != null)
            {
                Camera cam = stick[hasBall].team == Team.Team1 ? cameraGoal2 : cameraGoal1;
                cameraMove.TransformTo(cam.transform, 0.5f, 1.0f);
            }
        }
        else if (freethrow != 0 || won != Team.NotSet)
        {
            cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (goal != 0)
        {
            if (cameraMove.follow != null)
            {
                Camera cam = goal == 1 ? cameraGoal2 : cameraGoal1;
                cameraMove.TransformTo(cam.transform, 0, 1);
            }
        }
        else
        {
            cameraMove.Follow(ball.gameObject, cameraShiftX, cameraMove.basePos.y, cameraMove.basePos.z);
        }
    }

    /// <summary>
    /// Turns the current holder into a fouled player: the other team is charged with a two-shot
    /// foul, the holder faints and the ball is knocked loose. foul holds a team number, matching
    /// what gameStarters expects.
    /// </summary>
    public void TestFreethrow()
    {
        if (hasBall != -1)
        {
            foul = stick[hasBall].team == Team.Team1 ? (int)Team.Team2 : (int)Team.Team1;
            fouled = stick[hasBall].KI;
            shotPoints = 2;
            freethrowCnt = shotPoints;
            getBall = -1;
            hadBall = hasBall;
            hasBall = -1;
            timer = 0;
            stick[hadBall].doFaint();
            ball.setAcceleration(UnityEngine.Random.Range(-8.0f, 8.0f), 10, UnityEngine.Random.Range(-8.0f, 8.0f));
        }
    }

    /// <summary>
    /// Spawns 30 test balls in three columns and shoots one per second from BALLBESTSHOT_Y.
    /// testBall rises by one and then by nine after each shot, so balls 0, 10 and 20 are shot and
    /// the loop stops at 30.
    /// </summary>
    void Tests()
    {
        cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);

        if (balls == null)
        {
            balls = new Ball[30];
            balls[0] = ball;
            for (int i = 1; i < 30; i++)
            {
                balls[i] = Instantiate(ball);
                balls[i].shadow = Instantiate(balls[0].shadow);
            }
            ball.reset(-8.5f, 0, 0);
            for (int i = 1; i < 10; i++)
            {
                balls[i].reset(-11, 0, -8.0f + i * 1.6f);
            }
            for (int i = 10; i < 20; i++)
            {
                balls[i].reset(-8, 0, -8.0f + (i - 10) * 1.6f);
            }
            for (int i = 20; i < 30; i++)
            {
                balls[i].reset(-5, 0, -8.0f + (i - 20) * 1.6f);
            }
            testBall = 0;
        }

        if (life >= 1 && testBall < 30)
        {
            hasBall = -1;
            cameraMove.Follow(balls[testBall].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
            balls[testBall].y = BALLBESTSHOT_Y;
            balls[testBall++].shotTo(-1, 0);
            life = 0;
            testBall += 9;
        }
    }

    /// <summary>
    /// Records state only while playing and at least one second after the last kickoff setup;
    /// LateUpdate commits the recorded frame.
    /// </summary>
    public void recording()
    {
        if (isRecordingSupported && !IsPause() && timeSincePrepareKickoff >= 1.0f)
        {
            this.recordedFrame = true;
            recorder.Record(time, deltaTime);
        }
    }

    /// <summary>
    /// Entering playback saves every recorded object's live state and stops the dance music;
    /// leaving restores them. The flag that freezes Update is set last, after every stick and the
    /// ball have switched mode.
    /// </summary>
    public void OnPlayback(bool playbackMode)
    {
        if (playbackMode)
        {
            recorder.SaveObjects();
            audioSourceDance.Stop();
        }
        else
        {
            recorder.RestoreObjects();
        }

        foreach (Stick o in stick)
        {
            o.OnPlayback(playbackMode);
        }
        foreach (Stick o in chearleader)
        {
            o.OnPlayback(playbackMode);
        }
        foreach (Stick o in referee)
        {
            o.OnPlayback(playbackMode);
        }
        ball.OnPlayback(playbackMode);

        playbackModeActive = playbackMode;
    }

    /// <summary>
    /// Runs only in open play for outs, goals and fouls; free-throw goals and ring hits are checked
    /// in every state.
    /// </summary>
    void checkBall()
    {
        if (isGameRunning)
        {
            if (hadBall != -1)
            {
                this.lastTouch = this.hadBall;
            }
            // Before anyone has touched the ball, stick 0 counts as the last toucher, so an out
            // can always be given to a team.
            if (this.lastTouch == -1)
            {
                this.lastTouch = 0;
            }

            // The basket at +x belongs to Team1's attack, so a goal there scores for Team1.
            if (ball.isGoal)
            {
                goal = ball.x > 0 ? 1 : 2;
            }

            // An out needs the ball to be airborne for more than 0.2 s, so a ball lying on the
            // line during a pick-up is not called. The team of the last toucher loses the ball.
            if (ball.x > HALFX || ball.x < -HALFX || ball.z > HALFZ || ball.z < -HALFZ)
            {
                if (ball.flyTime > 0.2f)
                {
                    this.out_ = (int)(stick[this.lastTouch].team == Team.Team1 ? Out.Throwin2 : Out.Throwin1);
                }
            }
            // When the shot clock runs out, the other team takes the ball on the baseline the
            // holder was attacking, and that spot is not replaced by the ball position below.
            bool shotClockOut = false;
            if (this.timeShot < 0.1f && this.hasBall != -1)
            {
                this.out_ = (int)(stick[this.hasBall].team == Team.Team1 ? Out.Throwin2 : Out.Throwin1);
                this.outPos = new Vector3(stick[this.hasBall].team == Team.Team1 ? HALFX : -HALFX, 0, 0);
                shotClockOut = true;

                PlayWhistle(Whistle.Intervention);
            }
            else if (out_ != 0)
            {
                PlayWhistle(Whistle.KickOff);
            }

            if (foul != 0)
            {
                if (foul == 1)
                {
                    foul = (int)Out.Foul1;
                }
                else if (foul == 2)
                {
                    foul = (int)Out.Foul2;
                }
            }

            // Any stoppage freezes all ten players and records where the ball was, which later
            // becomes the throw-in spot.
            if (out_ != 0 || goal != 0 || foul != 0)
            {
                timer = 0;

                if (!shotClockOut)
                {
                    this.outPos = new Vector3(ball.x, 0, ball.z);
                }

                for (int i = 0; i < sticks; i++)
                {
                    this.stick[i].dontRun = true;
                }

                // shotPoints was set when the ball left the hand (1, 2 or 3). A two-pointer counts
                // as a field goal only if it was not a dunk.
                if (goal != 0)
                {
                    stat_score[goal] += shotPoints;
                    stat_fieldgoals[goal] += (shotPoints == 2 && !ball.dunking) ? 1 : 0;
                    stat_dunk[goal] += ball.dunking ? 1 : 0;
                    stat_3points[goal] += (shotPoints == 3) ? 1 : 0;

                    if (goal == (int)Team.Team1 && !(pp.demo || isTutor || isParty || isMultiplayer))
                    {
                        if (shotPoints == 2)
                        {
                            unlockAchievementAtNextThrowin = Defs.Achievements.FieldGoalInGame_1;
                        }
                        else if (shotPoints == 3)
                        {
                            unlockAchievementAtNextThrowin = Defs.Achievements.ThreePointerInGame;
                        }

                        // Windows of four points catch the crossing of 10 and 20 for any basket
                        // worth up to 3; e.g. a three from 8 lands on 11 and qualifies. This
                        // overrides the per-shot achievement picked just above.
                        if (stat_score[1] >= +10 && stat_score[1] <= +13)
                        {
                            unlockAchievementAtNextThrowin = Defs.Achievements.PointsInGame_10;
                        }
                        else if (stat_score[1] >= +20 && stat_score[1] <= +23)
                        {
                            unlockAchievementAtNextThrowin = Defs.Achievements.PointsInGame_20;
                        }
                    }

                    // In party mode the party player's round and total points are updated and
                    // saved right away.
                    if(isParty)
                    {
                        if(goal == (int)Team.Team1)
                        {
                            pp.partyPlayer.goalsSelfRound  += shotPoints;
                            pp.partyPlayer.goalsSelfTotal  += shotPoints;
                        }
                        else if(goal == (int)Team.Team2)
                        {
                            pp.partyPlayer.goalsOtherRound += shotPoints;
                            pp.partyPlayer.goalsOtherTotal += shotPoints;
                        }

                        GameEngineSingleton<GameEngineStorage>.Instance.Save();
                    }

                    if (isGraveyard)
                    {
                        PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero, 1);
                    }

                    PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero, 1);

                    // Rewards count only for a scoring team that has a human player; each point is
                    // booked one at a time.
                    if ((HasPlayers((Team)goal)) && !isTutor)
                    {
                        if (shotPoints == 1)
                        {
                            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FreeThrowsCompleted);
                        }
                        for (int i = 0; i < shotPoints; i++)
                        {
                            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.Points);
                        }
                        if (shotPoints == 3)
                        {
                            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.ThreePointers);
                        }
                    }

                    if (isTutor == false && isGraveyard == false)
                    {
                        mainCamera.GetComponent<CameraMove>().Shake(2.0f);
                    }
                }

                hadBall = hasBall;
                hasBall = -1;
                timer = 0;
            }
        }
        // Free-throw goals are checked outside isGameRunning, since isSpecial stays true during
        // free throws. The goal == 0 check books each make once; prepareFreethrow resets goal for
        // the next attempt.
        if (freethrow != 0)
        {
            if (goal == 0 && ball.isGoal)
            {
                goal = ball.x > 0 ? 1 : 2;
                stat_score[goal] += 1;

                if ((HasPlayers((Team)goal)) && !isTutor)
                {
                    GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FreeThrowsCompleted);
                    GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.Points);
                }

                PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero, 1);
            }
        }

        // A ring hit ends possession: holder and receiver are cleared so anyone can rebound, while
        // lastTouch keeps the shooter for the out rule.
        if (ball.hitRing && hadBall != -1)
        {
            if (isTutor == false && isGraveyard == false)
            {
                PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero, 1);
            }

            if (hadBall != -1)
            {
                this.lastTouch = this.hadBall;
            }
            this.getBall = -1;
            this.hasBall = -1;
            this.hadBall = -1;
        }
    }

    /// <summary>
    /// Starts each restart once its wait is over and drives the button handling while players walk
    /// back to their restart spots.
    /// </summary>
    void gameStarters()
    {
        // Called only for its side effect: it points joypad.currentJoypad at the player
        // controlling the holder, or at slot 4 when none does, before the button checks below.
        HasCtrl(hasBall);

        // start after goal
        if (goal != 0 && freethrowCnt == 0)
        {
            Team t = Team.NotSet;
            if (HasPlayers(Team.Team1) && HasPlayers(Team.Team2))
            {
                t = (Team)goal;
            }
            if (timer > 2 || (timer > 1 && joypad.ButtonPush(0, true, t)))
            {
                if (goal == (int)Team.Team1)
                {
                    out_ = (int)Out.Goalkick2;
                }
                else if (goal == (int)Team.Team2)
                {
                    out_ = (int)Out.Goalkick1;
                }
                prepareGoalkick();
            }
        }
        // start out of board
        if (out_ != 0 && end == 0)
        {
            Team t = Team.NotSet;
            if (out_ == (int)Out.Goalkick1 || out_ == (int)Out.Throwin1)
            {
                t = Team.Team1;
            }
            else
            {
                t = Team.Team2;
            }
            if (timer > 2 || (timer > 1 && joypad.ButtonPush(0, true, t)))
            {
                if (out_ == (int)Out.Throwin1 || out_ == (int)Out.Throwin2)
                {
                    prepareThrowin();
                }
            }
        }
        // start after foul
        if (foul != 0 && end == 0)
        {
            // A single whistle inside the 0.25–0.75 s window; the timer jumps by 0.5 to leave the
            // window. After 2.5 s the fouled team, the one not in foul, shoots as many free throws
            // as shotPoints.
            if (timer > 0.25f && timer < 0.75f)
            {
                timer += 0.5f;
                PlayWhistle(Whistle.Intervention);
            }
            if (timer > 2.5f)
            {
                freethrow = foul == 1 ? (int)Team.Team2 : (int)Team.Team1;
                freethrowCnt = shotPoints;

                prepareFreethrow();
            }
        }

        // start kick off
        if (kickoff != 0 && start == 0)
        {
            // The kickoff waits until stick 9 stands on its spot, holding the timer between 0 and
            // 0.5. Once it is there, the whistle blows when the timer reaches 1 s.
            if (distToRunTo(9) > BLOCKX * 0.1f)
            {
                timer = rnd(0f, 0.5f);
            }
            if (timer >= 1.0f && timer < 1.5f)
            {
                timer = 1.5f;
                start = 1;
                joypad.ButtonReset(0, true);
                PlayWhistle(Whistle.KickOff);
            }
        }
        // start kick off manually
        if (period > 1 && kickoff != 0 && start == 0 && joypad.ButtonPush(0, true))
        {
            foreach (Stick i in stick)
            {
                if (distToRunTo(i) > 0.1f)
                {
                    i.pos3d = i.runTo;
                }
            }
        }

        // back to kick off position
        if (kickoff != 0 || throwin != 0 || freethrow != 0)
        {
            if ((throwin != 0 || freethrow != 0) && hasBall == -1)
            {
                timer = 0;
            }
            else if (distToRunTo(hasBall) > BLOCKX * 0.1f)
            {
                timer = 0;
            }

            // Buttons are cleared during a short settling window (0.5 s for humans outside demo, 1
            // s for AI holders) and until the kickoff has started. Later, in demo, for AI holders
            // or after 10 s, joypad.button1 is set to 1 for free throws and −1 otherwise, which
            // gameStarters also uses to start the restart without a human.
            if ((pp.demo == false && timer <= 0.5f) || (HasCtrl(hasBall) == false && timer <= 1f) || (start == 0 && freethrow == 0))
            {
                joypad.ButtonReset(0, false);
                if (kickoff == 0)
                {
                    this.touchEndNodeSpace = Vector3.zero;
                }
            }
            else if (pp.demo || (HasCtrl(hasBall) == false || timer > 10))
            {
                joypad.button1 = (freethrow != 0 ? 1 : -1);
            }
        }
    }

    /// <summary>
    /// Counts down free throws. The last one ends on a make, a ring hit, a ball past the baseline
    /// or a bounce; any earlier one only ends after three seconds of flight and is then set up
    /// again. For a two-shot foul the first attempt therefore always waits those three seconds.
    /// </summary>
    void freeThrow()
    {
        if (freethrow != 0 && hasBall == -1)
        {
            if (freethrowCnt == 1 && (ball.isGoal || ball.hitRing || Mathf.Abs(ball.x) > HALFX || ball.bounce))
            {
                freethrowCnt--;
            }
            else if (ball.flyTime > 3)
            {
                freethrowCnt--;
                prepareFreethrow();
            }
            // With no attempts left the free-throw phase ends; a made last shot then lets
            // gameStarters start the goal-kick restart.
            if (freethrowCnt == 0)
            {
                joypad.ButtonReset(0, false);
                freethrow = 0;
            }
        }
    }

    /// <summary>
    /// At most one footstep sound per 0.2 s, played only when GetRandomBool(20) succeeds, with a
    /// random pitch of 0.9–1.1 and volume of 0.4–0.6; graveyard matches use the skeleton set.
    /// </summary>
    public void TryPlayShoeSound()
    {
        if (this.timeSinceLastShoeSound > 0.2f && GameEngineMath.GetRandomBool(20))
        {
            AudioClip audioClip = null;

            if (this.isGraveyard)
            {
                int rnd = UnityEngine.Random.Range(0, this.audioClipsShoesSkeleton.Length);
                audioClip = this.audioClipsShoesSkeleton[rnd];
            }
            else
            {
                int rnd = UnityEngine.Random.Range(0, this.audioClipsShoes.Length);
                audioClip = this.audioClipsShoes[rnd];
            }

            this.audioSourceShoes.pitch  = UnityEngine.Random.Range(0.9f, 1.1f);
            this.audioSourceShoes.volume = UnityEngine.Random.Range(0.4f, 0.6f);
            this.audioSourceShoes.PlayOneShot(audioClip);
            this.timeSinceLastShoeSound = 0;
        }
    }

    /// <summary>
    /// Outside kickoffs the referee shadows the ball along the sideline: x = 0.9·ball.x clamped to
    /// ±9.8, z = HALFZ + ball.z/HALFZ·2·BLOCKZ clamped to 0–9. A ball at z = 0 gives z = 7.5 and
    /// one at z = −7.5 gives 4.5. The target only moves when it changes by more than BLOCKX, which
    /// avoids twitching.
    /// </summary>
    void updateReferee()
    {
        if (kickoff == 0)
        {
            referee[0].dontMove = false;
            // follow the ball, but not too far sideways
            float tx = Mathf.Clamp(ball.x * 0.9f, -9.8f, +9.8f);
            float tz = Mathf.Clamp(HALFZ + ball.z / HALFZ * BLOCKZ * 2, 0, 9);
            if (distance(referee[0].runTo.x, referee[0].runTo.z, tx, tz) > BLOCKX)
            {
                referee[0].runTo.x = tx;
                referee[0].runTo.z = tz;
            }
            referee[0].rotationFixed = false;
        }
        else
        {
            // During kickoff, once the swipe image has moved above 0, the referee is placed at the
            // centre spot facing 90° and holds the ball until the whistle.
            if (hud.swipeImage.transform.position.y > 0 && !referee[0].rotationFixed)
            {
                referee[0].doStand();
                referee[0].pos3d.Set(0, 0, 0.9f);
                referee[0].runTo = referee[0].pos3d;
                referee[0].rot3d = referee[0].rot3dnow = 90;
                referee[0].rotationFixed = true;
            }
            if (start == 0 && referee[0].rotationFixed)
            {
                referee[0].holdingBall = true;
            }
        }
        // After the period end the referee walks to just beside center, dances there, takes the
        // camera, and the ball is released from any fixed position.
        if (end > 1 && timer > 1)
        {
            referee[0].runTo.Set(((referee[0].pos3d.x < 0) ? -BLOCKX : BLOCKX), 0, 4.5f);
            referee[0].dontRun = false;
            if (distToRunTo(referee[0]) < BLOCKX)
            {
                referee[0].doDance(UnityEngine.Random.Range(0, DANCEANIMATIONS));
            }
            cameraMove.Follow(referee[0].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
            ball.fixedPos = Vector3.zero;
        }
        else
        {
            // The referee only walks while within three BLOCKX of center along x; farther out he
            // runs.
            referee[0].dontRun = (Mathf.Abs(referee[0].pos3d.x) > BLOCKX * 3);
        }
    }

    void updateChearleaders()
    {
        foreach (Stick c in chearleader)
        {
            if (c.gameObject.activeSelf)
            {
                // Graveyard cheerleaders use dance 4, the others dance 1.
                int anim = isGraveyard ? 4 : 1;
                c.doDance(anim);
            }
        }
    }

    void PlayWhistle(Whistle whistle)
    {
        this.PlayWhistle(whistle, Vector3.zero);
    }

    /// <summary>
    /// Period end sounds the horn and game end the end whistle. Interventions pick, with
    /// GetRandomBool(90), an index from 1 to Length − 2 (Random.Range excludes its int maximum),
    /// otherwise index 0. Kickoff and out use index 0.
    /// </summary>
    void PlayWhistle(Whistle whistle, Vector3 point)
    {
        switch (whistle)
        {
            case Whistle.GameEnd:
                PlayRecordableAudioClip(this.audioClipWhistleEnd, point, 1);
                break;
            case Whistle.PeriodEnd:
                PlayRecordableAudioClip(this.audioClipHorn, point, 1);
                break;
            case Whistle.Intervention:
                int np = 0;
                if (GameEngineMath.GetRandomBool(90))
                {
                    int max = this.audioClipWhistle.Length;
                    np = UnityEngine.Random.Range(1, max - 1);
                }
                AudioClip clip = this.audioClipWhistle[np];
                PlayRecordableAudioClip(clip, point, 1);
                break;
            default:
                PlayRecordableAudioClip(this.audioClipWhistle[0], point, 1);
                break;
        }
    }

    /// <summary>
    /// For each human player who neither controls the holder nor the pass receiver, picks a
    /// teammate to control when the automatic switch is due or on a short tap of button 1
    /// (0.033–0.5 s). It is skipped during kickoffs and free throws.
    /// </summary>
    void changeControl()
    {
        if (kickoff != 0)
        {
            return;
        }

        for (int pi = 0; pi < pp.players; pi++)
        {
            if ((int)pp.playersTeam[pi] == 0)
            {
                continue;
            }
            if (hasCtrl[pi] == getBall)
            {
                continue;
            }
            joypad.currentJoypad = pi;

            bool forceSet = false;
            if (start != 0 && joypad.ButtonPushEnd(1))
            {
                forceSet = (joypad.buttonPressTime > 0.0333f && joypad.buttonPressTime < 0.5f);
            }

            if (hasBall != hasCtrl[pi])
            {
                if (evalCtrl >= 2 || forceSet)
                {
                    if (freethrow == 0)
                    {
                        // The pick has the lowest weighted distance to the ball. On defense, a
                        // stick more than BLOCKX away and farther toward its own attack side than
                        // the ball gets +BLOCKX. With the ball in its own team's hands, a stick
                        // not at least BLOCKX ahead of the ball gets +BLOCKX. Being farther from
                        // the court's long axis than the ball adds the z gap.
                        float towards = 1;
                        if (pp.playersTeam[pi] == Team.Team2)
                        {
                            towards = -towards;
                        }

                        float mind = 9999;
                        int minWho = -1;
                        int addTeam = (pp.playersTeam[pi] == Team.Team1) ? 0 : 5;
                        for (int ap = addTeam; ap < (5 + addTeam); ap++)
                        {
                            if (!stick[ap].active)
                            {
                                continue;
                            }
                            // On a tap the sticks that are already controlled are skipped, so
                            // repeated taps move control to another player. The HasCtrl call
                            // leaves currentJoypad on this player.
                            if (forceSet && HasCtrl(ap, false))
                            {
                                continue;
                            }
                            float d = distToBall(ap);
                            if (hasBall != -1)
                            {
                                if (stick[hasBall].team != pp.playersTeam[pi])
                                {
                                    if (stick[ap].pos3d.x * towards > ball.x * towards && d > BLOCKX)
                                    {
                                        d += BLOCKX;
                                    }
                                }
                                else
                                {
                                    if (stick[ap].pos3d.x * towards < ball.x * towards + BLOCKX)
                                    {
                                        d += BLOCKX;
                                    }
                                }
                            }
                            if (Mathf.Abs(stick[ap].pos3d.z) > Mathf.Abs(ball.z))
                            {
                                d += Mathf.Abs(stick[ap].pos3d.z - ball.z);
                            }
                            if (d < mind)
                            {
                                mind = d;
                                minWho = ap;
                            }
                        }
                        if (minWho != -1)
                        {
                            SetCtrl(minWho, pi);
                        }
                        if (pp.autoRun == false && forceSet)
                        {
                            joypad.ButtonReset(0, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the per-player logic for all ten sticks in index order, then the team-wide chase and
    /// defense logic in open play.
    /// </summary>
    void updateSticks()
    {
        passTarget = -1;
        if (HasCtrl(hasBall) && freethrow == 0)
        {
            passTarget = StickOnUserPassline(hasBall);
        }

        // While the ball is held at a fixed position during an out, it gets a push along its
        // direction and downward.
        if (ball.fixedPos != Vector3.zero)
        {
            if (out_ != 0)
            {
                ball.setAcceleration(ball.dir.x * 8, -8, ball.dir.z * 8);
            }
        }

        for (int i = 0; i < sticks; i++)
        {
            if (!stick[i].active)
            {
                // Inactive sticks are parked in a row just beyond the +z sideline, 1.4 apart along
                // x, each nudged outward by c[i]·0.02·BLOCKZ so that they don't line up exactly.
                int[] c = { 8, 3, 6, 3, 7, 9, 5, 4, 8, 3, 7, 1, 4, 6, 2, 9, 5, 2, 3, 0, 0, 0 };
                stick[i].pos3d.x = -HALFX + i * 1.4f;
                stick[i].pos3d.z = HALFZ + 0.5f + c[i] * BLOCKZ * 0.02f;
                stick[i].runTo = stick[i].pos3d;
                continue;
            }
            if (intro != 0)
            {
                continue;
            }
            // After a goal with no free throws left, the scoring team runs to a celebration area
            // near the end the ball is at and cheers, while the other team jogs to its defensive
            // bases. The crowd loop is only handled for stick 0, so it is triggered once per frame
            // at most. The tutorial sends everyone to base.
            if (goal != 0 && freethrowCnt == 0)
            {
                if (isTutor == false)
                {
                    if (i == 0 && timerSound > 4f)
                    {
                        timerSound = 0;
                        if (isGraveyard)
                        {
                            PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero, 1);
                        }
                        else
                        {
                            PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero, 1);
                        }
                    }

                    stick[i].dontRun = false;
                    if ((int)stick[i].team == goal)
                    {
                        // The celebration spot is renewed at most once a second per player; sin of
                        // the KI spreads the players around it.
                        if (stick[i].life > 1.0f)
                        {
                            stick[i].life = 0;
                            stick[i].runTo.Set(
                                ((ball.x < 0) ? (-7.5f * BLOCKX) : (7.5f * BLOCKX)) + Mathf.Sin(stick[i].KI) * BLOCKX,
                                0,
                                -3 + Mathf.Sin(stick[i].KI * 1.2f) * BLOCKZ * 0.5f
                            );
                            if (goalChearType != 0 && distToRunTo(i) < BLOCKX)
                            {
                                stick[i].doChear(goalChearType);
                            }
                        }
                        if (goalChearType == 0 && CCRANDOM_0_1() < 0.035f)
                        {
                            stick[i].doChear(0);
                        }
                    }
                    else
                    {
                        stick[i].dontRun = true;
                        stick[i].defend = false;
                        RunToBase(i, (int)Team.NotSet, false);
                    }

                    continue;
                }

                stick[i].dontRun = true;
                stick[i].defend = false;
                RunToBase(i, (int)Team.NotSet, false);

                continue;
            }
            // During period end and fouls players keep their last targets; endPeriodAndGame moves
            // them.
            if (end != 0 || foul != 0)
            {
                continue;
            }
            if (isSpecial)
            {
                SpecialAI(i);
            }
            else if (out_ == 0)
            {
                GameAI(i);
            }

            // Loose-ball rebounds, interceptions and jump catches are checked for every stick
            // after its phase AI, so a catch can override a target set above.
            if (hasBall == -1 && isGameRunning && ball.hitRing && stick[i].blockJump == 0)
            {
                ReboundJump(i);
            }
            if (isGameRunning && stick[i].canRun())
            {
                Intercept(i);
            }
            if (isGameRunning && kickoff == 0 && hasBall == -1 && stick[i].blockJump != 0)
            {
                JumpCatch(i);
            }
        }

        if (isGameRunning)
        {
            if (hasBall == -1)
            {
                GoForBall();
            }
            Defend();
        }
    }

    /// <summary>
    /// Books one frame of possession per team into stat_ball, then advances the game and shot
    /// clocks.
    /// </summary>
    void updateTime()
    {
        if (hadBall != -1 && isGameRunning)
        {
            stat_ball[(int)stick[hadBall].team]++;
        }

        // A throw-in outside the tutorial removes 60 clock units per real second, a fixed time
        // cost per throw-in.
        if (throwin != 0 && isTutor == false)
        {
            time -= 1f * deltaTimeFactor;
        }
        else if (!isGameRunning || IsPause() || IsDunking())
        {
            time = time;
        }
        else if (time > 0)
        {
            // The tutorial never runs the game clock down, but its shot clock still runs.
            if (isTutor == false)
            {
                time -= timeStep * deltaTimeFactor;
            }

            timeShot -= 2.0f * deltaTime;
            if (timeShot < 0)
            {
                timeShot = 0;
            }

            deltaTimeForAnalyticsSum += deltaTime;
            deltaTimeForAnalyticsCount ++;
        }

        // The shot clock resets to 24 on a change of possession between teams or while a shot is
        // on its way to the basket.
        if ((isGameRunning && lastTouch != -1 && hasBall != -1 && stick[lastTouch].team != stick[hasBall].team) || ball.isShotOnGoal)
        {
            this.timeShot = 24;
        }
    }

    /// <summary>
    /// When time reaches zero the horn (or a whistle in the graveyard) sounds and end becomes 1, so
    /// play continues while a shot is in the air. Once no shot is on goal, every restart flag is
    /// cleared and end becomes 2.
    /// </summary>
    void endPeriodAndGame()
    {
        // end current period
        if (time <= 0 && end == 0)
        {
            time = 0;
            end = 1;
            timer = 0;

            if (isGraveyard)
            {
                PlayWhistle(Whistle.KickOff);
            }
            else
            {
                PlayWhistle(Whistle.PeriodEnd);
            }
        }

        if (end == 1 && ball.isShotOnGoal == false)
        {
            end = 2;
            timer = 0;
            timerSound = 0;
            goal = 0;
            freethrow = throwin = foul = kickoff = 0;
            // A match only ends after the fourth or a later period with unequal scores; a tie
            // leads to another period, which preparePeriod makes a 300*60 overtime.
            if (period >= 4 && stat_score[(int)Team.Team1] != stat_score[(int)Team.Team2])
            {
                endMatch = 1;
            }

            audioSourceDance.Play();
        }

        if (end == 0 && this.isTutor == false)
        {
            CheckCrowdOverlays();
        }

        // end match
        if (endMatch == 1)
        {
            endMatch++;
            PlayRecordableAudioClip(this.audioClipCrowdGoal, Vector3.zero, 1);
            if (stat_score[(int)Team.Team1] > stat_score[(int)Team.Team2])
            {
                this.won = Team.Team1;
            }
            else if (stat_score[(int)Team.Team2] > stat_score[(int)Team.Team1])
            {
                this.won = Team.Team2;
            }
            else
            {
                this.won = Team.NotSet;
            }

            if (this.won == Team.Team1 && !(this.pp.demo || this.isTutor || this.isParty || this.isMultiplayer))
            {
                GameEngineSingleton<SeasonManager>.Instance.submitScoreAndAchievement(this.pp.selectedTeam1, this.pp.selectedTeam2, (stat_score[1] - stat_score[2]), this.pp.level);
            }

            if (!(this.pp.demo || this.isTutor))
            {
                GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.GamesPlayed);
            }
            if ((this.won == Team.Team1 || this.won == Team.Team2) && HasPlayers(won))
            {
                GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.GamesWon);
            }
   
            if (this.isFastGame || this.isGraveyard)
            {
                if (!this.isMultiplayer)
                {
                    GameEngineSingleton<SeasonManager>.Instance.saveTrophy(this.pp.selectedGameModeDefinition, this.pp.selectedTeam1, this.won == Team.Team1 ? SeasonManager.Trophy.Winner : SeasonManager.Trophy.Player);
                }
            }
            if (this.isSeason) // season   
            {
                GameEngineSingleton<SeasonManager>.Instance.simuRound(this.pp.selectedGameModeDefinition.seasonDefinition, this.pp.selectedTeam1, this.pp.selectedTeam2, this.won, stat_score[1], stat_score[2]);
            }

            if (deltaTimeForAnalyticsCount != 0)
            {
                // Average frame rate rounded down to a multiple of 5; for an average frame time of
                // 0.0175 s, 1/0.0175 = 57.1 becomes 57 and then 55.
                int avgFPS = (int) (1 / (deltaTimeForAnalyticsSum / deltaTimeForAnalyticsCount));
                avgFPS = avgFPS / 5;
                avgFPS = avgFPS * 5;
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Quality", new Dictionary<string, object>() { { "AvgFPS", avgFPS.ToString() + " FPS" }, { "Quality", "Quality " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel() } });
            }
        }
        // Three seconds after the result is booked, the stats screen opens once.
        if (endMatch == 2 && timer > 3)
        {
            endMatch++;
            hud.ShowStatsAfterGame();
        }

        // From end = 2 on: half a second after the period ends, a ball still held is thrown up by
        // its holder if the holder can run, and possession is cleared so the ball bounces freely.
        // end goes up by one each frame here.
        if (end > 1)
        {
            // shotclock runs out
            if (hasBall != -1 || ball.fixedPos != Vector3.zero)
            {
                if (timer > 0.5f)
                {
                    if (hasBall != -1)
                    {
                        if (stick[hasBall].canRun())
                        {
                            stick[hasBall].doRefThrowUp();
                            ball.setAcceleration(
                                rnd(-5f, 5f),
                                rnd(10f, 15),
                                rnd(-5f, 5f)
                            );
                        }
                    }

                    hasBall = -1;
                    hadBall = -1;
                    getBall = -1;
                }
            }

            end++;

            if (timerSound > 3f)
            {
                timerSound = 0;
                if (isGraveyard)
                {
                    PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero, 1);
                }
                else
                {
                    PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero, 1);
                }
            }
        }

        // Between periods the next one starts after 59 s (10 s in demo) or on a button press after
        // 2 s; the match end blocks this.
        if (period >= 1)
        {
            if (end != 0 && endMatch == 0)
            {
                if (timer > (pp.demo ? 10f : 59f) || (timer > 2 && joypad.ButtonPush(0, true)))
                {
                    preparePeriod();
                    prepareKickoff();
                    end = 0;
                    start = 0;
                }
            }
        }

        if (end != 0)
        {
            for (int i = 0; i < sticks; i++)
            {
                if (!stick[i].active)
                {
                    continue;
                }
                stick[i].defend = false;
                // Before the final result, and for the losing team afterwards, players walk off
                // one after another once end passes 15 + 10·role + 10·index frames; e.g. stick 2
                // with role Off (3) leaves at frame 65. Players near center line stand farther
                // back.
                if (period < 4 || stick[i].team != won)
                {
                    stick[i].dontRun = true;
                    if (end > 15 + (int)stick[i].role * 10 + i * 10)
                    {
                        if (Mathf.Abs(stick[i].pos3d.x) < BLOCKX)
                        {
                            stick[i].runTo.Set(0, 0, -BLOCKZ * 10 - i * BLOCKZ * 0.25f);
                        }
                        else
                        {
                            stick[i].runTo.Set(0, 0, -BLOCKZ * 5.5f - i * BLOCKZ * 0.25f);
                        }
                    }
                    continue;
                }
                // Winners gather near center at spots spread by sin of KI and cheer at random.
                if (won != Team.NotSet)
                {
                    stick[i].dontRun = false;
                    if (stick[i].team == won)
                    {
                        if (stick[i].life > 1.0f)
                        {
                            stick[i].life = 0;
                            stick[i].runTo.Set(
                                Mathf.Sin(stick[i].KI) * BLOCKX * 0.75f,
                                0,
                                -BLOCKZ + Mathf.Sin(stick[i].KI * 1.2f) * BLOCKZ * 0.75f
                            );
                        }
                        if (CCRANDOM_0_1() < 0.035f)
                        {
                            stick[i].doChear(0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// While the chant plays, its volume follows the distance between the holder and the first
    /// cheerleader, mapped through ScaleValueInvertedWithSourceClamped with the range 7–25 and the
    /// volumes 0.75–0.2, and blended in at 5% per frame. Otherwise a new overlay starts at random:
    /// after 5 quiet seconds there is a 1-in-1650 chance per frame, and outside the graveyard 1 in
    /// 50 of those is the chant.
    /// </summary>
    private void CheckCrowdOverlays()
    {
        if (this.isCheerleaderChanting)
        {
            if (this.audioSourceCrowdOverays.isPlaying == false)
            {
                this.isCheerleaderChanting = false;
            }
            else
            {
                if (hasBall != -1 && stick.Length > hasBall && stick[hasBall] != null && this.chearleader.Length > 0 && this.chearleader[0] != null)
                {
                    Stick stickObj0 = stick[hasBall];
                    Stick stickObj1 = chearleader[0];
                    float dist  = Vector3.Distance(stickObj0.transform.position, stickObj1.transform.position);
                    float value = GameEngineMath.ScaleValueInvertedWithSourceClamped(dist, 7f, 25f, 0.75f, 0.2f);

                    this.audioSourceCrowdOverays.volume = (this.audioSourceCrowdOverays.volume * 0.95f) + (value * 0.05f);
                }
            }
        }
        else
        {
            if (this.end == 0 && this.isTutor == false && this.timeSinceLastCrowdOverlay > 5.0f && UnityEngine.Random.Range(0, 1650) == 1 && this.audioSourceCrowdOverays.isPlaying == false)
            {
                if (this.isGraveyard == false && UnityEngine.Random.Range(0, 50) == 1)
                {
                    this.audioSourceCrowdOverays.PlayOneShot(this.audioClipCheerleaders);
                    this.audioSourceCrowdOverays.volume = 0.3f;
                    this.isCheerleaderChanting = true;
                }
                else
                {
                    if (this.isGraveyard)
                    {
                        int randOverlay = UnityEngine.Random.Range(0, this.audioClipsGraveyardOverlays.Length);

                        this.audioSourceCrowdOverays.volume = 1f;
                        this.audioSourceCrowdOverays.PlayOneShot(this.audioClipsGraveyardOverlays[randOverlay]);
                    }
                    else
                    {
                        int randOverlay = UnityEngine.Random.Range(0, this.audioClipsCrowdOverlays.Length);

                        this.audioSourceCrowdOverays.volume = 1f;
                        this.audioSourceCrowdOverays.PlayOneShot(this.audioClipsCrowdOverlays[randOverlay]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets up a new period: clock length, roles, base positions and speeds, and the referee at the
    /// centre spot. Only the first period of a non-tutorial match gets the intro.
    /// </summary>
    void preparePeriod()
    {
        intro = isTutor ? 0 : 1;
        if (period != 0)
        {
            intro = 0;
        }
        // Pairs of x, z for the five team slots; Team2 uses the same slots mirrored in x.
        // Defensive bases sit near the own basket (−x for Team1) and offensive ones near the
        // opponent's.
        float[] def_pos = { -(BLOCKX * 7.5f), -BLOCKZ, -(BLOCKX * 7.5f), BLOCKZ, -(BLOCKX * 6), -(BLOCKZ * 2.5f), -(BLOCKX * 5), 0, -(BLOCKX * 6), (BLOCKZ * 2.5f) };
        float[] off_pos = { BLOCKX * 5.5f, -BLOCKZ * 3.8f, BLOCKX * 5.5f, BLOCKZ * 3.8f, BLOCKX * 7, -(BLOCKZ * 2), BLOCKX * 3.1f, 0, BLOCKX * 7, (BLOCKZ * 2) };
        Role[] roles = { Role.Def, Role.Def, Role.Off, Role.Mid, Role.Off };

        period++;

        joypad.Reset();
        if (period <= 4)
        {
            time = 720 * 60;
        }
        else
        {
            time = 300 * 60;
        }

        // Roles are given only to sticks whose role is still unset, so a role set earlier survives
        // later periods.
        for (int i = 0; i < sticks / 2; i++)
        {
            if (stick[i].role == Role.NotSet)
            {
                stick[i].role = roles[i];
            }
            if (stick[i + 5].role == Role.NotSet)
            {
                stick[i + 5].role = roles[i];
            }

            stick[i].basePosDef.Set(def_pos[i * 2 + 0], 0, def_pos[i * 2 + 1]);
            stick[i + 5].basePosDef.Set(-def_pos[i * 2 + 0], 0, def_pos[i * 2 + 1]);
            stick[i].basePosOff.Set(off_pos[i * 2 + 0], 0, off_pos[i * 2 + 1]);
            stick[i + 5].basePosOff.Set(-off_pos[i * 2 + 0], 0, off_pos[i * 2 + 1]);
        }

        for (int i = 0; i < sticks; i++)
        {
            // Speed is 0.8 plus 0.2 times the team's averaged defense and offense, plus a level
            // bonus from −0.10 to +0.15. For defense 80 and offense 60 that is 0.8 + 0.14 = 0.94,
            // or 1.04 at level 2.
            float sumpref = (pref_defense[(int)stick[i].team] + pref_offense[(int)stick[i].team]) * 0.5f;
            stick[i].speed = (0.8f + sumpref * 0.2f);
            float[] playerMulti = { -0.10f, +0.0f, +0.10f, +0.15f };
            stick[i].speed += playerMulti[pp.level];

            stick[i].doStand();
        }
        foreach (Stick o in referee)
        {
            o.speed = 0.8f;
        }

        referee[0].doStand();
        referee[0].pos3d.Set(0, 0, 0.9f);
        referee[0].runTo = referee[0].pos3d;

        timeSinceLastCrowdOverlay = 0;
        isCheerleaderChanting = false;
    }

    /// <summary>
    /// Places both teams for the jump ball, clears possession and restart flags and resets the
    /// recorder, so each replay starts at a kickoff.
    /// </summary>
    void prepareKickoff()
    {
        audioSourceDance.Stop();

        timeSincePrepareKickoff = 0;
        recorder.Reset();

        // Pairs of x, z near center for the kickoff; Team2 mirrors x. Every slot except the Mid
        // role gets ±0.25 BLOCKX of random x jitter, so the jumpers on index 3 and 8 stand exactly
        // on their spot.
        float[] def_pos = { -(2.5f * BLOCKX), -(1.1f * BLOCKZ), -(2.5f * BLOCKX), (1.1f * BLOCKZ), -(0.5f * BLOCKX), -(1.3f * BLOCKZ), -(0.4f * BLOCKX), 0, -(0.5f * BLOCKX), (1.3f * BLOCKZ) };
        for (int i = 0; i < sticks / 2; i++)
        {

            float s = 0.25f * BLOCKX;
            if (stick[i].role == Role.Mid)
            {
                s = 0;
            }
            stick[i].runTo.Set(def_pos[i * 2] + (CCRANDOM_MINUS1_1() * s), 0, def_pos[i * 2 + 1]);
            stick[i + 5].runTo.Set(-def_pos[i * 2] + (CCRANDOM_MINUS1_1() * s), 0, def_pos[i * 2 + 1]);
        }
        for (int i = 0; i < sticks; i++)
        {
            stick[i].dontRun = false;
            stick[i].defend = false;
        }
        hasBall = -1;
        hadBall = -1;
        getBall = -1;

        kickoff = 1;
        hasCtrl = new int[] { -1, -1, -1, -1, -1 };
        // Each human player gets the first free stick of their team from these lists, so the
        // jumpers (3 and 8) are controlled first and the next player of the same team gets 4.
        SetCtrls(new int[] { 3, 4, 2, 1 });
        SetCtrls(new int[] { 8, 9, 7, 6 });

        goal = 0;
        out_ = 0;
        throwin = 0;
        freethrow = 0;
        timer = 0;

        timeShot = 24;
        goalChearType = 0;

        kickoffdelay1 = CCRANDOM_MINUS1_1() * (0.5f * 0.5f);
        kickoffdelay2 = CCRANDOM_MINUS1_1() * (0.5f * 0.5f);

        timeSinceLastShoeSound = 0;

        // The swipe transition runs for every kickoff except the first one with an intro, where
        // doIntro starts it.
        if (period > 1 || skipIntro)
        {
            SwipeOverScreenBottomToTop(0.5f, this.hud.swipeImage);
        }
    }

    /// <summary>
    /// The team that conceded restarts from its own baseline at z = −1.5; from there the goal kick
    /// is handled as a normal throw-in.
    /// </summary>
    void prepareGoalkick()
    {
        this.outPos.z = -1.5f;
        if (out_ == (int)Out.Goalkick1)
        {
            this.outPos.x = -HALFX;
        }
        else if (out_ == (int)Out.Goalkick2)
        {
            this.outPos.x = HALFX;
        }
        foreach (Stick s in stick)
        {
            s.doStand();
        }
        prepareThrowin();
    }

    /// <summary>
    /// Turns the pending goal kick or out into a throw-in: picks the spot, sends every player to a
    /// base, hands the ball to the taking team's player whose base is nearest the spot, and clears
    /// all stoppage flags.
    /// </summary>
    void prepareThrowin()
    {

        if (unlockAchievementAtNextThrowin != Defs.Achievements.Nothing)
        {
            GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement((int)unlockAchievementAtNextThrowin);
            unlockAchievementAtNextThrowin = Defs.Achievements.Nothing;
        }

        // reset on catch in tutor
        if (isTutor)
        {
            goal = 0;
            out_ = (int)Out.Throwin1;
            this.outPos = new Vector3(BLOCKX, 0, (outPos.z < 0) ? -HALFZ : HALFZ);
        }

        // fix on ground
        if (out_ == (int)Out.Throwin1 || out_ == (int)Out.Throwin2)
        {
            if (Mathf.Abs(outPos.z) < 3.9f)
            {
                outPos.z = (outPos.z > 0) ? 4.2f : -3.9f;
            }
        }

        if (outPos.z > HALFZ) outPos.z = HALFZ;
        if (outPos.z < -HALFZ) outPos.z = -HALFZ;
        if (outPos.x > HALFX) outPos.x = HALFX;
        if (outPos.x < -HALFX) outPos.x = -HALFX;

        if (out_ == (int)Out.Goalkick1)
        {
            out_ = (int)Out.Throwin1;
        }
        if (out_ == (int)Out.Goalkick2)
        {
            out_ = (int)Out.Throwin2;
        }

        // goal is still set when this comes from a goal kick, which is what lets RunToBase tell
        // after-goal bases from side throw-in bases.
        for (int i = 0; i < sticks; i++)
        {
            stick[i].dontRun = false;
            stick[i].defend = false;
            RunToBase(i, out_ == (int)Out.Throwin1 ? (int)Team.Team1 : (int)Team.Team2, true);
        }

        int addTeam = (out_ == (int)Out.Throwin1 ? 0 : 5);
        float dist = 9999;
        int who = -1;
        for (int i = (0 + addTeam); i < (5 + addTeam); i++)
        {
            if (!stick[i].active)
            {
                continue;
            }
            float d = distance(outPos.x, outPos.z, stick[i].runTo.x, stick[i].runTo.z);
            if (d < dist)
            {
                dist = d;
                who = i;
            }
        }

        // The ball starts 5% outside the line it went out over: along x for baseline spots (|x|
        // from about HALFX), otherwise along z.
        if (Mathf.Abs(outPos.x) >= 13.986f)
        {
            outPos.x *= 1.05f;
        }
        else
        {
            outPos.z *= 1.05f;
        }
        ball.reset(outPos.x, 0, outPos.z);
        getBall = -1;

        hasBall = who;
        hadBall = who;
        SetCtrl(hasBall);
        joypad.ButtonReset(0, true);

        throwin = out_;
        goal = 0;
        out_ = 0;
        foul = 0;
        freethrow = 0;
        timer = 0;
        timeShot = 24;
    }

    /// <summary>
    /// Places both teams for free throws at the basket the shooting team attacks and gives the ball
    /// to the fouled player. The shooting team fills def_pos and the defending team off_pos; x is
    /// mirrored for Team2.
    /// </summary>
    void prepareFreethrow()
    {
        float dir = 1;
        int addDef = 0;
        int addOff = 5;
        int player = fouled;
        int fouledTeamPos = fouled;
        if (freethrow == (int)Team.Team2)
        {
            dir = -1;
            addDef = 5;
            addOff = 0;
            fouledTeamPos -= 5;
        }
        // Slot of the fouled player within its team (0–4).
        fouledTeamPos = Mathf.Clamp(fouledTeamPos, 0, 4);

        ball.reset(BLOCKX * 5.45f * dir, 0, 0);

        float[] def_pos = { BLOCKX * 3.5f, -(BLOCKZ * 1.5f), BLOCKX * 5, BLOCKZ * 3.5f, BLOCKX * 7.3f, -(BLOCKZ * 1.8f), BLOCKX * 5.25f, 0, BLOCKX * 7.3f, BLOCKZ * 1.6f };
        // Slot 3 (5.25 BLOCKX, z = 0) is the free-throw line. The fouled player's slot swaps spots
        // with slot 3, so that player stands on the line. If the fouled player already is in slot
        // 3, player is set to that slot's index (3 or 8) directly.
        if (fouledTeamPos != 3)
        {
            float tx = def_pos[6];
            float tz = def_pos[7];
            def_pos[6] = def_pos[fouledTeamPos * 2];
            def_pos[7] = def_pos[fouledTeamPos * 2 + 1];
            def_pos[fouledTeamPos * 2] = tx;
            def_pos[fouledTeamPos * 2 + 1] = tz;
        }
        else
        {
            player = (freethrow == 1) ? 3 : 8;
        }

        for (int i = 0; i < 5; i++)
        {
            this.stick[addDef++].runTo.Set(def_pos[i * 2] * dir, 0, def_pos[i * 2 + 1]);
        }

        float[] off_pos = { BLOCKX * 4, -(BLOCKZ * 2.8f), BLOCKX * 3.5f, BLOCKZ * 3, BLOCKX * 8, -(BLOCKZ * 1.8f), BLOCKX * 6.5f, -(BLOCKZ * 1.8f), BLOCKX * 8, BLOCKZ * 1.6f };
        for (int i = 0; i < 5; i++)
        {
            this.stick[addOff++].runTo.Set(off_pos[i * 2] * dir, 0, off_pos[i * 2 + 1]);
        }

        for (int i = 0; i < sticks; i++)
        {
            stick[i].dontRun = false;
            stick[i].defend = false;
        }
        getBall = -1;

        hasBall = player;
        hadBall = player;
        SetCtrl(hasBall);
        joypad.ButtonReset(0, true);

        goal = 0;
        out_ = 0;
        throwin = 0;
        foul = 0;
        timer = 0;
    }

    /// <summary>
    /// Finds the teammate in the pushed stick direction. It steps outward from the holder in nine
    /// steps (distance 0.5·BLOCKX + j·0.02·BLOCKX per step) and returns the first running teammate
    /// within the tolerance; a narrow pass with tolerance 0.2·BLOCKX·(j+1) is tried before a wide
    /// pass with tolerance 0.5·BLOCKX·j. With BLOCKX ≈ 1.56 the first probe lies 0.81 out with
    /// tolerance 0.62. Returns −1 if nobody fits.
    /// </summary>
    int StickOnUserPassline(int who)
    {
        if(pp.autoRun)
        {
            return this.touchEndPassTo;
        }

        // A zero stick input normalizes to a zero vector, so every probe stays on the holder and
        // only teammates within the tolerance of the holder qualify.
        Vector2 userDir = joypad.joy;
        userDir.Normalize();

        float startd = 0.5f * BLOCKX;
        float stepd = BLOCKX * 0.02f;
        float allowed0 = BLOCKX * 0.2f;
        float allowed1 = BLOCKX * 0.5f;
        for (int curve = 0; curve < 2; curve++)
        {
            float tx = this.stick[who].pos3d.x;
            float tz = this.stick[who].pos3d.z;
            for (int j = 1; j < 10; j++)
            {
                tx += userDir.x * (startd + j * stepd);
                tz += userDir.y * (startd + j * stepd);
                float allowed = curve == 0 ? (allowed0 + allowed0 * j) : (allowed1 * j);
                float mind = 9999;
                int addTeam = this.stick[who].team == Team.Team1 ? 0 : 5;
                for (int ap = addTeam; ap < 5 + addTeam; ap++)
                {
                    if (ap == who || !this.stick[ap].canRun())
                    {
                        continue;
                    }
                    float d = distance(tx, tz, this.stick[ap].pos3d.x, this.stick[ap].pos3d.z);
                    if (d < allowed)
                    {
                        mind = d;
                        return ap;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Moves a stick toward its offensive base when its team is OffensiveTeam, otherwise toward its
    /// defensive base. Up to 0.3·BLOCKX of random jitter pulls x back and pushes z toward the
    /// nearest sideline. correctThrowin adjusts the spot for throw-ins.
    /// </summary>
    void RunToBase(int who, int OffensiveTeam, bool correctThrowin)
    {
        bool offTeamMark = (int)this.stick[who].team == OffensiveTeam;

        float prand = 0.3f * BLOCKX;
        float drandx = (offTeamMark ? this.stick[who].basePosOff.x : this.stick[who].basePosDef.x) - CCRANDOM_0_1() * prand;
        float drandz = offTeamMark ? this.stick[who].basePosOff.z : this.stick[who].basePosDef.z;
        drandz += CCRANDOM_0_1() * prand * ((drandz < 0) ? -1 : +1);

        if (correctThrowin)
        {
            // if in CrazyStupidFarSide go towards your goal
            if (goal != 0 && offTeamMark)
            {
                if (this.stick[who].role == Role.Off)
                {
                    drandx *= 0.5f;
                }
                else
                {
                    drandx *= -1.2f;
                    while (Mathf.Abs(drandx) > (BLOCKX * 7))
                    {
                        drandx *= 0.9f;
                    }
                }
            }
            // if throwIn go towards ball
            else if (goal == 0 && offTeamMark)
            {
                if ((this.stick[who].team == Team.Team1 && this.outPos.x < BLOCKX * 4) ||
                    (this.stick[who].team == Team.Team2 && this.outPos.x > -BLOCKX * 4))
                {
                    drandx = (drandx + this.outPos.x * 3) / 4;
                }
            }

            // Restriktion for free catcher
            if (goal != 0 && offTeamMark && (who == 1 || who == 6))
            {
                drandz = -BLOCKZ;
                drandx = (this.stick[who].team == Team.Team1 ? -BLOCKX * 10 : BLOCKX * 10);
            }
            // not CrazyStupidtFarSide
            else if (goal != 0 && offTeamMark && this.stick[who].role == Role.Def)
            {
                drandz *= 0.25f;
            }
        }
        // reset latest throwin pos (with side change on freethrrow)
        if (isTutor && !offTeamMark && this.stick[who].team == Team.Team1)
        {
            drandx += BLOCKX * 9;
        }
        // The target is only replaced when it moves more than BLOCKX in x or BLOCKZ in z, so the
        // random jitter doesn't reroute players every call.
        if ((Mathf.Abs(this.stick[who].runTo.x - drandx) > BLOCKX) || (Mathf.Abs(this.stick[who].runTo.z - drandz) > BLOCKZ))
        {
            this.stick[who].runTo.Set(drandx, 0, drandz);
        }
    }

    /// <summary>
    /// AutoRun tap handling: for each new touch it ray-casts into the scene and keeps the hit
    /// point. The first active Team1 stick that player 0 doesn't control and that is within two
    /// BLOCKX of that point becomes the pass target. A missed ray leaves the hit point at zero,
    /// which the readers treat as no tap.
    /// </summary>
    void getAutoRunTouch()
    {
        foreach (Touch t in GameEngineSingleton<GameEngineInput>.Instance.touches)
        {
            if (t.phase != TouchPhase.Began)
            {
                continue;
            }

            Vector2 screenPosition = t.position;

            this.touchEndPassTo = -1;

            Camera cam = cameraMove.GetComponent<Camera>();
            Ray ray = cam.ScreenPointToRay(screenPosition);
            RaycastHit hit;
            Physics.Raycast(ray, out hit);
            this.touchEndNodeSpace = hit.point;

            for (int i = 0; i < 5; i++)
            {
                if (!this.stick[i].active || i == hasCtrl[0])
                {
                    continue;
                }
                if (distance(stick[i].pos3d.x, stick[i].pos3d.z, this.touchEndNodeSpace.x, this.touchEndNodeSpace.z) < BLOCKX * 2)
                {
                    this.touchEndPassTo = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Restart AI for one stick, called for each stick in turn: kickoff toss and jump ball,
    /// throw-in execution, and free-throw shooting. It returns early so later phases don't run
    /// while an earlier one is active.
    /// </summary>
    private void SpecialAI(int who)
    {
        bool setCtrl = HasCtrl(who);
        int addTeam_ = (int)stick[who].team;
        int addDef = (addTeam_ == (int)Team.Team1) ? 0 : 5;
        int addOff = (addTeam_ == (int)Team.Team1) ? 5 : 0;

        // In autoRun, a tap while this stick holds the ball or is controlled sets joypad.button1
        // (1 during kickoffs and free throws, −1 otherwise) and uses up the tap.
        if (pp.autoRun)
        {
            if (who == hasBall || setCtrl)
            {
                if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)
                {
                    if (kickoff != 0 || freethrow != 0)
                    {
                        joypad.button1 = 1;
                    }
                    else
                    {
                        joypad.button1 = -1;
                    }
                    touchEndNodeSpace = Vector2.zero;
                }
            }
        }

        if (kickoff != 0 && start != 0)
        {
            // Toss sequence: while any stick is away from its spot the timer stays below 0.5. Then
            // the referee starts the toss after 3.5 s (1 s in the tutorial once the first info was
            // shown) and lets go 0.3 s later with an upward push of 14–15.
            if (kickoff <= 2)
            {
                foreach (Stick i in stick)
                {
                    if (distToRunTo(i) > BLOCKX * 0.1f)
                    {
                        timer = rnd(0f, 0.5f);
                    }
                }
                if (start == 1 && this.kickoff == 1)
                {
                    if (timer > ((isTutor && tutorShown[3]) ? 1.0f : 3.5f))
                    {
                        referee[0].doRefThrowUp();
                        kickoff++;
                        timer = 0;
                    }
                }
                if (start == 1 && this.kickoff == 2 && timer > 0.3f)
                {
                    referee[0].holdingBall = false;
                    ball.setAcceleration(0, (14.0f + CCRANDOM_0_1() * (1.0f)), 0);
                    ball.setKickOffRotation();
                    kickoff++;
                    timer = 0;
                }
            }
            else if ((who == 3 && setCtrl && joypad.ButtonPushStart(0)) || (who == 3 && !setCtrl && timer > 0.5f + kickoffdelay1) ||
                     (who == 8 && setCtrl && joypad.ButtonPushStart(0)) || (who == 8 && !setCtrl && timer > 0.5f + kickoffdelay2))
            {
                if (who == 3) kickoffdelay1 = 999;
                if (who == 8) kickoffdelay2 = 999;
                this.stick[who].runTo.x *= 0.5f;
                this.stick[who].doKickoffJump();
            }
            else if (who == 3 || who == 8)
            {
                // The falling ball is tipped by the first jumper whose right hand is within BALL_R
                // of its height; stick 3 is checked first each frame. A human tip goes along the
                // stick direction if a teammate is there; otherwise it goes to stick 0 or 1, or 5
                // or 6 for Team2 (always 5 in the tutorial).
                if (ball.accY < 0 && Mathf.Abs(stick[who].animatedCharacter.transformRightHand.position.y - ball.y) < BALL_R)
                {
                    int p = -1;
                    if (setCtrl)
                    {
                        p = StickOnUserPassline(who);
                    }
                    if (p == -1)
                    {
                        p = UnityEngine.Random.Range(0, 2);
                    }
                    if (addTeam_ == (int)Team.Team2 && p < 5)
                    {
                        p += 5;
                    }
                    if (isTutor && addTeam_ == (int)Team.Team2)
                    {
                        p = 5;
                    }
                    ball.passTo(stick[p].pos3d.x, stick[p].pos3d.z, 0.5f);
                    this.stat_passes[(int)stick[who].team]++;
                    joypad.ButtonReset(0, false);

                    kickoff = 0;
                    getBall = p;
                    hadBall = -1;
                    hasBall = -1;

                    referee[0].runTo.z = 8.67f;
                }
            }
            return;
        }

        // The throw-in holder walks to the spot; the ball is placed there while the holder is more
        // than half a BLOCKX away and held once the holder is close.
        if (who == hasBall && throwin != 0 && throwin != (int)Out.ThrowinDone && stick[hasBall].pass == 0)
        {
            if (distToBall(hasBall) > BLOCKX * 0.5f)
            {
                ball.reset(outPos.x, BALL_R, outPos.z);
            }
            else
            {
                stick[hasBall].holdingBall = true;
            }
            stick[hasBall].runTo = outPos;
        }

        if (who == hasBall && throwin != 0)
        {
            // A throw-in starts on a button release and keeps running on later frames through
            // lastButtonPushed until the ball leaves the hand.
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if (lastButtonPushed == 0)
                {
                    ///////////////////////////////
                    // init action
                    ///////////////////////////////
                    lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime = joypad.buttonPressTime;

                    throwinPassTo = 0;

                    if (HasCtrl(hasBall))
                    {
                        throwinPassTo = StickOnUserPassline(who);
                    }
                    else
                    {
                        // distance between
                        for (float d = 999, dm = 4; d > BLOCKZ * dm; dm += 0.1f)
                        {
                            throwinPassTo = hasBall;
                            while (throwinPassTo == hasBall || (!stick[throwinPassTo].active))
                            {
                                throwinPassTo = (UnityEngine.Random.Range(0, 5) + (throwin == (int)Out.Throwin1 ? 0 : 5));
                            }
                            d = dist2Sticks(hasBall, throwinPassTo);
                        }
                    }

                    if (throwinPassTo != -1)
                    {
                        throwinPassX = stick[throwinPassTo].pos3d.x;
                        throwinPassZ = stick[throwinPassTo].pos3d.z;
                    }
                    else
                    {
                        throwinPassX = stick[hasBall].pos3d.x + joypad.joy.x * BLOCKX * 3;
                        throwinPassZ = stick[hasBall].pos3d.z + joypad.joy.y * BLOCKZ * 3;
                        if (Mathf.Abs(throwinPassX) > HALFX)
                        {
                            throwinPassX = 0;
                        }
                        else if (Mathf.Abs(throwinPassZ) > HALFZ)
                        {
                            throwinPassZ = 0;
                        }
                    }

                    stick[hasBall].doThrowin();
                }

                // The ball leaves the hand once the throw animation has run 0.1 s; control moves
                // to the receiver and throwin stays ThrowinDone until the ball is inside the
                // court.
                if (stick[hasBall].timer > 0.1f)
                {
                    stick[hasBall].holdingBall = false;
                    ball.passTo(throwinPassX, throwinPassZ, 0.7f + CCRANDOM_0_1() * 0.2f);
                    this.stat_passes[(int)stick[hasBall].team]++;

                    getBall = throwinPassTo;
                    hadBall = hasBall;
                    hasBall = -1;
                    throwin = (int)Out.ThrowinDone;
                    timer = 0;

                    SetCtrl(getBall, joypad.currentJoypad, true);
                }

                return;
            }
        }

        if (throwin == (int)Out.ThrowinDone)
        {
            if (Mathf.Abs(ball.x) < HALFX && Mathf.Abs(ball.z) < HALFZ)
            {
                throwin = 0;
                lastButtonPushed = 0;
            }
            return;
        }

        // For the first half second of a free throw the buttons are cleared, so a press left over
        // from before doesn't shoot.
        if (freethrow != 0 && timer < 0.5f)
        {
            joypad.ButtonReset(0, false);
        }

        if (who == hasBall && freethrow != 0)
        {
            if (joypad.ButtonPushStart(0) && stick[hasBall].shot == 0)
            {
                stick[hasBall].doShot(false);
                if (!setCtrl || pp.autoRun)
                {
                    // AI release spread: ±(1.5 − offense)·(0.10 + 0.05·(3 − level)). With offense
                    // 0.7 at level 1 this is ±0.16, so the release falls between 0.49 and 0.81 s.
                    shotDelay = CCRANDOM_MINUS1_1() * (1.5f - pref_offense[addTeam_]) * (0.10f + (3 - pp.level) * 0.05f);
                }
            }
            else if (stick[hasBall].shot != 0)
            {
                // ok, shootpoint reached, ready to throw
                bool ok = false;
                // A human releases on button release or after one second at most; the AI releases
                // once timer + shotDelay passes 0.65.
                if (setCtrl && !pp.autoRun)
                {
                    if (joypad.ButtonPushEnd(0) || stick[hasBall].timer > 1)
                    {
                        ok = true;
                    }
                }
                else
                {
                    ok = (stick[hasBall].timer + shotDelay) > 0.65f;
                }
                if (ok)
                {
                    stick[hasBall].doShotRelease();

                    if ((HasPlayers(stick[hasBall].team)) && !isTutor)
                    {
                        GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FreeThrowsTries);
                    }

                    // bb is the release height's distance from BALLBESTSHOT_Y, clamped to 0–1.
                    // Human shooters on levels 0 and 1 have it scaled by 0.33 or 0.66; e.g. a
                    // release at 3.4 gives 0.5, and 0.165 at level 0.
                    float bb = Mathf.Abs(ball.y - BALLBESTSHOT_Y);
                    bb = Mathf.Clamp01(bb);
                    if (setCtrl && pp.level <= 1)
                    {
                        float[] lvlshot = { 0.33f, 0.66f, 1.0f };
                        bb *= lvlshot[pp.level];
                    }

                    ball.shotTo(stick[hasBall].team == Team.Team1 ? 1 : -1, bb);
                    shotPoints = 1;
                    throwin = 0;
                    getBall = -1;
                    hadBall = hasBall;
                    hasBall = -1;
                }
            }
            return;
        }
    }

    /// <summary>
    /// Open-play AI for one stick: players without a role in the current pass reposition, the
    /// holder moves and then passes or shoots, and the pass receiver runs to meet the ball.
    /// </summary>
    private void GameAI(int who)
    {
        int doPass = 0;

        if (who != hasBall && who != getBall)
        {
            RunNoBall(who);
        }
        if (who == hasBall)
        {
            doPass = RunWithBall(who);
        }
        if (who == hasBall)
        {
            DoShotPass(who, doPass);
        }
        if (who == getBall)
        {
            RunReceive(who);
        }
    }

    /// <summary>
    /// Moves a player without the ball to a base that shifts with the ball, at a reaction interval
    /// per level (0.5 s down to 0.1 s), and applies human stick input on top.
    /// </summary>
    private void RunNoBall(int who)
    {
        int towards = stick[who].team == Team.Team1 ? 1 : -1;
        int addTeam_ = (int)stick[who].team;
        int addDef = (addTeam_ == (int)Team.Team1) ? 0 : 5;
        int addOff = (addTeam_ == (int)Team.Team1) ? 5 : 0;
        float runposx = stick[who].pos3d.x * towards;
        float runposz = stick[who].pos3d.z;

        // Defending is only kept while the opponents hold the ball.
        if (hasBall == -1 || (stick[hasBall].team == stick[who].team))
        {
            stick[who].defend = false;
        }

        float[] evalRunLevel = { 0.5f, 0.3f, 0.2f, 0.1f };
        if (stick[who].timerEvalRun > evalRunLevel[pp.level])
        {
            if (stick[who].defend == false)
            {
                stick[who].timerEvalRun -= evalRunLevel[pp.level];

                bool offTeamMark = false;
                bool defTeamMark = false;

                if (hadBall != -1)
                {
                    offTeamMark = stick[who].team == stick[hadBall].team;
                    defTeamMark = !offTeamMark;
                }

                stick[who].dontWalk = false;
                if (defTeamMark || offTeamMark)
                {
                    float basex = defTeamMark ? stick[who].basePosDef.x : stick[who].basePosOff.x;
                    float basez = defTeamMark ? stick[who].basePosDef.z : stick[who].basePosOff.z;

                    // get basePosX
                    float progress = Mathf.Abs((HALFX + ball.x * towards) / (HALFX * 2));
                    float prand = CCRANDOM_0_1() * BLOCKX * towards;
                    basex -= prand;
                    if (defTeamMark)
                    {
                        progress = Mathf.Clamp(progress - 0.5f, 0, +0.5f);
                        basex += progress * BLOCKX * 10 * towards;
                    }
                    else if (offTeamMark)
                    {
                        progress = (0.5f - Mathf.Clamp(progress, 0, +0.5f));
                        basex -= progress * BLOCKX * 10 * towards;
                    }

                    // basePosX reached?
                    float ox = stick[who].runTo.x;
                    // A band around the base (one BLOCKX behind to two ahead for attackers,
                    // mirrored for defenders) leaves the current target alone, so players don't
                    // reroute on every check.
                    if ((offTeamMark && (ox < basex - BLOCKX || ox > (basex + BLOCKX * 2))) ||
                        (defTeamMark && (ox < basex - BLOCKX * 2 || ox > (basex + BLOCKX))))
                    {
                        stick[who].runTo.x = basex;
                    }

                    // get basePosY
                    basez += CCRANDOM_MINUS1_1() * BLOCKZ * 0.5f;
                    float oz = stick[who].runTo.z;

                    if ((oz < (basez - BLOCKZ * 0.5f) || oz > (basez + BLOCKZ * 0.5f)))
                    {
                        stick[who].runTo.z = basez;
                    }
                }
            }
        }

        // Human input: the stick sets a target 2.5 blocks ahead, and a target a quarter block
        // ahead is kept, so the player moves on a little after the stick is released. With no
        // input and no kept target the player stops.
        if (HasCtrl(who) && kickoff == 0 && !pp.autoRun)
        {
            if (joypad.joy.x != 0 || joypad.joy.y != 0)
            {
                float tx = stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f;
                float tz = stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 2.5f;
                stick[who].runTo.Set(tx, 0, tz);

                joyRunTo[joypad.currentJoypad] = new Vector2(stick[who].pos3d.x + joypad.joy.x * BLOCKX * 0.25f, stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 0.25f);
            }
            else if (joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
            {
                stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0, joyRunTo[joypad.currentJoypad].y);
                stick[who].dontWalk = false;
            }
            else
            {
                stick[who].runTo = stick[who].pos3d;
            }
        }
    }
    /// <summary>
    /// Holder logic: the AI decides on breaks, passes to free teammates, shots and dribble paths,
    /// and returns PASS_, SHOT_ or 0. Human stick input then overrides the run target. While
    /// receiving, shooting, dunking or jumping at kickoff, nothing is decided.
    /// </summary>
    private int RunWithBall(int who)
    {
        int towards = stick[who].team == Team.Team1 ? 1 : -1;
        int addTeam_ = (int)stick[who].team;
        int addDef = (addTeam_ == (int)Team.Team1) ? 0 : 5;
        int addOff = (addTeam_ == (int)Team.Team1) ? 5 : 0;
        float runposx = stick[who].pos3d.x * towards;
        float runposz = stick[who].pos3d.z;
        int doPass = 0;

        if (stick[hasBall].receive == 0 && stick[hasBall].shot == 0 && stick[hasBall].dunk == 0 && stick[hasBall].kickoffJump == 0)
        {
            timeBall += deltaTime;
            stick[hasBall].dontWalk = true;
            evalRun -= deltaTime;

            float distBackBasket = distToBasket(hasBall);

            // Random urges: forceShot follows the team's offense value, forcedShot is more likely
            // within three BLOCKX of the basket and never beyond x ±12.84, force3Point only arises
            // within one BLOCKX outside the arc, and forcePass has a 20% chance.
            bool forceShot = (CCRANDOM_0_1() <= pref_offense[addTeam_] * 0.75f);
            bool forcedShot = CCRANDOM_0_1() <= ((distBackBasket < BLOCKX * 3 || forceShot) ? 0.5f : 0.2f) && Mathf.Abs(ball.x) < 12.84f;
            bool force3Point = CCRANDOM_0_1() <= 0.5f && distBackBasket > DIST3POINTER && distBackBasket < DIST3POINTER + BLOCKX;
            bool forcePass = CCRANDOM_0_1() <= 0.2f;

            // itis marks a break: the holder is within 7·BLOCKX of center line, no teammate is
            // farther forward, and at most two opponents are ahead. It then cancels the random
            // urges, caps the decision delay at 0.15 s and forces a shot within 3 units of the
            // basket.
            bool itis = Mathf.Abs(stick[who].pos3d.x) < 7 * BLOCKX;
            for (int i = addDef; i < addDef + 5 && itis; i++)
            {
                if (stick[i].pos3d.x * towards > runposx)
                {
                    itis = false;
                }
            }
            int cntother = 0;
            for (int i = addOff; i < addOff + 5 && itis; i++)
            {
                if (stick[i].pos3d.x * towards > runposx)
                {
                    cntother++;
                }
            }
            if (cntother > 2)
            {
                itis = false;
            }

            if (itis)
            {
                forcePass = forceShot = forcedShot = force3Point = false;
                if (evalRun > 0.15f) evalRun = 0.15f;
                float dist = distBackBasket;
                if (dist < 3)
                {
                    forcedShot = true;
                }
            }
            if (forceShot)
            {
                if (evalRun > 0.15f) evalRun = 0.15f;
            }

            // In the own half, after holding the ball 0.75 − 0.1·level seconds, a running teammate
            // more than BLOCKX ahead and within four BLOCKX triggers a pass.
            bool outIsThere = false;
            if (timeBall > 0.75f - pp.level * 0.1f && runposx < 0)
            {
                for (int i = addDef; i < (addDef + 5); i++)
                {
                    if (i == who || !stick[i].active || !stick[i].canRun())
                    {
                        continue;
                    }
                    if (((stick[i].pos3d.x) * towards) > ((runposx + BLOCKX)) && dist2Sticks(who, i) < (BLOCKX * 4))
                    {
                        outIsThere = true;
                    }
                }
            }

            if (isTutor && addTeam_ == 2 && CCRANDOM_0_1() < 0.25f && runposx > 0)
            {
                force3Point = true;
                outIsThere = false;
                itis = false;
                evalRun = 0;
            }

            bool humanCtrl = HasCtrl(who);
            if (humanCtrl == false || pp.autoRun)
            {
                // playerisNotFreedNow and no User control
                if (outIsThere)
                {
                    doPass = PASS_;
                }
                else if (evalRun <= 0 && force3Point && !itis)
                {
                    evalRun = 0.6f - pp.level * 0.1f;
                }
                else
                {
                    // A shot close enough is passed up for a pass instead when there is no break,
                    // more than 12 on the shot clock, and a random draw above the team's shot
                    // urge.
                    if (evalRun <= 0 && forcedShot && distBackBasket < (forceShot ? (DIST3POINTER + BLOCKX) : (BLOCKX * 3)))
                    {
                        if (!itis && timeShot > 12 && CCRANDOM_0_1() >= pref_offense[addTeam_] * 0.75f)
                        {
                            doPass = PASS_;
                        }
                        else
                        {
                            doPass = SHOT_;
                        }
                    }
                    else if (evalRun <= 0 && time < timeStep * 140 && (CCRANDOM_0_1() < 0.5f) && distBackBasket < (BLOCKX * 6))
                    {
                        doPass = SHOT_;
                    }
                    else if (evalRun <= 0 && !humanCtrl && (0.5f + CCRANDOM_0_1() * (int)stick[hasBall].role) < timeBall && !itis)
                    {
                        if (distBackBasket > DIST3POINTER - BLOCKX && distBackBasket < DIST3POINTER + BLOCKX)
                        {
                            for (int i = addDef; i < addDef + 5; i++)
                            {
                                if (i == who || !stick[i].active)
                                {
                                    continue;
                                }
                                float d = distToBasket(i);
                                if (d > DIST3POINTER && d < DIST3POINTER + BLOCKX)
                                {
                                    doPass = PASS_;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            for (int i = addDef; i < addDef + 5; i++)
                            {
                                if (i == who || !stick[i].active)
                                {
                                    continue;
                                }
                                if ((stick[i].pos3d.x) * towards > runposx)
                                {
                                    doPass = PASS_;
                                    break;
                                }
                            }
                        }
                    }
                    else if (evalRun <= 0)
                    {
                        evalRun = 0.333f;
                        // Candidate dribble moves as x, z pairs on a half circle of radius about
                        // 30, with forward ones first, ending in the 999 marker. Deep in the
                        // attack half (beyond 5·BLOCKX) they are rotated by 0.5 or 1 radian,
                        // turning away from the holder's side of the court; e.g. (30, 0) rotated
                        // by 0.5 becomes (26, 14) after int truncation. Elsewhere z is offset by
                        // the run direction and mirrored for holders on the +z side.
                        int[] moves = {
                            30, 0, 29, 5, 29, -5, 26, 10, 26, -10, 22, 15, 22, -15, 17, 21, 17, -21, 10, 27, 10, -27, 0, 30, 0, -30, -22, 15, -22, -15, -30, 0, 999, 999
                        };
                        if (runposx > 5 * BLOCKX)
                        {
                            float d = 0.5f;
                            if (runposx > 7 * BLOCKX)
                            {
                                d = 1.0f;
                            }
                            if (runposz > 0)
                            {
                                d = -d;
                            }
                            for (int i = 0; moves[i] != 999; i += 2)
                            {
                                int x = moves[i];
                                int z = moves[i + 1];
                                moves[i + 0] = (int)(Mathf.Cos(d) * x - Mathf.Sin(d) * z);
                                moves[i + 1] = (int)(Mathf.Sin(d) * x + Mathf.Cos(d) * z);
                            }
                        }
                        else
                        {
                            float d = stick[hasBall].runDir.y * BLOCKZ * 0.25f;
                            for (int i = 0; moves[i] != 999; i += 2)
                            {
                                if (runposz > 0)
                                {
                                    moves[i + 1] -= (int)d;
                                    moves[i + 1] *= -1;
                                }
                                else
                                {
                                    moves[i + 1] += (int)d;
                                }
                            }
                        }
                        int bestMove = -1;
                        for (int i = 0; moves[i] != 999; i += 2)
                        {
                            // A move is tested at 0.033 blocks per unit, about one BLOCKX for
                            // radius 30, and must stay inside 8.5·BLOCKX and the sideline margin.
                            // It is taken when no opponent that is closer to the test point than
                            // to the holder stands within 0.7·BLOCKX of it. With no free move the
                            // holder passes.
                            float dx = moves[i + 0] * BLOCKX * 0.033f;
                            float dz = moves[i + 1] * BLOCKZ * 0.033f;
                            if (Mathf.Abs(runposx + dx) > (BLOCKX * 8.5f))
                            {
                                continue;
                            }
                            if (Mathf.Abs(runposz + dz) > (HALFZ - BLOCKZ * 0.5f))
                            {
                                continue;
                            }
                            float td = 9999;
                            for (int ap = addOff; ap < addOff + 5; ap++)
                            {
                                float d = distance(runposx + dx, runposz + dz, stick[ap].pos3d.x * towards, stick[ap].pos3d.z);
                                if ((d < td) && (dist2Sticks(hasBall, ap) > d))
                                {
                                    td = d;
                                }
                            }

                            if (td > BLOCKX * 0.7f)
                            {
                                bestMove = i;
                                break;
                            }
                        }
                        if (bestMove != -1)
                        {
                            // Above level 0, an opponent just ahead (within half a BLOCKX) on one
                            // side makes the holder sidestep a full BLOCKZ the other way, halved
                            // at level 1 and 0.75 at level 2. The chosen move is run at 0.05
                            // blocks per unit, 1.5 times the tested length.
                            float tdz = 0;
                            if (pp.level != 0)
                            {
                                float tdff = 9999;
                                float tddf = 9999;
                                for (int i = addOff + 1; i < addOff + 5; i++)
                                {
                                    float tdz2Off = (stick[i].pos3d.x * towards) - runposx;
                                    if (tdz2Off > 0.0f && tdz2Off < BLOCKX * 0.5f)
                                    {
                                        float tdzM = stick[hasBall].pos3d.z - stick[i].pos3d.z;
                                        if (tdzM < 0 && Mathf.Abs(tdzM) < tdff)
                                        {
                                            tdff = Mathf.Abs(tdzM);
                                        }
                                        if (tdzM > 0 && tdzM < tddf)
                                        {
                                            tddf = tdzM;
                                        }
                                    }
                                }
                                if (tdff < tddf && tdff < BLOCKZ)
                                {
                                    tdz = -BLOCKZ;
                                }
                                else if (tddf < tdff && tddf < BLOCKZ)
                                {
                                    tdz = BLOCKZ;
                                }
                                if (pp.level == 1)
                                {
                                    tdz *= 0.5f;
                                }
                                else if (pp.level == 2)
                                {
                                    tdz *= 0.75f;
                                }
                            }
                            stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + moves[bestMove + 0] * towards * BLOCKX * 0.05f, 0, stick[hasBall].pos3d.z + moves[bestMove + 1] * BLOCKZ * 0.05f + tdz);
                            stick[hasBall].dontRun = forcePass;
                            if (forcePass)
                            {
                                evalRun = 0.4f - pp.level * 0.1f;
                            }
                        }
                        else
                        {
                            doPass = PASS_;
                        }
                    }
                }
            }
        }

        if (pp.autoRun == false)
        {
            if (stick[hasBall].receive == 0 && stick[hasBall].shot == 0 && stick[hasBall].dunk == 0 && HasCtrl(who))
            {
                if ((joypad.joy.x != 0 || joypad.joy.y != 0 || joypad.ButtonPushStart(0)) && joypad.ButtonPushAfterStart(0) == false)
                {
                    float tx = stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f;
                    float tz = stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 2.5f;
                    stick[who].runTo.Set(tx, 0, tz);

                    // Holding button 0 keeps a target 28 units along the stick, so the holder
                    // keeps running after the stick is released; without the button it is half a
                    // BLOCKX.
                    float reach = joypad.ButtonPush(0, false) ? 28 : BLOCKX * 0.5f;
                    joyRunTo[joypad.currentJoypad] = new Vector2(stick[who].pos3d.x + joypad.joy.x * reach, stick[who].pos3d.z + joypad.joy.y * reach);
                }
                else if (joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
                {
                    stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0, joyRunTo[joypad.currentJoypad].y);
                    stick[who].dontWalk = false;
                }
                else
                {
                    stick[who].runTo = stick[who].pos3d;
                }
            }
        }

        return doPass;
    }
    /// <summary>
    /// Turns the holder's decision, or human buttons and taps, into a dunk, a jump shot, a release,
    /// or a pass with a chosen target and arc.
    /// </summary>
    private void DoShotPass(int who, int doPass)
    {
        int towards = (stick[who].team == Team.Team1 ? 1 : -1);
        int addTeam_ = (int)stick[who].team;
        int addDef = (addTeam_ == (int)Team.Team1) ? 0 : 5;
        int addOff = (addTeam_ == (int)Team.Team1) ? 5 : 0;
        float runposx = stick[who].pos3d.x * towards;
        float runposz = stick[who].pos3d.z;

        bool setCtrl = HasCtrl(hasBall);
        if (setCtrl)
        {
            doPass = 0;
            if (pp.autoRun == false)
            {
                // Early in a fresh shot clock deep in the own half, button 2 is cleared so a held
                // block button doesn't become a shot. Button 2 start shoots; a button 0 release
                // passes when button 1 ended too and shoots when button 2 ended.
                if (timeShot > 23 && runposx < -BLOCKX * 2)
                {
                    joypad.ButtonReset(2, false);
                }
                if (joypad.ButtonPushStart(2) && stick[hasBall].canRun())
                {
                    doPass = SHOT_;
                }
                if (joypad.ButtonPushEnd(0) && stick[hasBall].canRun())
                {
                    if (joypad.ButtonPushEnd(1))
                    {
                        doPass = PASS_;
                    }
                    else if (joypad.ButtonPushEnd(2))
                    {
                        doPass = SHOT_;
                    }
                    joypad.ButtonReset(0, false);
                }
            }
            else
            {
                // AutoRun: a tap behind the attacked baseline shoots, a tap on a teammate passes,
                // and every tap is used up.
                if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)
                {
                    if ((towards == 1 && touchEndNodeSpace.x > HALFX) || (towards == -1 && touchEndNodeSpace.x < -HALFX))
                    {
                        doPass = SHOT_;
                    }
                    else if (touchEndPassTo != -1)
                    {
                        doPass = PASS_;
                    }

                    touchEndNodeSpace = Vector2.zero;
                }
            }
        }

        if (doPass == SHOT_ && stick[who].canRun() && time > 0)
        {
            float d = distToBasket(who);
            // A dunk needs 0.39–3 units to the basket while in front of it, and no opponent nearer
            // the basket within 45° of the same line of approach; angle returns degrees.
            bool dunk = (d < DISTDUNK && d > BLOCKX * 0.25f && Mathf.Abs(stick[hasBall].pos3d.x) < BASKETX);

            for (int i = addOff; i < (addOff + 5) && dunk; i++)
            {
                float dp = distance(stick[i].pos3d.x, stick[i].pos3d.z, BASKETX * towards, 0);
                if (dp < d)
                {
                    float a1 = angle(stick[who], BASKETX * towards, 0);
                    float a2 = angle(stick[i], BASKETX * towards, 0);
                    if (Mathf.Abs(a1 - a2) < 45)
                    {
                        dunk = false;
                    }
                }
            }

            shotPoints = 2;
            if (dunk)
            {
                stick[hasBall].runTo.Set(BASKETX * towards, 0, 0);
                stick[hasBall].doDunk();

                if ((HasPlayers(stick[hasBall].team)) && !isTutor)
                {
                    GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.Dunks);
                }

                if (stick[hasBall].team == Team.Team1 && !(this.pp.demo || this.isTutor || this.isParty || this.isMultiplayer))
                {
                    unlockAchievementAtNextThrowin = Defs.Achievements.SlamDunk;
                }
            }
            else
            {
                // Within one BLOCKX of the basket the shooter moves toward a point one BLOCKX in
                // front of it while shooting.
                bool moveToBasket = (d < BLOCKX ? true : false);
                if (moveToBasket)
                {
                    stick[hasBall].runTo = new Vector3((BASKETX - BLOCKX) * towards, 0, stick[hasBall].pos3d.z * 2);
                }
                stick[hasBall].doShot(moveToBasket);
            }
            if (!(setCtrl && !pp.autoRun))
            {
                // AI release spread for jump shots, ±(1.5 − offense)·(0.20 + 0.05·(3 − level));
                // offense 0.7 at level 1 gives ±0.24.
                shotDelay = CCRANDOM_MINUS1_1() * (1.5f - pref_offense[addTeam_]) * (0.20f + (3 - pp.level) * 0.05f);
            }
        }

        bool fire = false;
        if (stick[hasBall].shot != 0)
        {
            if (setCtrl && pp.autoRun == false)
            {
                if (joypad.ButtonPushEnd(0))
                {
                    fire = true;
                }
            }
            else
            {
                fire = (stick[hasBall].timer + shotDelay) > 0.65f;
            }
        }

        if (fire && time > 0)
        {
            stick[hasBall].doShotRelease();

            float dBasket = distToBasket(hasBall);
            float bb = Mathf.Abs(ball.y - BALLBESTSHOT_Y);

            // A team trailing by three or more gets its deviation lowered by 0.1 before the clamp.
            // At level 0 human shots from inside the arc have it halved. Beyond the arc it grows
            // by (distance − 6.15)/(5·BLOCKX); e.g. 7.71 adds about 0.2.
            if ((stick[hasBall].team == Team.Team1 && (stat_score[2] - stat_score[1]) >= 3) || (stick[hasBall].team == Team.Team2 && (stat_score[1] - stat_score[2]) >= 3))
            {
                bb -= 0.1f;
            }

            bb = Mathf.Clamp01(bb);

            if (setCtrl && pp.level == 0)
            {
                if (dBasket < DIST3POINTER)
                {
                    bb *= 0.5f;
                }
            }

            float tt = (dBasket - DIST3POINTER) / (BLOCKX * 5);
            if (tt > 0)
            {
                bb += tt;
            }

            ball.shotTo(stick[hasBall].team == Team.Team1 ? 1 : -1, bb);
            shotPoints = dBasket >= DIST3POINTER ? 3 : 2;
            stat_shots[(int)stick[who].team]++;

            if ((HasPlayers(stick[who].team)) && !isTutor)
            {
                GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.ThrowsOnBasket);
            }

            if (isTutor == false && isGraveyard == false)
            {
                PlayRecordableAudioClip(this.audioClipCrowdExcite, Vector3.zero, 1);
            }

            getBall = -1;
            hadBall = hasBall;
            hasBall = -1;
        }

        if (doPass == PASS_ && stick[who].canRun())
        {
            int p = -1;
            if (setCtrl)
            {
                p = StickOnUserPassline(who);
            }
            else
            {
                // AI pass target: first the nearest teammate standing on the 3-point arc; else a
                // teammate more than BLOCKX ahead, either the nearest beyond 0.75·BLOCKX or, for a
                // lob, the farthest within 8·BLOCKX. A lob is chosen with probability offense/2,
                // never by Off players. Deep in the attack half a teammate whose role value is at
                // most one above the holder's is the last choice. With none, no pass is made.
                float d = 9999;
                int addTeam = (addTeam_ == (int)Team.Team1) ? 0 : 5;
                for (int ap = addTeam; ap < (addTeam + 5); ap++)
                {
                    if (ap == who || !stick[ap].active)
                    {
                        continue;
                    }
                    float db = distToBasket(ap);
                    if (db > DIST3POINTER && db < DIST3POINTER + BLOCKX)
                    {
                        float da = dist2Sticks(who, ap);
                        if (da < d)
                        {
                            d = da;
                            p = ap;
                        }
                    }
                }
                if (p == -1)
                {
                    d = 9999;
                    float ddf = 0;
                    bool doLobPass = (CCRANDOM_0_1() <= pref_offense[addTeam_] * 0.5f) && (stick[hasBall].role != Role.Off);
                    for (int ap = addTeam; ap < (addTeam + 5); ap++)
                    {
                        if (ap == who || !stick[ap].active)
                        {
                            continue;
                        }
                        if ((stick[ap].pos3d.x * towards) > (runposx + BLOCKX))
                        {
                            float da = dist2Sticks(who, ap);
                            if (!doLobPass && da < d && da > BLOCKX * 0.75f)
                            {
                                d = da;
                                p = ap;
                            }
                            else if (doLobPass && da > ddf && da < BLOCKX * 8)
                            {
                                ddf = da;
                                p = ap;
                            }
                        }
                    }
                }
                if (p == -1 && runposx > (BLOCKX * 5))
                {
                    d = 9999;
                    for (int ap = addTeam; ap < (addTeam + 5); ap++)
                    {
                        if (ap == who || !stick[ap].active)
                        {
                            continue;
                        }
                        if ((int)stick[ap].role <= (int)stick[hasBall].role + 1)
                        {
                            float da = dist2Sticks(who, ap);
                            if (da < d)
                            {
                                d = da;
                                p = ap;
                            }
                        }
                    }
                }

                if (p == -1)
                {
                    return;
                }
            }

            stick[hasBall].doPass();
            // Button hold time lengthens human passes: 0.333 s adds 0.375 and 0.666 s or more adds
            // the full 0.75.
            float timeExtend = Mathf.Min(0.75f, ((joypad.buttonPressTime / 0.666f) * 0.75f));
            if (p != -1)
            {
                // Scatter grows with pass length and poor offense: a 6-unit pass from a team with
                // offense 0.6 has dz = 1.5 and diffprio = 0.9, so the target can be off by ±1.35
                // on each axis. For human passes diffprio is 0.5, which gives ±0.75. The arc value
                // starts at 0.4 plus holding time, capped at 0.4 + offense/2.
                float dz = dist2Sticks(hasBall, p);
                dz *= 0.25f;
                float b = 0.4f + timeBall * 1;
                float nhigh = 0.4f + pref_offense[addTeam_] * 0.5f;
                if (b > nhigh)
                    b = nhigh;
                float diffprio = 1.5f - pref_offense[addTeam_];
                if (setCtrl && !pp.autoRun)
                {
                    diffprio = 0.5f;
                    b += timeExtend;
                }
                else
                {
                    b += Mathf.Clamp(timeBall * 0.25f, 0, 0.5f);
                }
                float targetX = stick[p].pos3d.x + CCRANDOM_MINUS1_1() * dz * diffprio;
                float targetZ = stick[p].pos3d.z + CCRANDOM_MINUS1_1() * dz * diffprio;

                ball.passTo(targetX, targetZ, b);

                stat_passes[(int)stick[hasBall].team]++;
            }
            else
            {
                float tx, tz;
                float s = 0.5f + CCRANDOM_0_1() * 0.2f;
                // A human pass with nobody in the stick direction goes three blocks along the
                // stick, straight toward the attacked basket when the stick is neutral; the AI
                // passes one BLOCKX ahead near the long axis.
                if (setCtrl)
                {
                    if (joypad.joy.x == 0)
                    {
                        if (joypad.joy.y == 0)
                        {
                            joypad.joy = new Vector2(towards, 0);
                        }
                    }
                    tx = ball.x + joypad.joy.x * BLOCKX * 3;
                    tz = ball.z + joypad.joy.y * BLOCKZ * 3;
                    s += timeExtend;
                }
                else
                {
                    tx = stick[hasBall].pos3d.x + BLOCKX * towards;
                    tz = CCRANDOM_MINUS1_1() * BLOCKZ * 0.25f;
                }

                ball.passTo(tx, tz, s);
            }
            getBall = p;
            hadBall = hasBall;
            hasBall = -1;
            SetCtrl(getBall, joypad.currentJoypad, true);
        }
    }
    /// <summary>
    /// Runs the pass receiver to the ball and completes the catch. It scans every fifth of the
    /// first 60 flight preview points for the one nearest the receiver.
    /// </summary>
    private void RunReceive(int who)
    {
        int towards = stick[who].team == Team.Team1 ? 1 : -1;
        int addTeam_ = (int)stick[who].team;
        int addDef = (addTeam_ == (int)Team.Team1) ? 0 : 5;
        int addOff = (addTeam_ == (int)Team.Team1) ? 5 : 0;
        float runposx = stick[who].pos3d.x * towards;
        float runposz = stick[who].pos3d.z;

        if (out_ == 0)
        {
            float min = 999;
            int minstep = -1;
            for (int i = 0; i < 60; i += 5)
            {
                float cdist = distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[i].x, ball.preview[i].z);
                if (cdist < min)
                {
                    min = cdist;
                    minstep = i;
                }
            }

            // Every 0.1 s the target is renewed; for a ball travelling mostly along x only z is
            // corrected. The receiver runs rather than walks when the meeting point is less than
            // 20 preview steps away.
            if (stick[who].timerEvalRun > 0.1f)
            {
                stick[who].timerEvalRun -= 0.1f;
                if (Mathf.Abs(ball.dir.z) < 0.3f)
                {
                    stick[getBall].runTo.z = ball.preview[minstep].z;
                }
                else
                {
                    stick[getBall].runTo.Set(ball.preview[minstep].x, 0, ball.preview[minstep].z);
                }
                stick[getBall].dontWalk = (minstep < 20);
            }

            // The catch animation starts when preview point 6 or 3 comes within 0.2·BLOCKX.
            if (stick[getBall].receive == 0 && stick[getBall].shot == 0)
            {
                for (int i = 6; i > 0; i -= 3)
                {
                    if (distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[i].x, ball.preview[i].z) < BLOCKX * 0.2f)
                    {
                        bool noBounce = (ball.y > HEADY * 1.5f);
                        stick[getBall].doReceive(noBounce);
                        break;
                    }
                }
            }

            // The catch needs the ball within half a BLOCKX, below 1.5·HEADY, with the animation
            // started; the completed-pass stat is booked just before getBall is cleared below.
            if (distToBall(getBall) < BLOCKX * 0.5f && ball.y < HEADY * 1.5f && stick[getBall].receive > 0)
            {
                stat_passok[(int)stick[getBall].team]++;
            }

            if (distToBall(getBall) < BLOCKX * 0.5f && ball.y < HEADY * 1.5f && stick[getBall].receive > 0)
            {
                PlayRecordableAudioClip(this.ball.audioClipBallStop, Vector3.zero, 1);

                getBall = -1;
                lastPass = hadBall;
                hasBall = who;
                hadBall = who;
                timeBall = 0;

                evalRun = 0;
                SetCtrl(hasBall);
            }
        }
    }

    /// <summary>
    /// Any running stick, either team, catches a loose ball that has flown for more than 0.25 s
    /// when it comes within 0.35·BLOCKX below 2.5 height. The ball's x is pulled just inside the
    /// court so the catch doesn't trigger an out.
    /// </summary>
    private void Intercept(int who)
    {
        bool inter = (hasBall != who) && (hasBall == -1) && (ball.flyTime > 0.25f);
        if (inter == false)
        {
            return;
        }

        if (distToBall(who) <= (BLOCKX * 0.35f) && ball.y < 2.5f)
        {
            if (stick[who].receive == 0)
            {
                bool noBounce = (ball.y > HEADY * 1.5f);
                stick[who].doReceive(noBounce);

                ball.x = Mathf.Clamp(ball.x, -HALFX * 0.99f, HALFX * 0.99f);
                getBall = -1;
                hasBall = who;
                hadBall = who;
                stick[who].holdingBall = true;
                SetCtrl(hasBall);

                PlayRecordableAudioClip(this.ball.audioClipBallStop, Vector3.zero, 1);
            }
            timeBall = 0;
            evalRun = 0;
            if (stick[who].defend)
            {
                joypad.ButtonReset(0, false);
                stick[who].defend = false;
            }
        }
    }

    /// <summary>
    /// The nearest running stick of each team, other than the pass receiver, chases the first point
    /// of the ball's flight preview, running rather than walking, as long as that point is not far
    /// past the baseline.
    /// </summary>
    private void GoForBall()
    {
        float minDist1 = 999;
        int who1 = 0;
        int step1 = 0;
        for (int i = 0; i < 5; i++)
        {
            if (!stick[i].canRun() || i == getBall)
            {
                continue;
            }
            float df = distance(stick[i].pos3d.x, stick[i].pos3d.z, ball.preview[step1].x, ball.preview[step1].z);
            if (df < minDist1)
            {
                minDist1 = df;
                who1 = i;
            }
        }
        float minDist2 = 999;
        int who2 = 0;
        int step2 = 0;
        for (int i = 5; i < 10; i++)
        {
            if (!stick[i].canRun() || i == getBall)
            {
                continue;
            }
            float df = distance(stick[i].pos3d.x, stick[i].pos3d.z, ball.preview[step2].x, ball.preview[step2].z);
            if (df < minDist2)
            {
                minDist2 = df;
                who2 = i;
            }
        }
        // Scales ball speed against a stick's current speed to decide whether the receiver is
        // dropped from the chase.
        float preview = ball.speed / 70;
        if (who1 != -1 && who1 == getBall && preview > stick[who1].curSpeed)
        {
            who1 = -1;
        }
        if (who2 != -1 && who2 == getBall && preview > stick[who2].curSpeed)
        {
            who2 = -1;
        }

        if (who1 != -1 && Mathf.Abs(ball.preview[step1].x) < HALFX * 1.02f)
        {
            this.stick[who1].runTo.Set(ball.preview[step1].x, 0, ball.preview[step1].z);
            this.stick[who1].dontWalk = true;
        }
        if (who2 != -1 && Mathf.Abs(ball.preview[step2].x) < HALFX * 1.02f)
        {
            if (pp.level == 0 && (hasBall != -1) && HasCtrl(who2) == false)
            {
                return;
            }
            this.stick[who2].runTo.Set(ball.preview[step2].x, 0, ball.preview[step2].z);
            this.stick[who2].dontWalk = true;
        }
    }

    /// <summary>
    /// The opponent nearest the ball defends the holder. At a per-level interval the AI places it
    /// between the holder and the basket, one BLOCKX out or half a BLOCKX when the holder is near
    /// the arc or has held the ball long. It only steps up once the holder is past BLOCKX into its
    /// attack half or has held the ball three seconds.
    /// </summary>
    private void Defend()
    {
        if (hasBall == -1)
        {
            for (int i = 0; i < this.sticks; i++)
            {
                this.stick[i].interceptCnt = 0;
                this.stick[i].defend = false;
            }
            return;
        }

        int d = -1;
        float dist = 9999;
        // Defenders come from the team that doesn't hold the ball.
        int addTeam_ = (this.stick[hasBall].team == Team.Team2 ? 0 : 5);
        for (int i = addTeam_; i < 5 + addTeam_; i++)
        {
            if (!stick[i].canRun())
            {
                continue;
            }
            float dbi = distToBall(i);
            if (dbi < dist)
            {
                dist = dbi;
                d = i;
            }
        }

        if (d == -1)
        {
            return;
        }

        bool humanCtrl = HasCtrl(d);

        float[] evalDefLevel = { 0.3f, 0.2f, 0.15f, 0.1f };
        if (d != -1 && stick[d].timerDefend > evalDefLevel[pp.level] && !humanCtrl)
        {
            stick[d].timerDefend -= evalDefLevel[pp.level];

            for (int i = addTeam_; i < addTeam_ + 5; i++)
            {
                stick[i].defend = false;
                stick[i].dontRun = false;
            }

            stick[d].defend = true;

            Vector2 basketDir = new Vector2(BASKETX * (this.stick[hasBall].team == Team.Team1 ? 1 : -1) - stick[hasBall].pos3d.x, -this.stick[hasBall].pos3d.z);
            basketDir.Normalize();

            float blockDistance = BLOCKX * 1;
            if (distToBasket(hasBall) < DIST3POINTER + pp.level * 0.1f * BLOCKX || timeBall > 3 - pp.level * 0.7f)
            {
                blockDistance = BLOCKX * 0.5f;
                stick[d].dontWalk = true;
            }
            if ((stick[hasBall].team == Team.Team1 && ball.x > BLOCKX) || (stick[hasBall].team == Team.Team2 && ball.x < -BLOCKX) || timeBall > 3)
            {
                stick[d].runTo = stick[hasBall].pos3d;
                stick[d].runTo.x += basketDir.x * blockDistance;
                stick[d].runTo.z += basketDir.y * blockDistance;
            }
        }

        // Closeness builds up: interceptCnt grows by real time while within half a BLOCKX and
        // decays otherwise. A steal needs more than 1.0–0.4 s by level, a block of a shot more
        // than 1.0–0.2 s; e.g. at level 2 an AI has to stay close for 0.6 s to steal.
        float intDist = BLOCKX * 0.5f;
        if (distToBall(d) <= intDist)
        {
            stick[d].interceptCnt += deltaTime;
        }
        else if (stick[d].interceptCnt > 0)
        {
            stick[d].interceptCnt -= deltaTime;
        }

        // A human defender steals or blocks at once while holding button 2.
        bool force = false;
        if (humanCtrl && this.stick[hasBall].team != this.stick[d].team)
        {
            if (stick[d].canRun() || stick[d].steal != 0)
            {
                if (joypad.ButtonPush(2, false))
                {
                    stick[d].defend = true;
                    force = true;
                }
                else
                {
                    stick[d].defend = false;
                }
            }
        }

        float db = distToBall(d);
        float[] evalIntLevel = { 1.0f, 0.8f, 0.6f, 0.4f };
        float[] evalBlockLevel = { 1.0f, 0.7f, 0.45f, 0.2f };

        bool doSteal = (stick[hasBall].shot == 0 && stick[hasBall].dunk == 0 && stick[d].defend && (force || stick[d].interceptCnt > evalIntLevel[pp.level]));
        bool doBlock = (stick[hasBall].shot > 0 && stick[hasBall].timer > 0.1f && (force || stick[d].interceptCnt > evalBlockLevel[pp.level]));

        if (doBlock || doSteal)
        {
            if (doBlock)
            {
                stick[d].doBlockJump();
                stick[d].runTo = stick[hasBall].pos3d;
                stick[d].defend = false;
            }
            else
            {
                // A steal only takes the ball within half a BLOCKX; the holder trips and the ball
                // rolls loose. SetCtrl(−1) then only clears the button press time.
                stick[d].doSteal();
                stick[d].defend = false;

                if (db <= intDist)
                {
                    this.stick[hasBall].doTrip(true);
                    stick[d].curSpeed = 0;
                    ball.setAcceleration(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f));
                    getBall = -1;
                    hadBall = hasBall;
                    hasBall = -1;
                    timeBall = 0;
                    evalRun = 0;
                    SetCtrl(hasBall);
                    stat_steal[(int)stick[d].team]++;

                    PlayRecordableAudioClip(this.ball.audioClipBallStop, Vector3.zero, 1);
                }
            }
        }
    }
    /// <summary>
    /// Rebound jumping after a ring hit. While the ball is still rising, the per-team reaction
    /// delays and the timer are renewed, and a stick near the ring takes human control of its team.
    /// </summary>
    private void ReboundJump(int who)
    {
        int addTeam_ = (this.stick[who].team == Team.Team1 ? 0 : 5);
        float db = distToBall(who);
        if (ball.accY > 0)
        {
            kickoffdelay1 = CCRANDOM_0_1() * (0.5f * 0.5f);
            kickoffdelay2 = CCRANDOM_0_1() * (0.5f * 0.5f);
            timer = 0;
            if (db <= BLOCKX * 0.9f && ball.hitRing)
            {
                SetCtrl(who);
            }
        }
        // ball too low to jump for
        if (ball.y < HEADY * 1.5f)
        {
            return;
        }

        // ball is above basket
        if (distance(ball.x, ball.z, (ball.x < 0 ? -BASKETX : BASKETX), 0) < BALLD && ball.y > BASKETY)
        {
            return;
        }

        // your team-guy timer<333ms --> no jump
        int getB = 0;
        // If any teammate jumped within the last 0.333 s, nobody else on that team jumps, so a
        // team doesn't leap all at once.
        for (int i = addTeam_; i < addTeam_ + 5; i++)
        {
            if (this.stick[i].blockJump > 0 && this.stick[i].timer < 0.333f)
            {
                getB++;
            }
        }
        if (getB >= 1)
        {
            return;
        }

        // Humans jump on button 2; AI sticks jump within 0.9·BLOCKX once their team's delay has
        // passed.
        if ((HasCtrl(who) && joypad.ButtonPushStart(2)) || (this.stick[who].team == Team.Team1 && db <= BLOCKX * 0.9f && timer > kickoffdelay1) ||
            (this.stick[who].team == Team.Team2 && db <= BLOCKX * 0.9f && timer > kickoffdelay2))
        {
            this.stick[who].doBlockJump();
        }
    }

    /// <summary>
    /// Resolves a jump near the ball away from center (beyond two BLOCKX along x) while no dunk is
    /// on. The right hand must be within HEADY times 0.5 down to 0.35 by level of the ball's
    /// height.
    /// </summary>
    private void JumpCatch(int who)
    {
        if (distToBall(who) <= BLOCKX * 0.5f && who != hasBall && Mathf.Abs(ball.x) > BLOCKX * 2)
        {
            if (hasBall == -1 || this.stick[hasBall].dunk == 0)
            {
                float[] mul = { 0.5f, 0.45f, 0.40f, 0.35f };
                if (Mathf.Abs(stick[who].animatedCharacter.transformRightHand.position.y - ball.y) < HEADY * mul[pp.level])
                {
                    fouled = (hasBall != -1 ? hasBall : hadBall);

                    // Outside the graveyard and the tutorial, one catch in ten may become a foul:
                    // only against an opponent who is shooting, within 0.6·BLOCKX of the jumper
                    // and within three BLOCKX of the basket. Then the fouled player faints, the
                    // ball drops loose, and foul holds the fouling team for gameStarters.
                    bool makeItFoul = false;
                    if ((makeItFoul = ((isGraveyard == false && isTutor == false && CCRANDOM_0_1() < 0.1f))))
                    {
                        makeItFoul = (makeItFoul && fouled != -1 && stick[who].team != stick[fouled].team && stick[fouled].shot > 0 && dist2Sticks(who, fouled) < BLOCKX * 0.6f && distToBasket(fouled) < (BLOCKX * 3));
                    }
                    if (makeItFoul)
                    {
                        stick[fouled].doFaint();
                        stat_foul[(int)stick[who].team]++;
                        this.foul = (int)stick[who].team;
                        timer = 0;
                        ball.setAcceleration(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
                        if ((HasPlayers(stick[who].team)) && !isTutor)
                        {
                            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FoulsPerformed);
                        }
                        if ((HasPlayers(stick[fouled].team)) && !isTutor)
                        {
                            GameEngineSingleton<RewardManager>.Instance.AccountForReward(RewardConditionType.FoulsReceived);
                        }
                        getBall = -1;
                        hadBall = hasBall; 
                        hasBall = -1;
                    }
                    else
                    {
                        // Otherwise it is a block or rebound: the jumper takes the ball and any
                        // previous holder faints.
                        stat_block[(int)stick[who].team]++;
                        int blocked = (hasBall != -1 ? hasBall : hadBall);
                        if (blocked != -1)
                        {
                            stick[blocked].doFaint();
                        }
                        getBall = -1;
                        hasBall = who;
                        hadBall = who;
                        stick[who].holdingBall = true;
                        this.stat_rebound[(int)stick[who].team]++;
                    }
                    timeBall = 0;
                    evalRun = 0;
                    SetCtrl(hasBall);
                    PlayRecordableAudioClip(this.ball.audioClipBallStop, Vector3.zero, 1);

                    for (int i = 0; i < this.sticks; i++)
                    {
                        this.stick[i].interceptCnt = 0;
                        this.stick[i].defend = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances an intro step and restarts the timer, so the next step's time check counts from
    /// this moment.
    /// </summary>
    void nextStep(ref int state)
    {
        state++;
        timer = 0;
    }

    /// <summary>
    /// Hides players and referee for the intro and lines up the seven cheerleaders in two rows near
    /// center: (7 + 1)/2 = 4 in the back row at z 2.3·BLOCKZ and 3 in front at 1.5·BLOCKZ, spaced
    /// 0.8·BLOCKX with tiny random offsets.
    /// </summary>
    private void prepareStartup()
    {
        foreach(Stick s in this.stick)
        {
            s.gameObject.SetActive(false);
        }
        foreach (Stick s in this.referee)
        {
            s.gameObject.SetActive(false);
        }

        int half = (chearleaders + 1) / 2;
        for (int i = 0; i < chearleaders; i++)
        {
            int x = i;
            int x2 = (i - half);
            if (i < half)
            {
                chearleader[i].pos3d.Set(BLOCKX * (-1.2f + x * 0.8f + CCRANDOM_MINUS1_1() * 0.02f), 0, BLOCKZ * (2.3f + CCRANDOM_MINUS1_1() * 0.03f));
            }
            else
            {
                chearleader[i].pos3d.Set(BLOCKX * (-0.8f + x2 * 0.8f + CCRANDOM_MINUS1_1() * 0.02f), 0, BLOCKZ * (1.5f + CCRANDOM_MINUS1_1() * 0.03f));
            }
            chearleader[i].runTo = chearleader[i].pos3d;
        }
    }

    /// <summary>
    /// Intro steps in order: 1 camera and line-up; 2 music and dance after 0.1 s; 3 second camera
    /// after 3 s; 4 ends the dance after 13 s; 5 kickoff camera and swipe; 6 players appear on
    /// their kickoff spots after 0.25 s; 7 ends the intro after 1 s. step counts up with each
    /// check, so each value of intro matches one block, and nextStep's timer reset keeps two blocks
    /// from running in the same frame.
    /// </summary>
    void doIntro()
    {
        int step = 1;
        if (intro == step++)
        {
            cameraMove.TransformTo(cameraChearleader.transform, 0.2f, 0.5f);

            prepareStartup();

            foreach (Stick c in chearleader)
            {
                c.rot3d = c.rot3dnow = 90;
                c.rotationFixed = true;
            }

            AudioSource.PlayClipAtPoint(this.audioClipCrowdGoal, Vector3.zero);
            nextStep(ref intro);
        }
        if (intro == step++ && timer > 0.1f)
        {
            this.audioSourceDance.Play();
            recorder.RecordAudioClip(this.audioSourceDance.clip, 1);

            int anim = 1;
            if (isGraveyard)
            {
                anim = DANCEANIMATIONS;
            }
            foreach (Stick c in chearleader)
            {
                c.doDance(anim);
            }

            nextStep(ref intro);
        }
        if (intro == step++ && timer > 1 + 2)
        {
            cameraMove.TransformTo(cameraChearleader2.transform, 0, 0.01f);
            nextStep(ref intro);
        }

        // 13 sec chearleaders
        if (intro == step++ && timer > 10 + 2 + 1)
        {
            nextStep(ref intro);
        }

        // In the first second of the early steps buttons are cleared, so a press carried over from
        // the menu doesn't skip the intro.
        if (intro <= 2 && timer < 1)
        {
            joypad.ButtonReset(0, true);
        }

        // abort
        if (intro >= 2 && intro < step && joypad.ButtonPush(0, true))
        {
            this.userQuit = true;
            intro = step;
            timer = 1;
        }

        if (intro == step++)
        {
            cameraMove.TransformTo(cameraKickoff.transform, 2, 1);
            SwipeOverScreenBottomToTop(0.5f, this.hud.swipeImage);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 0.25f)
        {
            setChearleadersForGame();

            foreach (Stick o in stick)
            {
                o.gameObject.SetActive(true);
                o.ResetCollision();
            }
            foreach (Stick o in referee)
            {
                o.gameObject.SetActive(true);
                o.ResetCollision();
            }
            prepareKickoff();

            foreach (Stick o in stick)
            {
                o.pos3d = o.runTo;
                o.doStand();
            }
            nextStep(ref intro);
        }
        if (intro == step++ && timer > 1)
        {
            intro = 0;
            timer = 0;
            this.audioSourceDance.Stop();

            if (isGraveyard)
            {
                this.audioSourceAmbience.Play();
            }
        }
    }

    /// <summary>
    /// Only the first three cheerleaders (KI 100–102) stay for the match, standing in a diagonal
    /// row near the +x end on the +z side, or the −x end for away matches. The rest are hidden.
    /// </summary>
    void setChearleadersForGame()
    {
        int cntLeft = 0;
        int cntRight = 0;
        float flip = pp.homeMatch ? 1f : -1f;
        foreach (Stick c in chearleader)
        {
            if (c.KI >= 103)
            {
                c.gameObject.SetActive(false);
            }
            else
            {
                c.pos3d = c.runTo = new Vector3(((BLOCKX * 9.5f + cntLeft++ * BLOCKX * 0.4f + UnityEngine.Random.value * BLOCKX * 0.1f) * flip), 0, ((HALFZ - BLOCKZ * 0.5f) - cntRight++ * BLOCKZ * 0.65f + UnityEngine.Random.value * BLOCKZ * 0.1f));
            }
        }
    }

    /// <summary>
    /// Tutorial bubbles in order: welcome, the rewards bubble only on the first tutorial start, the
    /// first info, then one on gaining possession and one each for holding the ball with Team1 and
    /// Team2. Each is shown once and none while paused.
    /// </summary>
    private void ShowTutor()
    {
        if (IsPause())
        {
            return;
        }
        if (timer > 0.5f && tutorShown[0] == false)
        {
            tutorShown[0] = true;
            hud.ShowTutor(Hud.TutorInfo.welcome);
        }
        else if (timer > 3.1f && tutorShown[0] == true && tutorShown[2] == false)
        {
            tutorShown[2] = true;
            if (GameEngineSingleton<RewardManager>.Instance.RewardCount(RewardConditionType.TutorialStarted) <= 1)
            {
                hud.ShowTutor(Hud.TutorInfo.rewards);
            }
            else
            {
                timer = 3.2f;
            }
        }
        else if (timer > 3.2f && tutorShown[0] == true && tutorShown[3] == false)
        {
            tutorShown[3] = true;
            hud.ShowTutor(Hud.TutorInfo.info1);
            timer = 0f;
        }
        else if (timer > 0.7f && start > 0 && kickoff == 0 && hasBall != -1 && tutorShown[4] == false)
        {
            tutorShown[4] = true;
            hud.ShowTutor(Hud.TutorInfo.info2);
        }
        else if (timer > 0.5f && hasBall != -1 && stick[hasBall].team == Team.Team1 && tutorShown[4] == true && tutorShown[5] == false)
        {
            tutorShown[5] = true;
            hud.ShowTutor(Hud.TutorInfo.info3);
        }
        else if (timer > 0.5f && hasBall != -1 && stick[hasBall].team == Team.Team2 && tutorShown[4] == true && tutorShown[6] == false)
        {
            tutorShown[6] = true;
            hud.ShowTutor(Hud.TutorInfo.info4);
        }
    }

    /// <summary>
    /// Shows the easy-game hint once, half a second into play.
    /// </summary>
    private void ShowEasyGameInfo()
    {
        if (timer > 0.5f && easyShown == 0)
        {
            easyShown++;
            hud.ShowTutor(Hud.TutorInfo.easyGame);
        }
    }

    /// <summary>
    /// Shows the autoRun hint once, half a second into play.
    /// </summary>
    private void ShowAutorunInfo()
    {
        if (timer > 0.5f && autorunShown == 0)
        {
            autorunShown++;
            hud.ShowTutor(Hud.TutorInfo.autorun);
        }
    }

    private int testInx = 0;
    private bool userQuit = false;
    private int easyShown = 0;
    private int autorunShown = 0;

    /// <summary>
    /// Frame time in 1/60 s units: 1 at 60 fps, 2 at 30 fps, so per-frame amounts scaled by it stay
    /// constant per second.
    /// </summary>
    public static float deltaTimeFactor
    {
        get
        {
            return deltaTime * 60;
        }
    }

    public static float deltaTime
    {
        get
        {
            return Time.deltaTime;
        }
    }

    public float distToRunTo(Stick stick)
    {
        return distance(stick.pos3d.x, stick.pos3d.z, stick.runTo.x, stick.runTo.z);
    }

    /// <summary>
    /// With no stick (−1) the distance is 0, so an absent holder counts as already in place.
    /// </summary>
    float distToRunTo(int who)
    {
        if (who == -1)
        {
            return 0;
        }
        return distToRunTo(this.stick[who]);
    }

    public float dist2Sticks(Stick who, Stick check)
    {
        return distance(who.pos3d.x, who.pos3d.z, check.pos3d.x, check.pos3d.z);
    }

    float dist2Sticks(int who, int check)
    {
        return dist2Sticks(this.stick[who], this.stick[check]);
    }

    public float distToBall(int who)
    {
        return distToBall(this.stick[who]);
    }
    public float distToBall(Stick who)
    {
        return distance(who.pos3d.x, who.pos3d.z, ball.x, ball.z);
    }

    public float distToPos(Stick who, Vector3 pos)
    {
        return distance(who.pos3d.x, who.pos3d.z, pos.x, pos.z);
    }

    /// <summary>
    /// Distance from a stick to the basket it attacks. Behind the basket's front edge only |z|
    /// counts; elsewhere it is measured to a point 0.333 in front of the basket. Then it is divided
    /// by a factor between 0.98 and 1.01 that depends on the angle: a Team1 stick at (6, 0) gets
    /// 6.0/1.01 = 5.94, while on a 45° diagonal the factor clamps to 0.98 and the distance grows by
    /// about 2%.
    /// </summary>
    public float distToBasket(int who)
    {
        float x = this.stick[who].pos3d.x;
        float z = this.stick[who].pos3d.z;
        float d = 0;
        if ((this.stick[who].team == Team.Team1 && x > BASKETX - BASKETRING_R) || (this.stick[who].team == Team.Team2 && x < -BASKETX + BASKETRING_R))
        {
            // on this or opposite site of both baskets use z
            d = Mathf.Abs(z);
        }
        else
        {
            // between the lines calc dist
            d = distance(x, z, this.stick[who].team == Team.Team1 ? BASKETX - 0.333f : -BASKETX + 0.333f, 0);
        }

        float distFromCenterZ = Mathf.Abs(z);
        float distFromCenterX = BASKETX - Mathf.Abs(x);
        float r = (distFromCenterZ < distFromCenterX) ? distFromCenterZ / distFromCenterX : distFromCenterX / distFromCenterZ;
        r = 1.01f - Mathf.Abs(r) / 10;
        r = Mathf.Clamp(r, 0.98f, 1.01f);
        d /= r;
        return d;
    }

    /// <summary>
    /// Precomputes the Euclidean length for every pair of x and z deltas from 0 to 27.9 in 0.1
    /// steps, about 78,000 entries; distance reads it.
    /// </summary>
    void InitDistanceTable()
    {
        distanceTable = new float[distanceTableSize, distanceTableSize];
        for (int x = 0; x < distanceTableSize; x++)
        {
            for (int y = 0; y < distanceTableSize; y++)
            {
                distanceTable[x, y] = new Vector2(x * .1f, y * .1f).magnitude;
            }
        }
    }

    /// <summary>
    /// Table lookup that truncates both deltas to 0.1: dx 1.27 and dz 0.34 read entry [12, 3] =
    /// 1.237. Deltas are capped at 27.9; when dx hits the cap, dz is forced to it as well, giving
    /// about 39.5.
    /// </summary>
    public float distance(float x1, float z1, float x2, float z2)
    {
        int maxindex = distanceTableSize - 1;
        int xd = (int)Mathf.Min(Mathf.Abs(x1 - x2) * 10, maxindex);
        int zd = (int)Mathf.Min(Mathf.Abs(z1 - z2) * 10, maxindex);
        if (xd == maxindex)
        {
            zd = maxindex;
        }
        return distanceTable[xd, zd];
    }

    public float rnd(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public int rnd(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public float CCRANDOM_0_1()
    {
        return UnityEngine.Random.Range(0f, 1f);
    }

    public float CCRANDOM_MINUS1_1()
    {
        return UnityEngine.Random.Range(-1f, 1f);
    }



    float CC_DEGREES_TO_RADIANS(float deg)
    {
        return ((deg) * 0.017453292f);
    }

    /// <summary>
    /// Appends a line and, once more than twenty newlines are counted, drops the oldest line; one
    /// call removes one line.
    /// </summary>
    public static void Log(string txt)
    {
        logText += txt + "\n";
        int cnt = 0;
        int p = 0;
        while (p != -1)
        {
            p = logText.IndexOf('\n', p + 1);
            if (p != -1)
            {
                cnt++;
            }
        }
        if (cnt > 20)
        {
            logText = logText.Substring(logText.IndexOf('\n') + 1);
        }
    }

    /// <summary>
    /// Shows the sprite at full alpha, waits, then fades it by 2 alpha per second (about half a
    /// second) before disabling it.
    /// </summary>
    IEnumerator FadeOut(float waitTime, SpriteRenderer sprite)
    {
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
        sprite.enabled = true;

        yield return new WaitForSeconds(waitTime);

        while (sprite.color.a > 0.05f)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Clamp01(sprite.color.a - deltaTime * 2));

            yield return null;
        }

        sprite.enabled = false;
    }

    /// <summary>
    /// The same fade for a material, deactivating the object at the end; the material's color is
    /// changed in place.
    /// </summary>
    IEnumerator FadeOut(float waitTime, GameObject go, Material material)
    {
        material.color = new Color(material.color.r, material.color.g, material.color.b, 1);

        yield return new WaitForSeconds(waitTime);

        while (material.color.a > 0.05f)
        {
            material.color = new Color(material.color.r, material.color.g, material.color.b, Mathf.Clamp01(material.color.a - deltaTime * 2));

            yield return null;
        }

        go.SetActive(false);
    }

    void SwipeOverScreenBottomToTop(float time, Transform image)
    {
        StartCoroutine(SwipeOverScreenBottomToTopCoroutine(time, image));
    }

    /// <summary>
    /// Moves the image from −range to +range over time·60 steps, with each step scaled by
    /// deltaTimeFactor. For 0.5 s that is 30 steps of 2·range/31. It ends snapped at +range, so the
    /// next call reads the same range, and is then hidden.
    /// </summary>
    IEnumerator SwipeOverScreenBottomToTopCoroutine(float time, Transform image)
    {
        image.gameObject.SetActive(true);

        float range = Mathf.Abs(image.transform.localPosition.y);
        float steps = time * 60;
        float step = (range * 2) / (steps + 1);
        image.transform.localPosition = new Vector3(0, -range, 0);

        for (int i = 0; i < steps; i++)
        {
            image.transform.localPosition += new Vector3(0, step * deltaTimeFactor, 0);
            yield return null;
        }

        image.transform.localPosition = new Vector3(0, range, 0);

        image.gameObject.SetActive(false);
    }


    /// <summary>
    /// Gives the stick to the first of the four player slots on its team, unless demo mode is on,
    /// the index is −1, or a player already controls it.
    /// </summary>
    void SetCtrl(int who, bool resetJoy = true)
    {
        if (resetJoy)
        {
            joypad.buttonPressTime = 0;
        }
        if (who == -1 || pp.demo)
        {
            return;
        }
        if (CtrlUsed(who))
        {
            return;
        }

        int player = 0;
        while (pp.playersTeam[player] != stick[who].team)
        {
            if (++player == 4)
            {
                return;
            }
        }

        SetCtrl(who, player, resetJoy);
    }

    /// <summary>
    /// Clears the slot's kept run target and the button press time, and restarts the auto-switch
    /// delay; the stick is assigned only if no player controls it yet.
    /// </summary>
    void SetCtrl(int who, int player, bool resetJoy = true)
    {
        if (resetJoy)
        {
            joyRunTo[player] = Vector2.zero;
            joypad.buttonPressTime = 0;
        }
        if (who == -1 || pp.demo)
        {
            return;
        }

        evalCtrl = 0;
        if (CtrlUsed(who))
        {
            return;
        }
        hasCtrl[player] = who;
    }

    /// <summary>
    /// Works on a copy of playersTeam and clears an entry once used, so each player slot takes at
    /// most one stick from the list, in list order.
    /// </summary>
    void SetCtrls(int[] list)
    {
        Team[] t = new Team[pp.playersTeam.Length];
        pp.playersTeam.CopyTo(t, 0);
        foreach (int l in list)
        {
            if (!CtrlUsed(l))
            {
                for (int i = 0; i < t.Length; i++)
                {
                    if (stick[l].team == t[i])
                    {
                        hasCtrl[i] = l;
                        t[i] = Team.NotSet;
                        break;
                    }
                }
            }
        }
    }

    private bool CtrlUsed(int who)
    {
        for (int i = 0; i < 4; i++)
        {
            if (hasCtrl[i] == who)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Besides the answer, this points joypad.currentJoypad at the controlling player slot, or at 4
    /// when none controls the stick, unless setCurrentJoypad is false. Callers rely on that before
    /// reading buttons.
    /// </summary>
    public bool HasCtrl(int check, bool setCurrentJoypad = true)
    {
        if (setCurrentJoypad)
        {
            joypad.currentJoypad = 4;
        }

        if (check == -1)
        {
            return false;
        }
        for (int p = 0; p < 4; p++)
        {
            if ((int)pp.playersTeam[p] == 0)
            {
                continue;
            }
            if (hasCtrl[p] == check)
            {
                if (setCurrentJoypad)
                {
                    joypad.currentJoypad = p;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any of the four player slots belongs to the team; reward counting uses it to skip
    /// all-AI sides.
    /// </summary>
    public bool HasPlayers(Team team)
    {
        for (int i = 0; i < 4; i++)
        {
            if (pp.playersTeam[i] == team)
            {
                return true;
            }
        }

        return false;
    }

    public Stick HasBall()
    {
        if (hasBall == -1)
        {
            return null;
        }

        return stick[hasBall];
    }

    public static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp;
        temp = lhs;
        lhs = rhs;
        rhs = temp;
    }
    public static float angleDiff(Stick stick, float point1x, float point1y, float point2x,
   float point2y)
    {
        return Vector2.Angle(new Vector2(point1x - stick.pos3d.x, point1y - stick.pos3d.z),
            new Vector2(point2x - stick.pos3d.x, point2y - stick.pos3d.z));
    }

    /// <summary>
    /// Heading from the stick to (x, z) in degrees, negated so that angles turn the same way as the
    /// players' rotations; the dunk check compares two of these.
    /// </summary>
    public static float angle(Stick stick, float x, float z)
    {
        return -57.29578f * Mathf.Atan2(z - stick.pos3d.z, x - stick.pos3d.x);
    }
}
