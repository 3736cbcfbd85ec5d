/*
 * Walks the menus end to end from the Loading scene: it unlocks a mode, then drives the menus with
 * TestWorld.Do lines ("Object Method args", "key X", "click X") and with direct component calls.
 * After each step it checks the current menu, control states, text from TestWorld.Screen(),
 * PlayerProfile fields and stored settings. The helper properties look their objects up each time
 * they are read, so after a scene change they find the new objects. A match counts as started once
 * the Game object exists and MenuMain is gone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// From the mode buttons through the team editor, match settings, side selection and party menu to the
// loading of the Game scene, through the host's Loading scene.
public class SetupTests
{
	static PlayerProfile Profile => GameEngineSingleton<PlayerProfile>.Instance;
	static GameEnginePropertyList Storage => GameEngineSingleton<GameEngineStorage>.Instance.plist;
	/// <summary>
	/// Read from the MenuManager object each time, so it reflects the menu open right now.
	/// </summary>
	static GameEngineMenu Current => GameObject.Find("MenuManager").GetComponent<MenuManager>().CurrentMenu;
	static T Find<T>(string name) where T : Component => Host.FindAny(name).GetComponent<T>();
	static MenuEditTeams EditTeams => Find<MenuEditTeams>("MenuEditTeams");
	static MenuGameSettings Settings => Find<MenuGameSettings>("MenuGameSettings");
	/// <summary>
	/// Reads a named child's material colour; a missing child throws.
	/// </summary>
	static Color Part(GameEngineAnimatedCharacter character, string part) => character.transform.Find(part).GetComponent<MeshRenderer>().material.color;

	// A press of the second joystick's button (KeyCode Joystick2Button0 is 370; 0 A, 1 B, 11 and 12 d-pad left and right).
	static void Pad2(int button) => TestWorld.Do("key " + (370 + button));

	// The Game scene has replaced the Loading scene.
	static bool GameLoaded => GameObject.Find("Game") != null && Host.FindAny("MenuMain") == null;

	static void OpenMode(string mode)
	{
		TestWorld.Start("Loading");
		// Must come before OnPlayClicked, while the mode menu is still closed.
		TestWorld.UnlockMode(mode);
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuButtonGameMode" + mode + " OnClicked");
	}

	// Scrolls the team editor to the page of a team, as a swipe would.
	static void ScrollToTeam(TeamDefinition team)
	{
		MenuEditTeams m = EditTeams;
		// First throws if no node on the left holds the team.
		m.scrollViewTeamsLeft.ScrollToNode(m.panelTeamNodesLeft.Cast<Transform>().First(t => t.GetComponent<PanelEditTeamNode>().teamDefinition == team), false);
	}

	[Fact]
	public void QuickGameGoesFromTheTeamMenuThroughTheSettingsToTheGameWithTheChoices()
	{
		OpenMode("QuickGame");
		MenuEditTeams m = EditTeams;
		Assert.Same(m, Current);
		// A team index of -1 with no definition leaves no team selected, which disables Next.
		m.OnLeftTeamChanged(-1, null);
		Assert.False(m.buttonNext.interactable);
		TestWorld.Do("MenuEditTeams SelectSeasonLeft 1");
		Assert.Equal("SeasonEM", m.leftSeasonSelected.name);
		// The next page selects teams[1] of the season picked above.
		TestWorld.Do("ScrollViewTeams NextPage");
		TeamDefinition team = m.leftSeasonSelected.teams[1];
		Assert.Same(team, m.leftTeamSelected);
		Assert.True(m.buttonNext.interactable);
		TestWorld.Do("MenuEditTeams OnNextClicked");
		Assert.Same(Settings, Current);
		// These give the profile below: level 3, time 2, autoRun on, and left colour 1 after one
		// NextColor from 0, with one player.
		TestWorld.Do("MenuGameSettings OnDifficultyChanged 3");
		TestWorld.Do("MenuGameSettings OnMatchTimeChanged 2");
		TestWorld.Do("MenuGameSettings OnRunningChanged true");
		TestWorld.Do("ChangeColorLeft NextColor");
		TestWorld.Do("MenuGameSettings OnNextClicked");
		Assert.True(GameLoaded);
		Assert.Equal("GameModeQuickGame", Profile.selectedGameModeDefinition.name);
		Assert.Same(team, Profile.selectedTeam1);
		Assert.NotNull(Profile.selectedTeam2);
		Assert.Equal((3, 2, true, 1, 1), (Profile.level, Profile.time, Profile.autoRun, Profile.teamColors[0], Profile.players));
		// After the match the game returns to the team editor.
		Assert.Equal("MenuEditTeams", Profile.returnToMenuAfterGame);
	}

	[Fact]
	public void TeamEditorListsEligibleSeasonsEditsRevertsAndRemembersTheTeam()
	{
		OpenMode("EditTeams");
		MenuEditTeams m = EditTeams;
		Assert.Same(m, Current);
		// Only these two seasons are offered, in this order.
		Assert.Equal(new[] { "SeasonSBA", "SeasonEM" }, m.panelSeasonNodesLeft.Cast<Transform>().Select(t => t.GetComponent<PanelSeasonSmallPreviewNode>().seasonDefinition.name));
		// Team nodes are listed in ordinal name order, not in the season's own team order.
		Assert.Equal(m.leftSeasonSelected.teams.Select(t => t.nameTeam).OrderBy(n => n, System.StringComparer.Ordinal), m.panelTeamNodesLeft.Cast<Transform>().Select(t => t.GetComponent<PanelEditTeamNode>().teamDefinition.nameTeam));
		TestWorld.Do("ScrollViewTeams NextPage");
		TeamDefinition team = m.leftTeamSelected;
		string name = team.nameTeam;
		Color shirt = team.colShirt1;
		TestWorld.Do("InputTeamName Set Harbour Hawks");
		// The short name is stored upper-case, so "hh" becomes "HH".
		TestWorld.Do("InputTeamShort Set hh");
		// A slider value of 40 picks colorArray[40] for both the team and the preview character.
		TestWorld.Do("SliderShirtColor Set 40");
		Assert.Equal(("Harbour Hawks", "HH"), (team.nameTeam, team.nameShort));
		Assert.Contains("Harbour Hawks", TestWorld.Screen());
		Assert.Equal((Color)m.colorArray[40], team.colShirt1);
		Assert.Equal((Color)m.colorArray[40], Part(m.animatedCharacter, "Shirt"));
		TestWorld.Do("MenuEditTeams OnChangeLogoClicked");
		Assert.True(m.panelNoCam.gameObject.activeSelf && !m.panelDetail.gameObject.activeSelf);
		Assert.Contains("No camera", TestWorld.Screen());
		// Without a camera, Back closes the no-camera panel and returns to the team detail rather
		// than leaving the menu.
		TestWorld.Do("MenuEditTeams OnBackClicked");
		Assert.True(m.panelDetail.gameObject.activeSelf && !m.panelNoCam.gameObject.activeSelf);
		// Revert restores the name and shirt saved when the team was picked.
		TestWorld.Do("MenuEditTeams OnRevert");
		Assert.Equal((name, shirt), (team.nameTeam, team.colShirt1));
		Assert.Equal((Color)(Color32)shirt, Part(m.animatedCharacter, "Shirt")); // the preview takes the colour as Color32
		TestWorld.Do("MenuEditTeams OnBackClicked");
		// Leaving the editor stores the team's number; the -1 default tells a missing key apart
		// from team 0.
		Assert.Equal(team.no, Storage.getInt("EditTeams_LeftTeam", -1));
		TestWorld.Do("MenuButtonGameModeEditTeams OnClicked");
		// Reopening the editor selects the stored team again.
		Assert.Same(team, m.leftTeamSelected);
		TestWorld.Do("MenuEditTeams OnNextClicked");
		TestWorld.Do("MenuGameSettings OnNextClicked");
		Assert.True(GameLoaded);
		Assert.Same(team, Profile.selectedTeam1);
	}

	[Fact]
	public void MatchSettingsHighlightSaveEachModeAndGiveTheSameTeamTheOtherKit()
	{
		// Party mode offers two minutes, and its settings are its own.
		OpenMode("Party");
		TestWorld.Do("MenuEditTeams OnNextClicked");
		MenuGameSettings m = Settings;
		// The two-minute option is shown in Party mode only.
		Assert.True(m.imageMatchTime2.gameObject.activeSelf);
		Assert.Contains("设置派对模式", TestWorld.Screen());
		TestWorld.Do("MenuGameSettings OnDifficultyChanged 2");
		TestWorld.Do("MenuGameSettings OnNextClicked");
		// Next saves the difficulty under the mode's own key.
		Assert.Equal(2, Storage.getInt("Party.Difficulty", 0));
		TestWorld.Do("MenuGameModePartyMode OnBackClicked");
		TestWorld.Do("MenuGameSettings OnBackClicked");
		// Unlocked while still in the team editor, so the mode menu reached by Back finds
		// QuickGame open.
		TestWorld.UnlockMode("QuickGame");
		TestWorld.Do("MenuEditTeams OnBackClicked");

		TestWorld.Do("MenuButtonGameModeQuickGame OnClicked");
		TestWorld.Do("MenuEditTeams SelectSeasonLeft 1");
		// The left side takes the team the profile already holds as the opponent, so both sides
		// have the same team.
		ScrollToTeam(Profile.selectedTeam2);
		TestWorld.Do("MenuEditTeams OnNextClicked");
		Assert.False(m.imageMatchTime2.gameObject.activeSelf);
		// Party's difficulty of 2 isn't carried over, because each mode keeps its own settings.
		Assert.Equal(0, Profile.level);
		Assert.Equal((0, 1), (m.changeColorLeft.colorIndex, m.changeColorRight.colorIndex));
		TestWorld.Do("MenuGameSettings OnDifficultyChanged 1");
		TestWorld.Do("MenuGameSettings OnMatchTimeChanged 3");
		TestWorld.Do("MenuGameSettings OnRunningChanged true");
		Image[] images = { m.imageEasy, m.imageMedium, m.imageHard, m.imagePro, m.imageMatchTime2, m.imageMatchTime4, m.imageMatchTime6, m.imageMatchTime8, m.imageMatchTime16, m.imageAutomatic, m.imageManual };
		// Only the chosen difficulty, match time and run setting carry the active colour.
		Assert.Equal(new[] { m.imageMedium, m.imageMatchTime16, m.imageAutomatic }, images.Where(i => i.color == m.colorActiveSettingsButton));
		TestWorld.Do("ChangeColorLeft PrevColor");
		ChangeCharacterColor left = m.changeColorLeft;
		// PrevColor from kit 0 wraps round to kit 3.
		Assert.Equal(3, left.colorIndex);
		left.OnBeginDrag(new PointerEventData(null) { position = new Vector2(300, 0) });
		left.OnEndDrag(new PointerEventData(null) { position = new Vector2(100, 0) });
		// A drag to the left moves from 3 round to 0, and a drag to the right below goes back to
		// 3.
		Assert.Equal(0, left.colorIndex);
		left.OnBeginDrag(new PointerEventData(null) { position = new Vector2(100, 0) });
		left.OnEndDrag(new PointerEventData(null) { position = new Vector2(300, 0) });
		Assert.Equal(3, left.colorIndex);
		Color pants = Color.black, shirt = Color.black, socks = Color.black;
		// Kit 3 dresses the left preview in the team's second alternative colours.
		Profile.selectedTeam1.CalcAlternativeColor2(ref pants, ref shirt, ref socks);
		Assert.Equal(shirt, Part(left.character, "Shirt"));
		TestWorld.Do("MenuGameSettings OnNextClicked");
		Assert.True(GameLoaded);
		// Each value is stored under a QuickGame key: difficulty 1, time 3, autoRun on, left kit 3
		// and right kit 1.
		Assert.Equal((1, 3, true, 3, 1), (Storage.getInt("QuickGame.Difficulty", 0), Storage.getInt("QuickGame.Time", 0), Storage.getBool("QuickGame.AutoRun", false), Storage.getInt("QuickGame.TeamColors1", 0), Storage.getInt("QuickGame.TeamColors2", 0)));
	}

	[Fact]
	public void SideSelectionWaitsForEveryControllerAndStartsWithTheirSides()
	{
		TestWorld.Start("Loading");
		TestWorld.UnlockMode("Friendly");
		InputDriver.SetJoysticks("Pad 1", "Pad 2");
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuButtonGameModeFriendly OnClicked");
		TestWorld.Do("MenuEditTeams OnNextClicked");
		TestWorld.Do("MenuGameSettings OnNextClicked");
		MenuSelectSide m = Find<MenuSelectSide>("MenuSelectSide");
		Assert.Same(m, Current);
		// Two joysticks give two player rows, each starting in the centre.
		Assert.Contains("P1 centre", TestWorld.Screen());
		Assert.DoesNotContain("P3", TestWorld.Screen());
		TestWorld.Do("key Return");
		// With both players confirmed in the centre, Next stays disabled.
		Pad2(0);
		Assert.False(m.buttonNext.interactable);
		Assert.Contains("Waiting for players", TestWorld.Screen());
		// Escape withdraws P1, the arrow moves P1 to the left, and Return confirms again, which
		// enables Next.
		TestWorld.Do("key Escape");
		TestWorld.Do("key LeftArrow");
		TestWorld.Do("key Return");
		Assert.True(m.buttonNext.interactable);
		Assert.True(m.players[0].imageLeft.gameObject.activeSelf);
		// B withdraws P2, which disables Next again.
		Pad2(1);
		Assert.False(m.buttonNext.interactable);
		Pad2(12);
		Pad2(12);
		// Right twice and then left once puts P2 back in the centre, so moves stop at the edge
		// instead of wrapping.
		Pad2(11);
		Assert.True(m.players[1].imageCenter.gameObject.activeSelf);
		Pad2(12);
		Pad2(0);
		Assert.True(m.buttonNext.interactable);
		Assert.Contains("P1 left | P2 right", TestWorld.Screen());
		TestWorld.Do("MenuSelectSide OnNextClicked");
		Assert.True(GameLoaded);
		Assert.Equal(2, Profile.players);
		// The left side becomes Team1, the right side Team2, and unused slots stay NotSet.
		Assert.Equal(new[] { Game.Team.Team1, Game.Team.Team2, Game.Team.NotSet, Game.Team.NotSet }, Profile.playersTeam);
	}

	[Fact]
	public void TutorialSkillGameAndGraveyardButtonsFillTheProfileAndStart()
	{
		// The skill game keeps the stored match time.
		foreach (var (mode, definition, team1, team2, colors2, level, time) in new[] { ("Tutorial", "GameModeTutorial", 0, 1, 0, 0, 0), ("Skillgame", "GameModeSkillGame", 2, 0, 1, 2, 0), ("Graveyard", "GameModeGraveyard", 2, 3, 0, 2, 1) }) {
			TestWorld.Start("Loading");
			TestWorld.Do("MenuMain OnPlayClicked");
			// The click itself, so the profile is read before the match (the graveyard court lowers the level).
			Find<MenuButtonGameMode>("MenuButtonGameMode" + mode).OnClicked();
			Assert.Same(Profile.teamDefinitions[team1], Profile.selectedTeam1);
			Assert.Same(Profile.teamDefinitions[team2], Profile.selectedTeam2);
			Assert.Equal((definition, 0, colors2, level, time, false, 1), (Profile.selectedGameModeDefinition.name, Profile.teamColors[0], Profile.teamColors[1], Profile.level, Profile.time, Profile.autoRun, Profile.players));
			Assert.Equal("MenuGameMode", Profile.returnToMenuAfterGame);
			// Sixty frames let the Game scene replace Loading before the check.
			Engine.RunFrames(60);
			Assert.True(GameLoaded);
		}
	}

	[Fact]
	public void PartyMenuEnablesAndNamesPlayersStartsTheNextAndMarksTheRoundOnReturn()
	{
		OpenMode("Party");
		TestWorld.Do("MenuEditTeams OnNextClicked");
		TestWorld.Do("MenuGameSettings OnNextClicked");
		MenuGameModePartyMode m = Find<MenuGameModePartyMode>("MenuGameModePartyMode");
		Assert.Same(m, Current);
		// Start stays disabled until players are enabled.
		Assert.False(m.buttonStart.interactable);
		TestWorld.Do("MenuGameModePartyMode OnPlayerEnabledClicked 0");
		TestWorld.Do("MenuGameModePartyMode OnPlayerEnabledClicked 1");
		// The second name field belongs to partyPlayers[1].
		TestWorld.Do("InputPartyPlayerName2 Set Bob");
		Assert.True(m.buttonStart.interactable);
		Assert.Equal("Bob", Profile.partyPlayers[1].playerName);
		Assert.Contains("下一位: 玩家 1", TestWorld.Screen());
		TestWorld.Do("MenuGameModePartyMode OnStartClicked");
		Assert.True(GameLoaded);
		Assert.True(GameObject.Find("Game").GetComponent<Game>().isParty);
		// The first round goes to the first enabled player, whose name the HUD shows.
		Assert.Same(Profile.partyPlayers[0], Profile.partyPlayer);
		Assert.Equal("玩家 1", GameObject.Find("Hud").GetComponent<Hud>().labelPartyPlayerName[0].text);

		TestWorld.Do("click ButtonPause");
		// Leaving the match returns to a new party menu, so the menu is looked up again.
		TestWorld.Do("click ButtonMainMenu");
		m = Find<MenuGameModePartyMode>("MenuGameModePartyMode");
		Assert.Same(m, Current);
		// Player 0 is marked as having played round 1 and is no longer due; player 1 has not
		// played yet.
		Assert.Equal((1, 0), (Profile.partyPlayers[0].lastRoundPlayed, Profile.partyPlayers[1].lastRoundPlayed));
		Assert.False(Profile.partyPlayers[0].toPlay);
		Assert.Contains("下一位: Bob", TestWorld.Screen());
		Assert.Contains("玩家 1  0 分  名次 1", TestWorld.Screen());
		TestWorld.Do("MenuGameModePartyMode OnStartClicked");
		Assert.True(GameLoaded);
		// The next start gives the round to the player who hasn't played yet.
		Assert.Same(Profile.partyPlayers[1], Profile.partyPlayer);
	}
}
