/*
 * Starts a one-player home match with fixed teams, the configured mode, and level and time set to
 * zero. When the menu opens, the button can disable itself depending on reward, storage and
 * purchase state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeTutorial : MenuButtonGameMode
{
	public GameModeDefinition gameModeDefinition;
	public TeamDefinition team1;
	public TeamDefinition team2;
	public RewardItem rewardQuickGame;

	public override void Start()
	{
		base.Start();
	}

	public override void OnClicked()
	{
		base.OnClicked();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		playerProfile.selectedGameModeDefinition = gameModeDefinition;
		playerProfile.demo = false;
		playerProfile.selectedTeam1 = team1;
		playerProfile.selectedTeam2 = team2;
		playerProfile.teamColors[0] = 0;
		playerProfile.teamColors[1] = 0;
		playerProfile.level = 0;
		playerProfile.time = 0;
		playerProfile.autoRun = false;
		playerProfile.returnToMenuAfterGame = menuManager.CurrentMenu.name;
		playerProfile.players = 1;
		playerProfile.playersTeam[0] = Game.Team.Team1;
		playerProfile.playersTeam[1] = Game.Team.NotSet;
		playerProfile.playersTeam[2] = Game.Team.NotSet;
		playerProfile.playersTeam[3] = Game.Team.NotSet;
		playerProfile.homeMatch = true;
		menuManager.StartGame(menuManager.CurrentMenu);
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		// The button is disabled only when all three hold: the reward is unlocked, the stored
		// rewards-menu flag (read with false as its fallback) is false, and no coin purchases are
		// counted.
		if (rewardQuickGame.unlocked &&
			!GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("HasVisitedRewardsMenu", false) &&
			GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductPurchaseCount(RewardType.Coins, null) == 0)
		{
			DisableItem();
		}
	}
}
