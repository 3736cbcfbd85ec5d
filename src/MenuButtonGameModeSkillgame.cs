/*
 * Sets up and starts a one-player game for the configured mode when clicked. It switches the
 * background track if a clip is set, writes a fixed setup of teams, colors, level and player slots
 * into the shared player profile, and then asks the menu manager to start the game from the
 * current menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeSkillgame : MenuButtonGameMode
{
	public GameModeDefinition gameModeDefinition;
	public AudioClip audioClipBackgroundMusic;

	public override void Start()
	{
		base.Start();
	}

	public override void OnClicked()
	{
		base.OnClicked();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if (audioClipBackgroundMusic != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipBackgroundMusic;
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
		}

		playerProfile.selectedGameModeDefinition = gameModeDefinition;
		playerProfile.selectedTeam1 = playerProfile.teamDefinitions[2];
		playerProfile.selectedTeam2 = playerProfile.teamDefinitions[0];
		playerProfile.teamColors[0] = 0;
		playerProfile.teamColors[1] = 1;
		playerProfile.level = 2;
		playerProfile.demo = false;
		playerProfile.autoRun = false;
		playerProfile.returnToMenuAfterGame = menuManager.CurrentMenu.name;
		playerProfile.players = 1;
		playerProfile.playersTeam[0] = Game.Team.Team1;
		// Only slot 0 gets a team, and the other three slots are cleared, which matches the single
		// player count set above.
		playerProfile.playersTeam[1] = Game.Team.NotSet;
		playerProfile.playersTeam[2] = Game.Team.NotSet;
		playerProfile.playersTeam[3] = Game.Team.NotSet;
		menuManager.StartGame(menuManager.CurrentMenu);
	}

}
