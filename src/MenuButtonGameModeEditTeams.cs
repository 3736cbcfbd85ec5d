/*
 * Edit-teams button that stays locked until its reward item is unlocked or a purchase exists; it
 * is hidden before the rewards menu is first visited and greyed out after.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeEditTeams : MenuButtonGameMode
{
	public Text labelScrollText;

	public RewardItem 			rewardItemQuickGame;
	public GameModeDefinition 	gameModeDefinition;

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();

		// lockedByRewardItem must be set here, unlike in the base, which skips a null item.
		if (lockedByRewardItem.unlocked || GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductPurchaseCount () > 0)
		{
			EnableItem ();
		}
		else
		{
			// If the rewards menu was not visited yet (just after install), hide; otherwise show but disable
			if (!GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("HasVisitedRewardsMenu", false))
			{
				hideIfLocked = true;
				disableIfLocked = false;
				DisableItem ();
			}
			else
			{
				hideIfLocked = false;
				disableIfLocked = true;
				DisableItem ();
			}
		}
	}

	public override void OnClicked ()
	{
		// Selects the game mode before the base opens the menu.
		GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition = gameModeDefinition;
		base.OnClicked ();
	}
}
