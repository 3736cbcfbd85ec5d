/*
 * Runs season mode through TestWorld from the Loading scene. The helpers open the season menu on a
 * chosen season, add a five-team league to PlayerProfile's season list, and restart the game on
 * saved storage. Tests advance seasons with the menu's Simulate action, where 1 is a win and 2 a
 * loss for the player's team, as the table rows show. They then check the table, the knockout
 * nodes, stored season values and the completion panels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Season mode through the Loading scene's season menu and SeasonManager.
public class SeasonTests
{
	static SeasonManager Seasons => GameEngineSingleton<SeasonManager>.Instance;
	static PlayerProfile Profile => GameEngineSingleton<PlayerProfile>.Instance;

	// The season menu with the season on that page of the season pager (sortNo order: League, Cup, ...).
	static MenuGameModeSeason OpenSeasonMenu(int seasonPage = 0)
	{
		TestWorld.UnlockMode("Season");
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuButtonGameModeSeason OnClicked");
		MenuGameModeSeason m = MenuGameModeSeason.instance;
		for (int i = 0; i < seasonPage; i++) {
			TestWorld.Do(m.scrollViewSeasons.name + " NextPage");
		}
		return m;
	}

	static MenuGameModeSeason OpenSeasonMenu(SeasonDefinition season)
	{
		// Pages forward until the season is selected, so the season has to be reachable on the
		// pager.
		MenuGameModeSeason m = OpenSeasonMenu();
		while (m.selectedSeason != season) {
			TestWorld.Do(m.scrollViewSeasons.name + " NextPage");
		}
		return m;
	}

	// A five-team league without knockout, locked behind two videos, added to the game data.
	static SeasonDefinition AddSmallSeason()
	{
		SeasonDefinition small = ScriptableObject.CreateInstance<SeasonDefinition>();
		small.name = small.seasonName = small.info = "Small";
		small.sortNo = 9;
		small.teams = Profile.teamDefinitions.Take(5).ToList();
		// Five rounds with five teams: each team plays four and sits out one.
		small.rounds = 5;
		small.videosToWatch = 2;
		Profile.seasonDefinitions.Add(small);
		return small;
	}

	// The small season, its videos watched, started from the season menu.
	static MenuGameModeSeason StartSmallSeason(out SeasonDefinition small)
	{
		// Both required videos are counted before the menu opens, so Next starts the season
		// straight away with the first team selected.
		TestWorld.Start("Loading");
		small = AddSmallSeason();
		small.IncWatchedVideos();
		small.IncWatchedVideos();
		MenuGameModeSeason m = OpenSeasonMenu(small);
		TestWorld.Do("MenuGameModeSeason OnNextClicked");
		return m;
	}

	static MenuGameModeSeason StartWorldAndOpen(int seasonPage = 0)
	{
		TestWorld.Start("Loading");
		return OpenSeasonMenu(seasonPage);
	}

	// Quits and starts the game again on the same storage.
	static void Restart()
	{
		// Saves storage before the restart, so the restarted game loads what the test changed.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
		TestWorld.Restart();
	}

	static List<PanelRoundTableEntry> Rows(MenuGameModeSeason m) =>
		m.panelRoundTableContent.Cast<Transform>().Select(t => t.GetComponent<PanelRoundTableEntry>()).ToList();

	/// <summary>
	/// Team labels carry a rank prefix such as "  1. Team 21", so rows match on the ". name"
	/// ending; Single throws if none or several match.
	/// </summary>
	static PanelRoundTableEntry Row(MenuGameModeSeason m, string team) => Rows(m).Single(r => r.labelTeam.text.EndsWith(". " + team));

	/// <summary>
	/// Games, wins, losses, win percent and points, e.g. "1 1 0 100 1" after one win.
	/// </summary>
	static string RowText(PanelRoundTableEntry r) =>
		string.Join(" ", r.labelGames.text, r.labelWin.text, r.labelLoss.text, r.labelWinPercent.text, r.labelPoints.text);

	/// <summary>
	/// Knockout nodes are named by column and index, such as "1.0".
	/// </summary>
	static PanelKnockoutNode Node(string roundColumn) => GameObject.Find("PanelKnockoutNode." + roundColumn).GetComponent<PanelKnockoutNode>();

	/// <summary>
	/// Although the season list is reversed and the filter names Cup before League, League is shown
	/// before Cup, and the unfiltered Small season does not appear.
	/// </summary>
	[Fact]
	public void StartingASeasonShowsRoundOneWithTheOpponentTheTableAndTheKnockoutPage()
	{
		TestWorld.Start("Loading");
		SeasonDefinition league = Profile.GetSeasonByName("League");
		AddSmallSeason();
		Profile.seasonDefinitions.Reverse();
		Profile.gameModeDefinitions.Find(g => g.name == "GameModeSeason").filterSeasons = new[] { Profile.GetSeasonByName("Cup"), league };
		MenuGameModeSeason m = OpenSeasonMenu();

		string screen = TestWorld.Screen();
		Assert.True(screen.IndexOf("LEAGUE") >= 0 && screen.IndexOf("LEAGUE") < screen.IndexOf("CUP"), screen);
		Assert.DoesNotContain("SMALL", screen);
		Assert.Equal("开始赛季", m.buttonLabelNext.text);

		// Team 02 is chosen and starts at home against Team 15 in round 1 of 15; both are
		// highlighted in the 16-row table, and the knockout page exists with its first node still
		// empty.
		TestWorld.Do(m.scrollViewTeams.name + " NextPage");
		Assert.Equal("Team 02", m.selectedTeam.nameTeam);
		TestWorld.Do("MenuGameModeSeason OnNextClicked");

		Assert.Equal("回合 1 / 15", m.labelSeasonInfoStat.text);
		Assert.Equal("Team 02", m.labelSeasonInfoTeamLeftName.text);
		Assert.Equal("Team 15", m.labelSeasonInfoTeamRightName.text);
		Assert.True(Profile.homeMatch);
		Assert.Equal("继续", m.buttonLabelNext.text);
		Assert.Equal(16, Rows(m).Count);
		Assert.True(Row(m, "Team 02").panelHighlight.gameObject.activeSelf);
		Assert.True(Row(m, "Team 15").panelHighlight.gameObject.activeSelf);
		Assert.False(Row(m, "Team 03").panelHighlight.gameObject.activeSelf);
		Assert.True(m.panelKnockOut.gameObject.activeSelf);
		Assert.False(Node("1.0").labelTeamLeft.enabled);

		// A second Next makes the league the selected mode's season and opens the game settings.
		TestWorld.Do("MenuGameModeSeason OnNextClicked");
		Assert.Same(league, Profile.selectedGameModeDefinition.seasonDefinition);
		Assert.True(m.menuGameSettings.gameObject.activeSelf);
	}

	/// <summary>
	/// seriesWon is how many knockout series the team wins before losing every later game: 3 wins
	/// the final, 2 loses it, and 1 loses the semi-final.
	/// </summary>
	[Theory]
	[InlineData(3, "冠军")]
	[InlineData(2, "亚军")]
	[InlineData(1, "季军")]
	public void PlayingALeagueSeasonThroughFillsTableAndBracketAndEndsWithPlaceAndTrophy(int seriesWon, string place)
	{
		MenuGameModeSeason m = StartWorldAndOpen();
		SeasonDefinition league = m.selectedSeason;
		TeamDefinition team = m.selectedTeam;
		TestWorld.Do("MenuGameModeSeason OnNextClicked");
		// One win: Team 01 shows 1 game, 1 win, 100 percent and 1 point, and the 16 rows hold 16
		// games, one per team in 8 matches.
		TestWorld.Do("MenuGameModeSeason Simulate 1");
		Assert.Equal("回合 2 / 15", m.labelSeasonInfoStat.text);
		Assert.Equal("1 1 0 100 1", RowText(Row(m, "Team 01")));
		Assert.Equal(16, Rows(m).Sum(r => int.Parse(r.labelGames.text)));

		while (!Seasons.isKOPhase(league, team)) {
			TestWorld.Do("MenuGameModeSeason Simulate 1");
		}
		// 15 wins of 15: the top of the table meets the eighth in the quarter-final.
		Assert.Equal("淘汰赛阶段", m.labelSeasonInfoStat.text);
		List<TeamDefinition> table = Seasons.sortSeason(league, team);
		Assert.Equal("T01", Node("1.0").labelTeamLeft.text);
		Assert.Equal(table[7].nameShort, Node("1.0").labelTeamRight.text);
		Assert.False(Node("0.0").labelTeamLeft.enabled);

		TeamDefinition opponent = Profile.selectedTeam2;
		TestWorld.Do("MenuGameModeSeason Simulate 1");
		// The quarter-final is a series: one win shows 1 : 0.
		Assert.Equal("1 : 0", Node("1.0").labelScore.text);
		int series = 0;
		// A change of selectedTeam2 marks a new series; the team wins while series < seriesWon and
		// loses after that.
		while (!Seasons.isSeasonFinished(league)) {
			if (Profile.selectedTeam2 != opponent) {
				series++;
				opponent = Profile.selectedTeam2;
			}
			TestWorld.Do("MenuGameModeSeason Simulate " + (series < seriesWon ? 1 : 2));
		}
		// The final node 3.0 ends at two wins for one side.
		Assert.Contains(Node("3.0").labelScore.text, new[] { "2 : 0", "2 : 1", "0 : 2", "1 : 2" });

		Assert.True(m.panelSeasonComplete.gameObject.activeSelf);
		Assert.Equal("完成", m.buttonLabelNext.text);
		Assert.Equal(place, m.labelSeasonCompleteResult.text);
		// Indexed by seriesWon: 3 gold, 2 silver, 1 bronze.
		Assert.Same(new[] { null, m.spriteTrophyBronze, m.spriteTrophySilver, m.spriteTrophyGold }[seriesWon], m.imageSeasonCompleteTrophy.sprite);
		Assert.False(m.buttonNext.interactable);
		PanelSeasonNode tile = m.scrollViewSeasons.content.GetChild(0).GetComponent<PanelSeasonNode>();
		// The season tile lists gold, silver, bronze counts; only position 3 - seriesWon becomes
		// "1", e.g. seriesWon 2 gives 0, 1, 0.
		Assert.Equal(new[] { "0", "0", "0" }.Select((c, i) => i == 3 - seriesWon ? "1" : c), new[] { tile.trophyGold.text, tile.trophySilver.text, tile.trophyBronze.text });
		// Only a title counts as a season won for rewards.
		Assert.Equal(seriesWon == 3 ? 1 : 0, GameEngineSingleton<RewardManager>.Instance.RewardCount(RewardConditionType.SeasonsWon));

		// The trophy stays with the team after a reset, on its team tile.
		TestWorld.Do("MenuGameModeSeason OnResetSeasonConfirm");
		PanelTeamNode teamTile = m.scrollViewTeams.content.GetChild(0).GetComponent<PanelTeamNode>();
		Assert.Same(new[] { null, teamTile.spriteBronze, teamTile.spriteSilver, teamTile.spriteGold }[seriesWon], teamTile.imageTrophy1.sprite);
	}

	[Fact]
	public void AnEMSeasonShowsGroupsOfFourAndSendsTheFirstTwoOfEachGroupToTheKnockout()
	{
		// The cup is on the second pager page. Its 20 rows are four group headers at 0, 5, 10 and
		// 15, each followed by four teams.
		MenuGameModeSeason m = StartWorldAndOpen(1);
		SeasonDefinition cup = m.selectedSeason;
		TestWorld.Do("MenuGameModeSeason OnNextClicked");
		List<PanelRoundTableEntry> rows = Rows(m);
		Assert.Equal(20, rows.Count);
		Assert.Equal(new[] { "团队1", "团队2", "团队3", "团队4" }, new[] { 0, 5, 10, 15 }.Select(i => rows[i].labelTeam.text));
		Assert.Equal("  1. Team 21", rows[6].labelTeam.text);

		for (int round = 0; round < 3; round++) {
			TestWorld.Do("MenuGameModeSeason Simulate 1");
		}
		// After three wins the team qualifies. sortSeasonEM returns the teams group by group with
		// the highlight at 0, and the first two of each group (indices 0, 1, 4, 5, 8, 9, 12, 13)
		// fill nodes 1.0, 1.1, 5.0 and 5.1.
		Assert.True(Seasons.qualifiedForKOphase(cup));
		int highlight = -1;
		List<TeamDefinition> table = Seasons.sortSeasonEM(cup, m.selectedTeam, ref highlight);
		Assert.Equal(0, highlight);
		var firstTwo = new[] { 0, 1, 4, 5, 8, 9, 12, 13 }.Select(i => table[i].nameShort).OrderBy(s => s);
		var bracket = new[] { "1.0", "1.1", "5.0", "5.1" }.SelectMany(n => new[] { Node(n).labelTeamLeft.text, Node(n).labelTeamRight.text }).OrderBy(s => s);
		Assert.Equal(firstTwo, bracket);

		// Best of one: the node shows the game's score.
		TestWorld.Do("MenuGameModeSeason Simulate 1");
		// T17 moves to the left of node 2.0.
		Assert.Equal("10 : 0", Node("1.0").labelScore.text);
		Assert.Equal("T17", Node("2.0").labelTeamLeft.text);
	}

	[Fact]
	public void AStartedSeasonSurvivesARestartAndResetAsksThenReturnsToTeamChoice()
	{
		// One loss in round 1 survives the restart: round 2 of 15, and Team 01 at 1 game, 0 wins,
		// 1 loss.
		MenuGameModeSeason m = StartWorldAndOpen();
		TestWorld.Do("MenuGameModeSeason OnNextClicked");
		TestWorld.Do("MenuGameModeSeason Simulate 2");
		Restart();
		m = OpenSeasonMenu();
		Assert.Equal("回合 2 / 15", m.labelSeasonInfoStat.text);
		Assert.Equal("1 0 1 0 0", RowText(Row(m, "Team 01")));

		TestWorld.Do("MenuGameModeSeason OnResetSeason");
		Assert.Contains("请确认你想要重置该赛季！", TestWorld.Screen());
		// The confirm dialog is found as the one active Dialog among scene objects, and its right
		// button is pressed by that object's name.
		TestWorld.Do(Engine.SceneObjects().Single(g => g.activeInHierarchy && g.GetComponent<Dialog>() != null).name + " OnRightClicked");
		// Confirming returns to team selection, stops the running season and zeroes its stored
		// points.
		Assert.True(m.panelTeamSelect.gameObject.activeSelf);
		Assert.False(m.panelSeasonInfo.gameObject.activeSelf);
		Assert.Equal("开始赛季", m.buttonLabelNext.text);
		Assert.False(Profile.IsSeasonRunning(m.selectedSeason));
		Assert.Equal(0, Seasons.loadSeasonTeamValue(m.selectedSeason, m.selectedTeam, SeasonManager.StorageKey.SeasonPoints));
	}

	[Fact]
	public void ALockedSeasonShowsTheWatchPanelAndUnlocksWhenItsVideosAreWatched()
	{
		TestWorld.Start("Loading");
		// The locked season shows its watch panel and blocks Next. A video call with no answer
		// shows the no-video text, which is gone after a second.
		MenuGameModeSeason m = OpenSeasonMenu(AddSmallSeason());
		Assert.True(m.panelUnlockByVideo.gameObject.activeSelf);
		Assert.Equal("观看 2 场视频 来解锁本赛季", m.labelWatchVideosLeft.text);
		Assert.False(m.buttonNext.interactable);

		TestWorld.Do("MenuGameModeSeason OnWatchVideoClicked");
		Assert.Contains("ShowVideolAd", AndroidPlugin.Calls);
		Assert.True(m.noVideoText.activeSelf);
		Engine.RunSeconds(1);
		Assert.False(m.noVideoText.activeSelf);

		// Each success answer, sent with videoType set to video_season, lowers the count by one.
		// The second unlocks the season: the panel gives way to team selection and Next becomes
		// usable.
		AndroidInteraction.videoType = "video_season";
		AndroidPlugin.AnswerVideoSuccess();
		Assert.Equal("观看 1 场视频 来解锁本赛季", m.labelWatchVideosLeft.text);
		AndroidInteraction.videoType = "video_season";
		AndroidPlugin.AnswerVideoSuccess();
		Assert.False(m.panelUnlockByVideo.gameObject.activeSelf);
		Assert.True(m.panelTeamSelect.gameObject.activeSelf);
		Assert.True(m.buttonNext.interactable);
	}

	/// <summary>
	/// Rounds 2 to 5 are all won, so Team 01 ends with four games and four wins. With no knockout,
	/// the season ends as champion straight from the table.
	/// </summary>
	[Fact]
	public void AByeIsSimulatedPastAndALeagueWithoutKnockoutEndsWithTheTable()
	{
		SeasonDefinition small;
		MenuGameModeSeason m = StartSmallSeason(out small);
		// Team 01 sits out round 1 (five teams): the menu plays it and shows round 2.
		Assert.Equal("回合 2 / 5", m.labelSeasonInfoStat.text);
		Assert.Equal("0 0 0 0 0", RowText(Row(m, "Team 01")));
		Assert.Equal(4, Rows(m).Sum(r => int.Parse(r.labelGames.text)));
		Assert.False(m.panelKnockOut.gameObject.activeSelf);

		for (int round = 2; round <= 5; round++) {
			TestWorld.Do("MenuGameModeSeason Simulate 1");
		}
		Assert.True(Seasons.isSeasonFinished(small));
		Assert.Equal("4 4 0 100 4", RowText(Row(m, "Team 01")));
		Assert.Equal("冠军", m.labelSeasonCompleteResult.text);
	}

	/// <summary>
	/// Three more won rounds are simulated, then round 5 is played as a real game on difficulty 1.
	/// </summary>
	[Fact]
	public void TheLastMatchPlayedInTheGameEndsTheSeasonAndHudAndMenuShowTheSamePlace()
	{
		SeasonDefinition small;
		MenuGameModeSeason m = StartSmallSeason(out small);
		for (int round = 2; round <= 4; round++) {
			TestWorld.Do("MenuGameModeSeason Simulate 1");
		}
		TestWorld.Do("MenuGameModeSeason OnNextClicked");
		TestWorld.Do("MenuGameSettings OnDifficultyChanged 1");
		TestWorld.Do("MenuGameSettings OnNextClicked");
		Game game = GameObject.Find("Game").GetComponent<Game>();
		TeamDefinition opponent = Profile.selectedTeam2;
		// The intro is skipped and the clock of the fourth period runs out at 50 : 40.
		game.intro = 0;
		game.period = 4;
		game.time = 0;
		game.stat_score[1] = 50;
		game.stat_score[2] = 40;
		Engine.RunSeconds(5);

		// Five seconds on, the season is finished at rank 1, the opponent has at least one stored
		// loss, and the HUD's season-done panel shows the place.
		Assert.True(Seasons.isSeasonFinished(small));
		Assert.Equal(1, Seasons.getSeasonLastFinishingRank(small));
		Assert.True(Seasons.loadSeasonTeamValue(small, opponent, SeasonManager.StorageKey.SeasonLost) >= 1);
		MenuSeasonDone done = Object.FindObjectOfType<Hud>().menuSeasonDone;
		Assert.True(done.gameObject.activeInHierarchy, TestWorld.Screen());
		string place = done.labelRank.text;
		Assert.Equal("冠军", place);

		// Continue, then main menu, returns to the season menu on the small season, which shows
		// the same place and Team 01's four wins.
		TestWorld.Do("click ButtonContinue");
		TestWorld.Do("click ButtonMainMenu");
		m = MenuGameModeSeason.instance;
		Assert.True(m.gameObject.activeInHierarchy);
		Assert.Same(small, m.selectedSeason);
		Assert.Equal(place, m.labelSeasonCompleteResult.text);
		Assert.Equal("4 4 0 100 4", RowText(Row(m, "Team 01")));
	}

	/// <summary>
	/// For ten rounds, every team gets one opponent or a bye, with exactly one bye per round. The
	/// pairing is mutual and exactly one side is home.
	/// </summary>
	[Fact]
	public void RoundRobinGivesEveryTeamOneMatchOrByeARoundAndRepeatsWithHomeAndAwaySwapped()
	{
		TestWorld.Start("Loading");
		SeasonDefinition small = AddSmallSeason();
		small.rounds = 10;
		List<TeamDefinition> teams = small.teams.OrderBy(t => t.no).ToList();
		var homeAway = new HashSet<(int, int)>();
		for (int round = 0; round < 10; round++) {
			int byes = 0;
			foreach (TeamDefinition team in teams) {
				bool home = false, otherHome = false;
				TeamDefinition opponent = Seasons.getOpponent(small, team, ref home);
				if (opponent == null) {
					byes++;
					continue;
				}
				Assert.Same(team, Seasons.getOpponent(small, opponent, ref otherHome));
				Assert.NotEqual(home, otherHome);
				if (home) {
					// Each home pairing (home, away) may be added once. Five teams times four
					// opponents gives 20 ordered pairs.
					Assert.True(homeAway.Add((team.no, opponent.no)));
				}
			}
			Assert.Equal(1, byes);
			// simuRound advances the league to the next round between checks.
			Seasons.simuRound(small, teams[0], null, Game.Team.NotSet, 0, 0);
		}
		// Every team met every other once at home and once away.
		Assert.Equal(20, homeAway.Count);
	}

	/// <summary>
	/// The first team's names, shirt colour and logo path are edited, with an 8x4 PNG written to
	/// the persistent data path as the logo; after a restart all edits load back from storage.
	/// </summary>
	[Fact]
	public void TeamEditsSurviveARestartAndRevertRestoresTheGameData()
	{
		TestWorld.Start("Loading");
		TeamDefinition team = Profile.teamDefinitions[0];
		Color shirt = team.colShirt1;
		Sprite gameLogo = team.logo;
		string logo = Path.Combine(Engine.PersistentDataPath, "logo_1.png");
		Directory.CreateDirectory(Engine.PersistentDataPath);
		File.WriteAllBytes(logo, new Texture2D(8, 4).EncodeToPNG());
		team.nameTeam = "Edited";
		team.nameShort = "ED";
		team.colShirt1 = new Color32(10, 20, 30, 255);
		team.SetSpritePath(logo);

		Restart();
		team = Profile.teamDefinitions[0];
		Assert.Equal("Edited", team.nameTeam);
		Assert.Equal("ED", team.nameShort);
		Assert.Equal((Color)new Color32(10, 20, 30, 255), team.colShirt1);
		Assert.Equal(8, team.logo.texture.width);

		// Revert brings back the original names and colour, and the very same logo sprite object.
		team.Revert();
		Assert.Equal("Team 01", team.nameTeam);
		Assert.Equal("T01", team.nameShort);
		Assert.Equal(shirt, team.colShirt1);
		Assert.Same(gameLogo, team.logo);
	}
}
