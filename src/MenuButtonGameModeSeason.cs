/*
 * Button that selects its game mode and opens the season menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeSeason : MenuButtonGameMode
{
	public MenuGameModeSeason menuGameModeSeason;

	public GameModeDefinition 	gameModeDefinition;

	public override void Start ()
	{
		base.Start ();
	}

	public override void OnClicked ()
	{
		// The base also opens menuToOpen when it is set, before the season menu is shown.
		base.OnClicked ();

		GameEngineSingleton<GameEngineAudio>.Instance.Click ();
		GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition = gameModeDefinition;
		menuManager.ShowMenu (menuGameModeSeason);
	}
}
