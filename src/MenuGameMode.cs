/*
 * Game mode selection menu. On open it clears the profile's return-to-menu name, restores the
 * standard music and forwards the open event to every mode button; its back handlers either go to
 * the main menu or deal with another state first.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameMode : Menu
{
	public MenuGameModeSeason menuGameModeSeason;
	public Transform panelGameModes;
	public GameModeNode perfabGameModeNode;
	public Text labelNoVideo;
	public Menu menuMain;
	MenuManager menuManager;
	float timeBeforeHideNoVideo;
	bool purchaseInProgress;
	public AudioClip audioClipStandard;
	public MenuButtonGameMode[] menuButtonGameModes;
	public static MenuGameMode instance;

	

	public override void Awake()
	{
		instance = this;
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}


	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = null;
		// Restarts the track only when a different clip is loaded, so reopening the menu does not
		// restart music that is already playing.
		if (GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip != audioClipStandard)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipStandard;
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
		}
		foreach (var menuButtonGameMode in menuButtonGameModes)
			menuButtonGameMode.OnMenuOpen();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		

		// While AndroidInteraction.Instance.ishow is false, Back calls Showdalbetrapush and
		// CloseAnimalarButton and stays on this menu; otherwise it goes to the main menu.
		if (!AndroidInteraction.Instance.ishow)
		{
			AndroidInteraction.Instance.Showdalbetrapush();
			MenuHeader.instance.CloseAnimalarButton();
		}
		else
		{ 
			menuManager.ShowMenu(menuMain, true);
		}
	}

	public void OnBackClicked_x()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		GameObject canvasObject = GameObject.Find("Canvsa").gameObject;

		// A Canvsa sorting order of exactly 10 is reset to 0 instead of navigating.
		if (canvasObject.GetComponent<Canvas>().sortingOrder == 10)
		{
			canvasObject.GetComponent<Canvas>().sortingOrder = 0;
		}
		else
		{
			menuManager.ShowMenu(menuMain, true);
		}

	}

	public void OnOptionsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}
}
