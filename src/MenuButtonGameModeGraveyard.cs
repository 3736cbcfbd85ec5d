/*
 * Button that starts a fixed one-player match at once. It selects its game mode and two teams,
 * writes preset match settings into the player profile, then asks the menu manager to start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeGraveyard : MenuButtonGameMode
{
	public GameModeDefinition 	gameModeDefinition;

	public TeamDefinition		team1;
	public TeamDefinition		team2;

	public RewardItem 			rewardQuickGame;

	public override void Start ()
	{
		base.Start ();
	}

	public override void OnClicked ()
	{
		// The base also opens menuToOpen if one is set, before the profile is filled.
		base.OnClicked ();

		GameEngineSingleton<GameEngineAudio>.Instance.Click ();
		playerProfile.selectedGameModeDefinition = gameModeDefinition;

		playerProfile.demo = false;

		// Teams
		playerProfile.selectedTeam1 = team1;
		playerProfile.selectedTeam2 = team2;

		// Colors
		playerProfile.teamColors[0] = 0;
		playerProfile.teamColors[1] = 0;

		// Level of difficulty
		playerProfile.level = 2;

		// Time
		playerProfile.time = 1;

		// Auto run
		playerProfile.autoRun = false;

		// Return to
		playerProfile.returnToMenuAfterGame = menuManager.CurrentMenu.name;

		// Players
		playerProfile.players = 1;
		// Only slot 0 plays, on Team1; the other three slots are NotSet.
		playerProfile.playersTeam [0] = Game.Team.Team1;
		playerProfile.playersTeam [1] = Game.Team.NotSet;
		playerProfile.playersTeam [2] = Game.Team.NotSet;
		playerProfile.playersTeam [3] = Game.Team.NotSet;

		// Home match
		playerProfile.homeMatch = true;

		menuManager.StartGame (menuManager.CurrentMenu);
	}
}
