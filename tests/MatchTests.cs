/*
 * Plays matches in the Game scene through input, the clock and direct state changes. It then
 * checks statistics, HUD, menus, rewards, seasons and replay. Match loads the scene, sets the
 * profile and random seed, loads the scene again so the match takes those settings, and skips the
 * intro. Helpers then move players, set the clock or send the ball through the ring to reach a
 * case quickly. Dispose resets static game state after each test, so the next one starts unpaused
 * and at normal speed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The match in the host's Game scene. Matches are set to the shortest match time (PlayerProfile.time 4).
public class MatchTests : IDisposable
{
	static PlayerProfile Profile { get { return GameEngineSingleton<PlayerProfile>.Instance; } }
	static Game Game { get { return GameObject.Find("Game").GetComponent<Game>(); } }
	static Hud Hud { get { return GameObject.Find("Hud").GetComponent<Hud>(); } }
	static MenuManager Menus { get { return GameObject.Find("MenuManager").GetComponent<MenuManager>(); } }

	/// <summary>
	/// Game's delegates, the static playback flag and the time scale outlive the scene, so they are
	/// cleared here between tests.
	/// </summary>
	public void Dispose()
	{
		GameObject go = GameObject.Find("Game");
		if (go != null) go.GetComponent<Game>().RemoveDelegates();
		Game.playbackModeActive = false;
		Time.timeScale = 1;
	}

	// The Game scene with the game mode chosen as the menus would choose it (mode name part), one
	// player on Team1 unless setup says otherwise, and a seeded random; the scene is loaded again
	// after the first start so that Game.Start takes the chosen mode.
	static Game Match(string mode, Action<PlayerProfile> setup = null)
	{
		TestWorld.Start("Game");
		Engine.Seed(1);
		// Delegates of the first scene's Game are removed before the scene is loaded again.
		Game.RemoveDelegates();
		PlayerProfile pp = Profile;
		// Find returns the first mode whose name contains the text; for example, "Season" picks
		// GameModeSeason.
		pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(m => m.name.Contains(mode));
		pp.time = 4;
		pp.level = 2;
		pp.demo = false;
		pp.players = 1;
		pp.playersTeam = new[] { Game.Team.Team1, Game.Team.NotSet, Game.Team.NotSet, Game.Team.NotSet };
		// setup runs after the defaults so it can override any of them.
		if (setup != null) setup(pp);
		Engine.LoadScene("Game");
		// 70 frames let the reloaded scene start before the intro is skipped.
		Engine.RunFrames(70);
		// A button skips the cheerleaders' intro.
		Hold(KeyCode.LeftControl, 2);
		return Game;
	}

	/// <summary>
	/// The two frames after release let the game see the key go up before the next step.
	/// </summary>
	static void Hold(KeyCode key, int frames)
	{
		InputDriver.Press(key);
		Engine.RunFrames(frames);
		InputDriver.Release(key);
		Engine.RunFrames(2);
	}

	// The player's team has the ball in play, controlled by the player, past the first moment of
	// possession (the shoot button is ignored then).
	static bool PlayerHasBall(Game game)
	{
		Stick holder = game.HasBall();
		return holder != null && holder.team == Game.Team.Team1 && game.isGameRunning && holder.canRun() && game.HasCtrl(holder.KI) && game.timeShot < 22.9f;
	}

	// Ends the running period soon: the clock is set to its last second.
	static void LastSecond(Game game)
	{
		// Math.Max keeps an overtime period instead of moving it back to 4.
		game.period = Math.Max(game.period, 4);
		game.time = 60;
	}

	[Fact]
	public void PlaysAWholeMatchWithBreaksOvertimeFoulsAndThrowInsToItsResult()
	{
		// With no player on Team1, both teams are run by the computer.
		Game game = Match("QuickGame", pp => pp.playersTeam[0] = Game.Team.NotSet);
		int goals = 0, throwins = 0, kickoffs = 0, lastGoal = 0, lastThrowin = 0, lastKickoff = 0;
		bool fouled = false, freeThrow = false;
		// Counts rising edges: a goal, throw-in or kick-off counts once, when its field turns from
		// zero to non-zero.
		bool over = TestWorld.RunUntil(() => game.endMatch >= 3, 900, () => {
			if (game.goal != 0 && lastGoal == 0) goals++;
			if (game.throwin != 0 && lastThrowin == 0) throwins++;
			if (game.kickoff != 0 && lastKickoff == 0) kickoffs++;
			lastGoal = game.goal; lastThrowin = game.throwin; lastKickoff = game.kickoff;
			freeThrow |= game.freethrow != 0;
			// A free throw is forced once, in period 2, while someone holds the ball in running
			// play.
			if (game.period == 2 && !fouled && game.HasBall() != null && game.isGameRunning) {
				game.TestFreethrow();
				fouled = true;
			}
			// A pressed button ends the break between periods.
			if (game.end != 0 && game.endMatch == 0 && game.timer > 2.5f) InputDriver.Press(KeyCode.LeftControl); else InputDriver.Release(KeyCode.LeftControl);
			// Level at the end of the fourth period (with this seed no shot scores at the buzzer).
			if (game.period == 4 && game.endMatch == 0 && game.time < 200) {
				game.stat_score[2] = game.stat_score[1];
			}
		});

		Assert.True(over);
		Assert.True(game.period >= 5, "a tie after four periods goes to overtime");
		// There is one kick-off per period, so four periods plus each overtime make kickoffs equal
		// to period.
		Assert.Equal(game.period, kickoffs);
		Assert.True(goals >= 3 && throwins >= 1 && freeThrow);
		Assert.NotEqual(game.stat_score[1], game.stat_score[2]);
		Assert.Equal(game.stat_score[1] > game.stat_score[2] ? Game.Team.Team1 : Game.Team.Team2, game.won);
		Assert.Equal("加时赛", Hud.periodText.text);
		// The match ends on the pause menu's stats page at normal speed, and the screen shows the
		// score row.
		Assert.Same(Hud.menuPause, Menus.CurrentMenu);
		Assert.Equal("MenuStats", Hud.menuPause.location);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("得分 | " + game.stat_score[1] + " | " + game.stat_score[2], TestWorld.Screen());
	}

	[Fact]
	public void KeysMoveThePlayerPassAndShoot()
	{
		Game game = Match("QuickGame");
		// The host's held keys: the shot key held to the top of the jump, then released; a direction held across
		// a wait; a pass aimed with a held direction.
		Assert.True(TestWorld.RunUntil(() => PlayerHasBall(game), 120));
		int shots = game.stat_shots[1];
		// The carrier stands 6.8 units before the basket, with the defenders moved away.
		FreeShot(game, Game.BASKETX - 6.8f);
		TestWorld.Do("press LeftAlt");
		// After 0.45 s of holding the shot key the carrier is in the shot; releasing the key then
		// counts it.
		TestWorld.Do("wait 0.45");
		Assert.NotEqual(0, game.HasBall().shot);
		TestWorld.Do("release LeftAlt");
		Assert.Equal(shots + 1, game.stat_shots[1]);

		Assert.True(TestWorld.RunUntil(() => PlayerHasBall(game), 60));
		Stick player = game.HasBall();
		float x = player.pos3d.x;
		TestWorld.Do("press RightArrow");
		TestWorld.Do("wait 1");
		TestWorld.Do("release RightArrow");
		// One second of RightArrow moves the player more than one unit in +x.
		Assert.True(player.pos3d.x > x + 1);

		int passes = game.stat_passes[1];
		TestWorld.Do("press UpArrow");
		TestWorld.Do("key LeftControl");
		TestWorld.Do("release UpArrow");
		Assert.NotSame(player, game.HasBall());
		// The pass either counts or leaves the ball loose (getBall -1).
		Assert.True(game.stat_passes[1] > passes || game.getBall == -1);
		TestWorld.Do("click ButtonPause");
		Assert.Contains("投篮 | " + game.stat_shots[1] + " |", TestWorld.Screen());
	}

	[Fact]
	public void ShotClockGivesTheBallAwayWhenItRunsOut()
	{
		Game game = Match("QuickGame");
		Assert.True(TestWorld.RunUntil(() => PlayerHasBall(game), 120));
		// The shot clock starts above 20. Setting it to 0.2 makes it run out, and Team2 gets the
		// throw-in within 4 seconds.
		Assert.True(game.timeShot > 20);
		game.timeShot = 0.2f;
		Assert.True(TestWorld.RunUntil(() => game.throwin == (int)Game.Out.Throwin2, 4));
	}

	[Fact]
	public void PauseOpensTheMenuAndStopsTheClockUntilResume()
	{
		Game game = Match("QuickGame");
		Assert.True(TestWorld.RunUntil(() => game.isGameRunning, 30));
		Hold(KeyCode.P, 1);
		Assert.Same(Hud.menuPause, Menus.CurrentMenu);
		float time = game.time;
		Engine.RunSeconds(2);
		// The clock does not move while paused; after resume it counts down again.
		Assert.Equal(time, game.time);
		Assert.Contains("[MenuPause]", TestWorld.Screen());

		TestWorld.Do("MenuPause OnResumeClicked");
		Assert.Null(Menus.CurrentMenu);
		Assert.True(game.time < time);

		TestWorld.Do("Hud OnPauseClicked");
		// Choosing the main menu from pause unloads the Game and clears the pause state.
		TestWorld.Do("MenuPause OnMainMenuClicked");
		Assert.Null(GameObject.Find("Game"));
		Assert.NotNull(GameObject.Find("MenuManager").GetComponent<MenuManagerMainScene>());
		Assert.False(Game.IsPause());
	}

	[Fact]
	public void CountsRewardsAndResultsOfAWonQuickGame()
	{
		Game game = Match("QuickGame");
		RewardManager rewards = GameEngineSingleton<RewardManager>.Instance;
		// The player scores a three-pointer (shoot held to the top of the jump) and a dunk, then the match ends.
		Assert.True(TestWorld.RunUntil(() => PlayerHasBall(game), 120));
		FreeShot(game, Game.BASKETX - 6.8f);
		// Holding the shot key for 36 frames from 6.8 units out reaches the top of the jump and
		// scores three points.
		InputDriver.Press(KeyCode.LeftAlt);
		Engine.RunFrames(36);
		InputDriver.Release(KeyCode.LeftAlt);
		Assert.True(TestWorld.RunUntil(() => game.goal != 0, 3));
		Assert.Equal(1, game.stat_3points[1]);
		Assert.True(TestWorld.RunUntil(() => PlayerHasBall(game), 60));
		Stick dunker = FreeShot(game, Game.BASKETX - 2);
		// From 2 units out, a two-frame tap makes the carrier dunk.
		Hold(KeyCode.LeftAlt, 2);
		Assert.NotEqual(0, dunker.dunk);
		Assert.True(TestWorld.RunUntil(() => game.goal != 0, 5));
		Assert.True(TestWorld.RunUntil(() => game.isGameRunning, 30));
		// With the clock at its last second and Team2 at 0, the match ends as a Team1 win.
		LastSecond(game);
		game.stat_score[2] = 0;
		Assert.True(TestWorld.RunUntil(() => game.endMatch >= 3, 20));

		Assert.Equal(Game.Team.Team1, game.won);
		// Each count is 1 because this is the fresh world's first match; Points equals Team1's
		// score.
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.GamesPlayed));
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.GamesWon));
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.ThreePointers));
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.Dunks));
		Assert.Equal(game.stat_score[1], rewards.RewardCount(RewardConditionType.Points));
		SeasonManager.Trophy t1 = 0, t2 = 0, t3 = 0;
		GameEngineSingleton<SeasonManager>.Instance.getTrophies(Profile.selectedGameModeDefinition, Profile.selectedTeam1, ref t1, ref t2, ref t3);
		Assert.Equal(SeasonManager.Trophy.Winner, t1);
		Assert.Contains((int)Defs.Achievements.FirstWin, GameEngineSingleton<GameEngineGameCenter>.Instance.unlockedAchievements);
		// Exactly one WorldRanking score is reported.
		Assert.Single(GameEngineSingleton<GameEngineGameCenter>.Instance.reportedScores, s => s.StartsWith("WorldRanking "));
	}

	// The player with the ball stands free at x on the line to the basket.
	static Stick FreeShot(Game game, float x)
	{
		Stick player = game.HasBall();
		// runTo equals pos3d so the player stays put.
		player.pos3d = player.runTo = new Vector3(x, 0, 0);
		foreach (Stick defender in Engine.SceneObjects().Select(g => g.GetComponent<Stick>()).Where(s => s != null && s.team == Game.Team.Team2)) {
			// Defenders go to x 0 and keep their z, clear of the line to the basket.
			defender.pos3d = defender.runTo = new Vector3(0, 0, defender.pos3d.z);
		}
		return player;
	}

	// The ball carrier's shot drops through the ring.
	static void ScoreNow(Game game)
	{
		Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
		Stick shooter = game.HasBall();
		// The carrier lets go: hasBall -1 frees the ball, and hadBall keeps who held it.
		game.hadBall = game.hasBall;
		game.hasBall = -1;
		shooter.doStand();
		// The ball restarts 5 units before the basket at the best-shot height and is shot toward
		// it.
		ball.reset(Game.BASKETX - 5, Game.BALLBESTSHOT_Y, 0);
		ball.shotTo(1, 0);
		Assert.True(TestWorld.RunUntil(() => game.goal != 0, 3));
	}

	[Fact]
	public void SeasonMatchPlaysTheRoundWithItsScore()
	{
		SeasonDefinition season = null;
		Game game = Match("Season", pp => {
			// The first season's first two teams meet, with Team1 as the player's side.
			season = pp.selectedGameModeDefinition.seasonDefinition = pp.seasonDefinitions[0];
			pp.selectedTeam1 = season.teams[0];
			pp.selectedTeam2 = season.teams[1];
		});
		SeasonManager seasons = GameEngineSingleton<SeasonManager>.Instance;
		Assert.True(TestWorld.RunUntil(() => game.isGameRunning, 30));
		LastSecond(game);
		// A 5 to 2 result at the final second records one game and one win for that team.
		game.stat_score[1] = 5;
		game.stat_score[2] = 2;
		Assert.True(TestWorld.RunUntil(() => game.endMatch >= 2, 10));
		Assert.Equal(1, seasons.loadSeasonTeamValue(season, season.teams[0], SeasonManager.StorageKey.SeasonGames));
		Assert.Equal(1, seasons.loadSeasonTeamValue(season, season.teams[0], SeasonManager.StorageKey.SeasonWon));
	}

	[Fact]
	public void UnlockedRewardShowsTheRewardBubble()
	{
		// The stored quick game start count is 2 when the scene reloads, so this start unlocks a
		// reward and the HUD shows its bubble with text.
		Match("QuickGame", pp => GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("QuickgameStarted", 2));
		Transform bubble = Hud.transform.Find("RewardBubble(Clone)");
		Assert.NotNull(bubble);
		Assert.False(string.IsNullOrEmpty(bubble.GetComponent<RewardBubble>().rewardText.text));
		// The bubble is gone after 4 seconds.
		Engine.RunSeconds(4);
		Assert.Null(Hud.transform.Find("RewardBubble(Clone)"));
	}

	[Fact]
	public void ReplayPlaysTheLastSecondsAndReturnsToTheLiveGame()
	{
		Game game = Match("QuickGame");
		// Six seconds of play fill the recorder before replay opens.
		Engine.RunSeconds(6);
		Transform ball = GameObject.Find("Ball").transform;
		Vector3 live = ball.position;
		Recorder recorder = Game.recorder;

		TestWorld.Do("click ButtonRecord");
		Assert.Same(Hud.menuRecord, Menus.CurrentMenu);
		Assert.True(Game.playbackModeActive && recorder.playbackMode && Game.IsPause());
		// Playback opens near the end of the recording, at position 55 or more. Rewinding keeps it
		// between 55 and 65.
		Assert.True(recorder.PlaybackPosition() >= 55);
		TestWorld.Do("MenuRecord OnRewindClicked");
		Assert.True(recorder.PlaybackPosition() >= 55 && recorder.PlaybackPosition() <= 65);
		TestWorld.Do("MenuRecord OnPlayPauseClicked");
		TestWorld.Do("MenuRecord OnSeek 0");
		Assert.Equal(0, recorder.PlaybackPosition());

		// Closing replay puts the ball back exactly at its live position.
		Hud.OnRecordClicked();
		Assert.Null(Menus.CurrentMenu);
		Assert.False(Game.playbackModeActive || Game.IsPause());
		Assert.Equal(live, ball.position);
	}

	[Fact]
	public void TutorialShowsItsDialogsInOrderAndPausesUntilOk()
	{
		Match("Tutorial");
		string[] expected = { "欢迎", "奖励", "跳发球" };
		// Each header must appear in this order. Each dialog pauses the game until its left button
		// closes it and two frames pass.
		foreach (string header in expected) {
			Assert.True(TestWorld.RunUntil(() => Menus.CurrentMenu is DialogTutor, 10));
			DialogTutor dialog = (DialogTutor)Menus.CurrentMenu;
			Assert.Equal(header, dialog.labelHeader.text);
			Assert.True(Game.IsPause());
			dialog.OnLeftClicked();
			Engine.RunFrames(2);
			Assert.False(Game.IsPause());
		}
	}

	[Fact]
	public void GraveyardPlaysOnTheSecondCourtAtLevelOne()
	{
		Game game = Match("Graveyard");
		Assert.True(game.isGraveyard);
		// Graveyard plays at level 1 even though Match set level 2.
		Assert.Equal(1, Profile.level);
		// The baskets come from GraveyardObjects and the normal court is absent; Team1's first
		// stick carries a skeleton.
		Assert.Same(GameObject.Find("GraveyardObjects").transform.Find("BasketLeft").GetComponent<Basket>(), game.basket1);
		Assert.Null(GameObject.Find("CourtObjects"));
		Assert.NotNull(Engine.SceneObjects().First(g => g.name == "Stickman/Team1/KI:0").transform.Find("Skeleton(Clone)"));
	}

	[Fact]
	public void PartyModeCountsThePartyPlayersGoalsAndShowsTheRanking()
	{
		// The second party player is the one at play. A 2-point goal from ScoreNow is credited to
		// that player's round goals and shown in HUD slot 1.
		Game game = Match("Party", pp => pp.partyPlayer = pp.partyPlayers[1]);
		Assert.True(TestWorld.RunUntil(() => game.HasBall() != null && game.HasBall().team == Game.Team.Team1 && game.isGameRunning, 120));
		game.shotPoints = 2;
		ScoreNow(game);
		Engine.RunFrames(2);
		Assert.Equal(2, Profile.partyPlayer.goalsSelfRound);
		Assert.False(string.IsNullOrEmpty(Hud.labelPartyPlayerScore[1].text));
		Assert.True(Hud.partyPlayer[1].gameObject.activeSelf);
	}

	[Fact]
	public void BasketSwingsOnRingBoardAndGoalAndTheCameraFollowsAndShakes()
	{
		Game game = Match("QuickGame");
		Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
		CameraMove camera = game.mainCamera.GetComponent<CameraMove>();
		Assert.True(TestWorld.RunUntil(() => game.HasBall() != null && game.isGameRunning, 60));
		Assert.Same(ball.gameObject, camera.follow);
		ScoreNow(game);
		// The goal swings basket2 to an amplitude of at least 2. Ten frames later the camera's
		// roll differs from 0 at one decimal, so it shakes.
		Assert.True(game.basket2.amplitude >= 2);
		Engine.RunFrames(10);
		Assert.NotEqual(0f, camera.transform.rotation.eulerAngles.z, 1);

		// After the final whistle the ball is free: thrown onto the rim, then against the board.
		LastSecond(game);
		game.stat_score[1]++;
		// After the last second, with Team1 ahead, the ball is free once end passes 1 and the
		// timer passes 1.5.
		Assert.True(TestWorld.RunUntil(() => game.end > 1 && game.timer > 1.5f, 10));
		Basket basket = game.basket2;
		// Dropped 0.3 units before the basket at height 4.5 with downward acceleration, the ball
		// hits the ring within a second and swings the basket.
		ball.reset(Game.BASKETX - 0.3f, 4.5f, 0);
		ball.setAcceleration(0, -1, 0);
		Assert.True(TestWorld.RunUntil(() => ball.hitRing, 1));
		Assert.True(basket.amplitude > 0);
		ball.reset(Game.BASKETX - 1.5f, 3.6f, 0);
		ball.setAcceleration(15, 2, 0);
		// Thrown toward the board, the ball's x acceleration turns negative when it bounces back.
		Assert.True(TestWorld.RunUntil(() => ball.accX < 0, 1));

		Bande bande = GameObject.Find("CourtObjects").transform.Find("Bande").GetComponent<Bande>();
		Assert.True(TestWorld.RunUntil(() => bande.offsetY == 0.5f, 6));
	}
}
