using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the app store's in-app purchases (no store can be reached here). It answers
/// unpaid: nothing is bought, PurchaseProduct shows nothing and buys nothing, and every purchase
/// count is 0. Only a test's own call of RecordPurchaseForTest records a purchase, which then
/// raises productPurchasedEvent as the store would.
/// </summary>
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase>
{
	public static event Action<string> productPurchasedEvent;

	/// <summary>
	/// The game's products by index. Index 0 unlocks every reward item (RewardManager.OnProductPurchased).
	/// </summary>
	public string[] productIds = { "UnlockAllRewards" };

	/// <summary>
	/// The products among productIds that give coins: none in this game.
	/// </summary>
	public string[] coinProductIds = { };

	List<string> purchasedProductIds = new List<string>();

	// The build's in-app setting; the offers can be shown, but buying does nothing here.
	public bool ShouldShowInApps()
	{
		return GameEngine.buildConfiguration.inAppSupported;
	}

	public void PurchaseProduct(int productIndex)
	{
		Debug.Log("In-app purchase stand-in: product " + productIndex + " not bought (no store here)");
	}

	public int GetProductIndex(string productId)
	{
		return Array.IndexOf(productIds, productId);
	}

	/// <summary>
	/// How many products were bought.
	/// </summary>
	public int GetProductPurchaseCount()
	{
		return purchasedProductIds.Count;
	}

	/// <summary>
	/// How many products of the reward type were bought, or of the one product when productId is given.
	/// </summary>
	public int GetProductPurchaseCount(RewardType rewardType, string productId)
	{
		int count = 0;
		foreach (string id in purchasedProductIds)
		{
			if (productId != null ? id == productId : (rewardType == RewardType.Coins && Array.IndexOf(coinProductIds, id) >= 0))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Tests only: records a purchase of the product as the store would confirm it.
	/// </summary>
	public void RecordPurchaseForTest(int productIndex)
	{
		string productId = productIds[productIndex];
		purchasedProductIds.Add(productId);
		if (productPurchasedEvent != null)
		{
			foreach (Action<string> handler in productPurchasedEvent.GetInvocationList())
			{
				// A handler of a destroyed component (its world was reset) is dropped.
				if (handler.Target is UnityEngine.Object && (UnityEngine.Object)handler.Target == null)
				{
					productPurchasedEvent -= handler;
					continue;
				}
				handler(productId);
			}
		}
	}
}
