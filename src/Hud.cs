/*
 * Drives the in-match heads-up display. Start fills team names, colours and score labels from the
 * player profile. Update then refreshes the score, the game clock, the shot clock, the period and
 * the action-button sprites every frame. The button handlers and Show methods send the pause,
 * record, stats and season-done screens through the shared MenuManager, and check its CurrentMenu
 * to decide whether to open or close each one. ShowTutor shows each tutorial hint once per Hud
 * instance, and its dialogs run in coroutines that pause and resume the game.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
	/// <summary>
	/// The integer value of end sizes shownInfo, so any new hint must be declared before end or it
	/// will index past the array.
	/// </summary>
	public enum TutorInfo
	{
		welcome,
		autorun,
		rewards,
		info1,
		info2,
		info3,
		info4,
		easyGame,
		end
	}

	public Canvas canvas;

	public Menu menuPause;

	public MenuRecord menuRecord;

	public MenuSeasonDone menuSeasonDone;

	public DialogTutor prefabTutorDialog;

	public Dialog prefabDialog;

	/// <summary>
	/// Indexed by the party player's index, in step with labelPartyPlayerName and
	/// labelPartyPlayerScore.
	/// </summary>
	public Transform[] partyPlayer = new Transform[4];

	/// <summary>
	/// OnCameraButtonChanged cycles the FOV between these bounds: with the defaults it goes 9, 11,
	/// 13, 15, then 17 exceeds 15 and wraps back to 9.
	/// </summary>
	public float cameraFOVMin = 9f;

	public float cameraFOVMax = 15f;

	public float cameraFOVStep = 2f;

	private Game game;

	private MenuManager menuManager;

	public Image teamColor1;

	public Image teamColor2;

	public Text warningText;

	private Text[] score;

	public Image button1;

	public Image button2;

	public Sprite buttonDefend;

	public Sprite buttonPass;

	public Sprite buttonShoot;

	public Sprite buttonSlide;

	public Sprite controllerSpritePS;

	public Sprite controllerSpriteXBOX;

	public Sprite controllerSpriteXBOXONE;

	public Sprite controllerSpriteSHIELD;

	public Sprite controllerSpriteGEN;

	public Image imageTutorController;

	public Text[] labelPartyPlayerName;

	public Text[] labelPartyPlayerScore;

	public Button buttonRecord;

	public Button buttonPause;

	public Text periodText;

	/// <summary>
	/// Update picks an entry with period minus one, clamped to 0..4, so every period from 5 upward
	/// shows the last entry.
	/// </summary>
	private string[] periods = new string[]
	{
		"第1节",
		"第2节",
		"第3节",
		"第4节",
		"加时赛"
	};

	public Text timeText;

	public Text timeShotText;

	public Transform swipeImage;

	public RewardBubble rewardBubblePrefab;

	/// <summary>
	/// Created on first use in ShowTutor and never cleared, so hints repeat only when a new Hud
	/// instance is created.
	/// </summary>
	private bool[] shownInfo;

	/// <summary>
	/// These three fields hold the latest ShowTutorDialog arguments and are read later by the
	/// coroutines. A second call before a dialog appears replaces the first call's text.
	/// </summary>
	private bool _pause;

	private string _title = string.Empty;

	private string _info = string.Empty;

	private GameObject seperator;

	private void Start()
    {
        // GameObject.Find returns null when no object has that name, and the GetComponent call on
        // it would then throw.
        game = GameObject.Find("Game").GetComponent<Game>();
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        // Spaces become line breaks first, then underscores become spaces, so an underscore keeps
        // words on one line: "New_York Stars" becomes "New York" over "Stars".
        string nameTeam1 = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameShort.Replace(' ', '\n').Replace('_', ' ');
        string nameTeam2 = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameShort.Replace(' ', '\n').Replace('_', ' ');

        var labelNames = GameObject.Find("Name (1)").GetComponent<Text>();
        var labelNames2 = GameObject.Find("Name (2)").GetComponent<Text>();




        labelNames.text = nameTeam1;
        labelNames2.text = nameTeam2;



        teamColor1.color = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor(0);
        teamColor2.color = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor(1);
        score = new Text[2];
        // score[0] comes from "Score (1)" and score[1] from "Score (2)". Update fills them from
        // stat_score[1] and stat_score[2].
        for (int i = 1; i <= 2; i++)
        {
            score[i - 1] = GameObject.Find("Score (" + i.ToString() + ")").GetComponent<Text>();
        }

        game.joypad.UpdateControls();
        imageTutorController.gameObject.SetActive(value: false);
        // Every party slot is hidden first, so only the local party player's slot is visible after
        // the check below.
        foreach (Transform transform in partyPlayer)
        {
            transform.gameObject.SetActive(value: false);
        }

        warningText.gameObject.SetActive(value: false);

        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
        {
            partyPlayer[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].gameObject.SetActive(value: true);
            labelPartyPlayerName[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.playerName;
            labelPartyPlayerScore[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = string.Empty;
        }
    }

    private void Update()
	{
		if (Game.playbackModeActive)
		{
			return;
		}
		// The record button appears only when the mode supports recording and the recorder reports
		// a size greater than 60.
		if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported && Game.recorder.RecordSize() > 60)
		{
			buttonRecord.gameObject.SetActive(value: true);
		}
		else
		{
			buttonRecord.gameObject.SetActive(value: false);
		}

		// The rank label updates only once game.goal is non-zero. A ranking outside 1 to 4 writes
		// an empty string.
		if (game.goal != 0 && GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
		{
			string text = string.Empty;
			switch (GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(GameEngineSingleton<PlayerProfile>.Instance.partyPlayer))
			{
				case 1:
					text = "1st";
					break;
				case 2:
					text = "2nd";
					break;
				case 3:
					text = "3rd";
					break;
				case 4:
					text = "4th";
					break;
			}
			labelPartyPlayerScore[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = text;
		}
		for (int i = 1; i <= 2; i++)
		{
			score[i - 1].text = game.stat_score[i].ToString();
		}
		// The arithmetic treats game.time as 60 units per second: 7325 gives 7325 / 3600 = 2
		// minutes and 125 / 60 = 2 seconds, shown as "2:02".
		int minutes = (int)game.time / 3600;
		int seconds = (int)game.time % 3600 / 60;
		timeText.text = string.Format("{0}:{1:00}", minutes, seconds);
		// Adding 0.5 before truncating rounds positive values half up: 4.5 shows "5", 4.4 shows
		// "4".
		timeShotText.text = string.Format("{0}", (int)(game.timeShot + 0.5f));
		periodText.text = string.Format("{0}", periods[Mathf.Clamp(game.period - 1, 0, 4)]);
		// In demo mode, and while no stick holds the ball, the button sprites keep their previous
		// values.
		if (!GameEngineSingleton<PlayerProfile>.Instance.demo)
		{
			Stick stick = game.HasBall();
			if (stick != null)
			{
				if (stick.team == Game.Team.Team1)
				{
					button1.sprite = buttonPass;
					button2.sprite = buttonShoot;
				}
				else
				{
					button1.sprite = buttonDefend;
					button2.sprite = buttonSlide;
				}
			}
		}
		if (GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("Pause", -1))
		{
			OnPauseClicked();
		}
		// Input goes to menus instead of the joypad whenever any menu is current, including
		// tutorial dialogs.
		game.joypad.ignoreInput = (menuManager.CurrentMenu != null);
	}

	public void OnPauseClicked()
	{
		// Ignored while a menu other than the pause menu is open and the game is paused, such as a
		// tutorial dialog. Otherwise the method toggles the pause menu.
		if (menuManager.CurrentMenu != null && menuManager.CurrentMenu != menuPause && Game.IsPause())
		{
			return;
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		game.joypad.ButtonReset(0, false);
		if (menuManager.CurrentMenu == menuPause)
		{
			menuManager.ShowMenu(null, false, -1f);
			GameEngineSingleton<GameEngine>.Instance.location = "Game";
		}
		else
		{
			ShowPauseMenu(setNoLocation: false);
		}
	}

	public void OnRecordClicked()
	{
		// Ignored while the pause menu is open. Otherwise the method toggles the record menu, and
		// closing it stops playback and unpauses the game.
		if (menuManager.CurrentMenu == menuPause)
		{
			return;
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		if (menuManager.CurrentMenu == menuRecord)
		{
			menuRecord.OnPlayback(false);
			Game.SetPause(false);
			menuManager.ShowMenu(null, false, -1f);
			GameEngineSingleton<GameEngine>.Instance.location = "Game";
		}
		else
		{
			ShowRecordMenu();
		}
	}

	public void ShowRecordMenu()
	{
		// Playback is switched on before the menu is shown.
		menuRecord.OnPlayback(true);
		menuManager.ShowMenu(menuRecord, false, -1f);
	}

	public void ShowPauseMenu(bool setNoLocation)
	{
		// Does nothing if the pause, season-done or record menu is already current. When
		// setNoLocation is true, the menu's location is set to null instead of "MenuPause".
		if (menuManager.CurrentMenu != menuPause && menuManager.CurrentMenu != menuSeasonDone && menuManager.CurrentMenu != menuRecord)
		{
			menuPause.location = ((!setNoLocation) ? "MenuPause" : null);
			menuManager.ShowMenu(menuPause, false, -1f);
		}
	}

	public void HideSeasonDoneMenu()
	{
		ShowGameStats();
	}

	public void ShowSeasonDoneMenu()
	{
		// Gives the season-done menu a reference to this Hud before it is shown.
		menuSeasonDone.hud = this;
		menuManager.ShowMenu(menuSeasonDone, false, -1f);
	}

	public void ShowGameStats()
	{
		// Reuses the pause menu as a stats screen under location "MenuStats". The cast requires
		// menuPause to be a MenuPause. The rate-app request is made even when the pause menu is
		// already showing.
		if (menuManager.CurrentMenu != menuPause)
		{
			menuPause.location = "MenuStats";
			menuManager.ShowMenu(menuPause, false, -1f);
			((MenuPause)menuPause).HideResumeButtonAndDontPause();
		}
		GameEngineSingleton<GameEngine>.Instance.AskToRateApp(false);
	}

	public void ShowStatsAfterGame()
	{
		// The season-done menu appears only in Season mode with the season finished and a last
		// finishing rank from 1 to 3. For isEM seasons the player must also have qualified for the
		// KO phase. Every other case falls through to the stats screen.
		if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Season && GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition))
		{
			int seasonLastFinishingRank = GameEngineSingleton<SeasonManager>.Instance.getSeasonLastFinishingRank(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition);
			if (seasonLastFinishingRank >= 1 && seasonLastFinishingRank <= 3 && (!GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition.isEM || GameEngineSingleton<SeasonManager>.Instance.qualifiedForKOphase(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition)))
			{
				ShowSeasonDoneMenu();
				return;
			}
		}
		ShowGameStats();
	}

	public void ShowRewardBubble(RewardItem reward)
	{
		// Created at the origin, then parented to the canvas with worldPositionStays false, so its
		// local layout applies under the canvas.
		RewardBubble bubble = UnityEngine.Object.Instantiate(rewardBubblePrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<RewardBubble>();
		bubble.transform.SetParent(canvas.transform, false);
		bubble.Show(reward);
	}

	public void ShowTutor(TutorInfo info)
	{
		if (shownInfo == null)
		{
			// Sized to the value of TutorInfo.end, giving one flag per hint.
			shownInfo = new bool[(int)TutorInfo.end];
		}
		// A hint already shown is ignored. Every call here passes pause false, so the slow-motion
		// branch of the coroutines is not used from this method.
		if (!shownInfo[(int)info])
		{
			switch (info)
			{
				case TutorInfo.welcome:
					ShowTutorDialog("欢迎", "嗨！我是你的教练员，我会教你游戏的基本玩法。\n在你掌握基本操作后可点击右上角暂停。\n返回主界面 开始其他比赛", pause: false);
					break;
				case TutorInfo.rewards:
					ShowTutorDialog("奖励", "达成特殊目标并获取奖励。\n该奖励会显示在屏幕下方。\n菜单中的奖励按钮会显示所有奖励。", pause: false);
					break;
				case TutorInfo.info1:
					// The text is chosen by input type in a fixed order: connected controller
					// first, then touch, then keyboard.
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						ShowTutorDialog("跳发球", "点击任意按钮进行跳跃来进行跳发球。\n\n找准最佳时机进行起跳。", pause: false);
					}
					else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
					{
						ShowTutorDialog("跳发球", "点击任意按钮进行跳跃来进行跳发球。\n\n找准最佳时机进行起跳。", pause: false);
					}
					else
					{
						ShowTutorDialog("跳发球", "点击Ctrl键或.键进行跳跃进行跳发球。\n\n找准最佳时机进行起跳。", pause: false);
					}
					break;
				case TutorInfo.info2:
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						ShowTutorDialog("移动", "使用左摇杆或方向键来确定运动和传球的方向。", pause: false);
					}
					else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
					{
						ShowTutorDialog("移动", "使用左摇杆来确认运动和传球的方向。\n如果你使用自动跑动，\n那么只需点击你想要传球的队员即可。", pause: false);
					}
					else
					{
						ShowTutorDialog("移动", "使用A,W,S,D键或者光标键来确定运动和传球的方向。", pause: false);
					}
					break;
				case TutorInfo.info3:
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						ShowTutorDialog("进攻", "使用传球键将球传给你的目标队友。\n\n按住射篮键不放进行抛跳。\n在跳跃最高位置放开按键。", pause: false);
					}
					else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
					{
						ShowTutorDialog("进攻", "使用传球键将球传给你的目标队友。\n\n按住射篮键不放进行抛跳。\n在跳跃最高位置放开按键。", pause: false);
					}
					else
					{
						ShowTutorDialog("进攻", "使用Ctrl或键盘将球传给目标队员。\n\n点击并按住ALT或键盘进行抛跳。\n在跳跃最高位置放开键盘。", pause: false);
					}
					break;
				case TutorInfo.info4:
					if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
					{
						ShowTutorDialog("防守", "使用转换按钮来切换你的控制球员。 \n\n 抢断和盖帽键能阻止对方并截走篮球。", pause: false);
					}
					else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
					{
						ShowTutorDialog("防守", "使用转换按钮来切换你的控制球员。\n\n  抢断和盖帽键能阻止对方并截走篮球。", pause: false);
					}
					else
					{
						ShowTutorDialog("防守", "使用Ctrl或键盘改变你所控制的球员。 \n\n Alt或者键盘来阻止对手\n并截走篮球。", pause: false);
					}
					break;
				case TutorInfo.easyGame:
					ShowTutorDialog("欢迎", "你现在的游戏难度是简单，\n对游戏熟悉后可以提高难度\n来体验终极篮球所带来的乐趣。", pause: false);
					break;
				case TutorInfo.autorun:
					ShowTutorDialog("自动跑位", "点击屏幕进行跳投。\n点击你想要传球的队员并进行传球。\n点击篮框后面进行投篮。", pause: false);
					break;
			}
			shownInfo[(int)info] = true;
		}
	}

	public void ShowTutorControllerImage()
	{
		if (!GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
		{
			return;
		}
		string controllerName = GameEngineSingleton<GameEngineInput>.Instance.GetControllerName();
		// Checks run in order and the first match wins, so a name containing both "XInput" and
		// "Xbox One" gets the XBOX sprite. Contains is case-sensitive.
		if (controllerName.Contains("XInput"))
		{
			imageTutorController.sprite = controllerSpriteXBOX;
		}
		else if (controllerName.Contains("Shield"))
		{
			imageTutorController.sprite = controllerSpriteSHIELD;
		}
		else if (controllerName.Contains("Dualshock") || controllerName.Contains("Playstation"))
		{
			imageTutorController.sprite = controllerSpritePS;
		}
		else if (controllerName.Contains("Xbox One"))
		{
			imageTutorController.sprite = controllerSpriteXBOXONE;
		}
		else
		{
			imageTutorController.sprite = controllerSpriteGEN;
		}
		imageTutorController.gameObject.SetActive(value: true);
	}

	public void ShowTutorDialog(string title, string info, bool pause)
	{
		_title = title;
		_info = info;
		_pause = pause;
		StartCoroutine(TutorDialogDelayed(pause));
	}

	private IEnumerator TutorDialogDelayed(bool pause)
	{
		// realtimeSinceStartup ignores timeScale, so the game runs at a tenth of normal speed for
		// half a real second before the dialog appears.
		if (pause)
		{
			Time.timeScale = 0.1f;
			float t = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup < t + 0.5f)
			{
				yield return null;
			}
		}
		DialogTutor dialog = UnityEngine.Object.Instantiate(prefabTutorDialog.gameObject).GetComponent<DialogTutor>();
		dialog.labelButtonLeft.text = "好的";
		dialog.labelHeader.text = _title;
		dialog.labelTitle.text = _info;
		dialog.onLeftButton = OnOK;
		menuManager.PushMenu(dialog);
		// The game pauses only after the dialog is pushed. OnOK, the dialog's left button handler,
		// is the path that unpauses it.
		Game.SetPause(true);
		ShowTutorControllerImage();
	}

	public void OnOK()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		StartCoroutine(TutorDialogEndDelayed());
	}

	private IEnumerator TutorDialogEndDelayed()
	{
		// Reads _pause when OK is pressed, so it follows the most recent ShowTutorDialog call, not
		// the one that opened this dialog.
		float t = Time.realtimeSinceStartup;
		if (_pause)
		{
			while (Time.realtimeSinceStartup < t + 0.5f)
			{
				// Raises timeScale by 0.01 each frame for half a real second, so the amount gained
				// depends on the frame rate.
				Time.timeScale += 0.01f;
				yield return null;
			}
		}
		imageTutorController.gameObject.SetActive(value: false);
		Game.SetPause(false);
		// The game timer is reset once the tutorial dialog is dismissed.
		game.timer = 0f;
	}

	public void OnCameraButtonChanged()
	{
		// Each press widens the field of view by one step and wraps to the minimum once it passes
		// the maximum.
		Camera.main.fov += cameraFOVStep;
		if (Camera.main.fov > cameraFOVMax)
		{
			Camera.main.fov = cameraFOVMin;
		}
	}
}
