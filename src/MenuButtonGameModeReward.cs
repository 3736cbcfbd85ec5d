/*
 * Rewards button whose scrolling label announces a new reward when one is available and shows a
 * general prompt otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeReward : MenuButtonGameMode
{
	public Text labelScrollText;

	public RewardItem rewardItemQuickGame;

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();

		if (GameEngineSingleton<RewardManager>.Instance.isNewRewardAvailable)
			labelScrollText.text = "获得新的奖励";
		else
			labelScrollText.text = "通过完成各种任务来赢取新的篮球、灌篮等奖励...";

		// Locks unless the quick-game reward is unlocked or a purchase exists.
		if (!rewardItemQuickGame.unlocked && GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductPurchaseCount () == 0)
			DisableItem ();
	}
}
