/*
 * Button that picks its game mode, optionally switches the background music, and opens the
 * game-mode menu. It stays locked until the rewards menu has been visited or a purchase exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeQuickGame : MenuButtonGameMode
{
	public Menu menuGameMode;
	public GameModeDefinition 	gameModeDefinition;

	public AudioClip audioClipBackgroundMusic;

	public override void Start ()
	{
		base.Start ();
	}

	public override void OnClicked ()
	{
		base.OnClicked ();

		GameEngineSingleton<GameEngineAudio>.Instance.Click ();

		// Without a clip, the current background music keeps playing.
		if (audioClipBackgroundMusic != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipBackgroundMusic;
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play ();
		}
		GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition = gameModeDefinition;
		menuManager.ShowMenu (menuGameMode);
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();

		// Runs after the base and can only lock, so it can override an unlock from the base.
		if (!GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("HasVisitedRewardsMenu", false) && GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductPurchaseCount () == 0)
			DisableItem ();
	}
}
