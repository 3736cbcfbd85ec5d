/*
 * Tracks gameplay counters in persistent storage and unlocks reward items once their conditions
 * are met. Awake gathers the rewardable game-mode, ball and dunk definitions from the player
 * profile. It also subscribes to purchase and storage-reset events. Gameplay code calls
 * StartNewGame to record per-game baselines, then AccountForReward for each event, which
 * increments a stored counter keyed by the condition type's name and re-checks every locked item.
 * An unlock sets the item's flags, raises OnRewardItemUnlocked and saves storage. Helper methods
 * build the unlock text and the percentage progress shown for an item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class RewardManager : GameEngineSingleton<RewardManager>
{
    /// <summary>
    /// Raised from RewardUnlocked after the item's flags are already set, so handlers see the item
    /// as unlocked.
    /// </summary>
    public static event Action<RewardItem> OnRewardItemUnlocked;
	
	PlayerProfile playerProfile;
	
	public List<RewardItem> rewardItems;

	/// <summary>
	/// Backed by storage rather than a field, so the flag survives restarts; RewardUnlocked sets it
	/// to true and nothing in this class clears it.
	/// </summary>
	public bool isNewRewardAvailable
	{
		get
		{
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("NewRewardAvailable", false );
		}
		set
		{
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool( "NewRewardAvailable", value );
		}
		
	}
	
	void Awake()
	{
		rewardItems = new List<RewardItem>();

		playerProfile = GameEngineSingleton<PlayerProfile>.Instance;

		foreach( GameModeDefinition gameModeDefinition in playerProfile.gameModeDefinitions )
		{
			AddRewardItem( gameModeDefinition );
		}

		foreach( BallDefinition ballDefinition in playerProfile.ballDefinitions )
		{
			AddRewardItem( ballDefinition );
		}

		foreach( DunkDefinition dunkDefinition in playerProfile.dunkDefinitions )
		{
			AddRewardItem( dunkDefinition );
		}

		GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
		GameEngineStorage.onResetStorage += OnResetStorage;
	}

	/// <summary>
	/// Items that are not rewardable or have no conditions are never added, so every entry in
	/// rewardItems has a non-null conditions array, which StartNewGame and CheckForEarnedReward
	/// iterate without checking. Baselines stay at zero until StartNewGame runs.
	/// </summary>
	void AddRewardItem( RewardItem rewardItem )
	{
		if( !rewardItem.isRewardable ) return;
		if( rewardItem.conditions == null ) return;
		
		rewardItem.UpdateFromStorage();

		foreach( RewardCondition rewardCondition in rewardItem.conditions )
		{
			rewardCondition.valueOnGameStart = 0;
		}

		rewardItems.Add( rewardItem );
	}

	/// <summary>
	/// Re-reads item state from the new storage and zeroes baselines, so progress reflects the
	/// reset data rather than values from before the reset.
	/// </summary>
	public void OnResetStorage(GameEnginePropertyList plist, GameEnginePropertyList old)
	{
		foreach( RewardItem rewardItem in rewardItems )
		{
			if( !rewardItem.isRewardable ) return;
			if( rewardItem.conditions == null ) return;
			
			rewardItem.UpdateFromStorage();
			
			foreach( RewardCondition rewardCondition in rewardItem.conditions )
			{
				rewardCondition.valueOnGameStart = 0;
			}
		}
	}

	/// <summary>
	/// Call at the start of each game. A per-game condition stores the current counter as its
	/// baseline so only progress made during this game counts; other conditions measure the
	/// lifetime total, so their baseline is zero.
	/// </summary>
	public void StartNewGame()
	{
		foreach( RewardItem rewardItem in rewardItems )
		{
			foreach( RewardCondition rewardCondition in rewardItem.conditions )
			{
				if( rewardCondition.perGame )
				{
					rewardCondition.valueOnGameStart = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( rewardCondition.rewardConditionType.ToString(), 0 );
				}
				else
				{
					rewardCondition.valueOnGameStart = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// The counter key is the enum name, the same key that RewardCount and CheckForEarnedReward
	/// read back.
	/// </summary>
	public void AccountForReward( RewardConditionType type )
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt( type.ToString(), 1 );

		CheckForEarnedReward();
	}

	public int RewardCount( RewardConditionType type )
	{
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( type.ToString(), 0 );
	}
	
	public void CheckForEarnedReward()
	{			
		foreach( RewardItem rewardItem in rewardItems )
		{
			// Skipping unlocked items keeps RewardUnlocked, and with it the event and the save,
			// from running again for the same item.
			if( rewardItem.unlocked ) continue;
			
			// Meeting any single condition unlocks the item, and break stops checking the rest.
			// Example: a per-game condition needing 3 dunks with a baseline of 10 unlocks once the
			// stored count reaches 13.
			foreach( RewardCondition rewardCondition in rewardItem.conditions )
			{
				int valueCurrent = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt( rewardCondition.rewardConditionType.ToString(), 0 );
				
				if( rewardCondition.perGame )
				{
					if( valueCurrent - rewardCondition.valueOnGameStart >= rewardCondition.valueRequired )
					{
						RewardUnlocked( rewardItem );
						break;
					}
				}
				else
				{
					if( valueCurrent >= rewardCondition.valueRequired )
					{
						RewardUnlocked( rewardItem );
						break;
					}
				}
			}
		}
	}
	
	public void RewardUnlocked( RewardItem rewardItem )
	{
		Debug.Log ( "Reward Unlocked: " + rewardItem.name );
		
		rewardItem.unlocked = true;
		rewardItem.justUnlocked = true;
		isNewRewardAvailable = true;
		
		if( rewardItem.rewardActivatedOnUnlock )
		{
			rewardItem.active = true;	
		}

		if( OnRewardItemUnlocked != null )
		{
			OnRewardItemUnlocked( rewardItem );
		}
		
		// Saves right away so the unlock and the new-reward flag persist even if the game ends
		// before the next save.
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
	
	/// <summary>
	/// Labels used after a count, as in the progress text; any type not listed yields an empty
	/// string.
	/// </summary>
	public string GetRewardConditionTypeText( RewardConditionType type )
	{
		switch( type )
		{
		case RewardConditionType.GamesPlayed:
			return "参赛次数";
		case RewardConditionType.GamesWon:
			return "获胜次数";
		case RewardConditionType.Dunks:
			return "扣篮";
		case RewardConditionType.ThreePointers:
			return "  3分球";
		case RewardConditionType.Points:
			return "分数";
		case RewardConditionType.ThrowsOnBasket:
			return "投篮";
		case RewardConditionType.FreeThrowsTries:
			return "罚球次数";
		case RewardConditionType.FreeThrowsCompleted:
			return "罚球得分";
		case RewardConditionType.FoulsPerformed:
			return "表现犯规";
		case RewardConditionType.FoulsReceived:
			return "被罚犯规";
		case RewardConditionType.SeasonsWon:
			return "赢得赛季";
		case RewardConditionType.TutorialStarted:
			return "参与新手教程";
		case RewardConditionType.QuickgameStarted:
			return "进行快速比赛";
			
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Phrasing used when a condition needs only one occurrence; any type not listed yields an
	/// empty string.
	/// </summary>
	public string GetRewardConditionTypeTextSingle( RewardConditionType type )
	{
		switch( type )
		{
		case RewardConditionType.GamesPlayed:
			return "进行一场比赛";
		case RewardConditionType.GamesWon:
			return "赢得一场比赛";
		case RewardConditionType.Dunks:
			return "完成一次扣篮";
		case RewardConditionType.ThreePointers:
			return "投进一个3分球";
		case RewardConditionType.Points:
			return "获得一分";
		case RewardConditionType.ThrowsOnBasket:
			return "投篮";
		case RewardConditionType.FreeThrowsTries:
			return "获得一次罚球";
		case RewardConditionType.FreeThrowsCompleted:
			return "罚球获得一分";
		case RewardConditionType.FoulsPerformed:
			return "犯规一次";
		case RewardConditionType.FoulsReceived:
			return "被判犯规一次";
		case RewardConditionType.SeasonsWon:
			return "赢得一个赛季";
		case RewardConditionType.TutorialStarted:
			return "参与新手教程";
		case RewardConditionType.QuickgameStarted:
			return "进行一场快速比赛";
		case RewardConditionType.LikeFacebook:
			return "在脸书上给我们点赞";
		case RewardConditionType.LikeTwitter:
			return "关注我们的推特";
		case RewardConditionType.RateApp:
			return "5星评级";
			
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Each condition becomes one line, and lines are joined with newlines. A condition needing
	/// more than one occurrence shows valueCurrent / valueRequired followed by its label, for
	/// example 2 / 5 and the label.
	/// </summary>
	public string GetUnlockTextForRewardItem( RewardItem rewardItem )
	{
		string rewardText = string.Empty;

		foreach( RewardCondition rewardCondition in rewardItem.conditions )
		{
			string str = string.Empty;
			if( rewardText.Length > 0 ) rewardText += "\n";
			
			if( rewardCondition.valueRequired > 1 )
			{
				str = GetRewardConditionTypeText( rewardCondition.rewardConditionType );
				rewardText += string.Empty + rewardCondition.valueCurrent + " / " + rewardCondition.valueRequired + " " + str;
			}
			else
			{
				str =GetRewardConditionTypeTextSingle( rewardCondition.rewardConditionType );
				rewardText += str;
			}
		}
		
		return rewardText;
	}

	/// <summary>
	/// Averages the per-condition percentages: two conditions at 1 of 2 and 3 of 3 give 25 + 50 =
	/// 75. Values are not clamped, so a condition past its requirement can push the result above
	/// 100.
	/// </summary>
	public float GetUnlockProgressForRewardItem( RewardItem rewardItem )
	{
		float progress = 0;

		if( rewardItem.unlocked )
		{
			return 100.0f;
		}

		foreach( RewardCondition rewardCondition in rewardItem.conditions )
		{
			progress += (100.0f / rewardCondition.valueRequired) * rewardCondition.valueCurrent / rewardItem.conditions.Length;
		}

		return progress;
	}
	
	/// <summary>
	/// When the purchased product's index is 0, every remaining locked item is unlocked through
	/// RewardUnlocked, so each one raises the event and triggers a save.
	/// </summary>
	public void OnProductPurchased( string productId )
	{
		if( GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductIndex ( productId ) == 0 )
		{
			foreach( RewardItem rewardItem in rewardItems )
			{
				if( rewardItem.unlocked ) continue;
				
				RewardUnlocked( rewardItem );
			}
		}
	}

	/// <summary>
	/// Performs the same bulk unlock as OnProductPurchased without any product check; the string
	/// argument is unused, and a success marker is then written to PlayerPrefs.
	/// </summary>
	public void ios_Purchased(string s)
	{
		foreach( RewardItem rewardItem in rewardItems )
		{
			if( rewardItem.unlocked ) continue;
			
			RewardUnlocked( rewardItem );
		}
		
		PlayerPrefs.SetString("iOS_Buy","success");
	}
}
