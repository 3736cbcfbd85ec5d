/*
 * Unlockable reward asset whose unlocked and active flags are mirrored into the storage plist
 * under keys built from the asset name. Videos watched and social or rating actions are stored
 * too, and can switch unlocked on. UpdateFromStorage loads the saved flags into the backing
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

[System.Serializable]
public class RewardItem : ScriptableObject {
	[Header("Reward Definition")]
	public bool isRewardable;
	public Sprite rewardSprite;
	public string rewardText;
	public string rewardDescription;
	public int rewardUnlockableByVideos;
	public bool rewardIsActivatable;
	public bool rewardActivatedOnUnlock;
	public string rewardGroupTag;
	public Color rewardNodeColorOverride;
	public bool justUnlocked;
	public bool alwaysUnlocked;
	public bool isAmazonUnlocked;
	public RewardCondition[] conditions;
	bool unlocked_;
	bool active_;

	/// <summary>
	/// alwaysUnlocked overrides the stored flag on reads, but the setter still stores whatever
	/// value it gets.
	/// </summary>
	public bool unlocked {
		get {
			if(alwaysUnlocked) {
				return true;
			}
			return unlocked_;
		}
		set {
			unlocked_ = value;
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("ItemUnlocked_" + name, value);
		}
	}

	public bool active {
		get {
			return active_;
		}
		set {
			active_ = value;
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("ItemActive_" + name, value);
		}
	}
	
	/// <summary>
	/// Never negative: 3 required and 5 watched gives 0.
	/// </summary>
	public int videosToWatchLeft {
		get {
			int watched = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("ItemVideos_"+name, 0);
			watched = rewardUnlockableByVideos - watched;
			if(watched < 0)
				watched = 0;
			return watched;
		}
	}
	
	public int videosWatched {
		get {
			int watched = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("ItemVideos_" + name, 0);
			return watched;
		}
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("ItemVideos_" + name, value);
			// An item needing 0 videos is never unlocked this way, and lowering the count never
			// locks it again.
			if(value >= rewardUnlockableByVideos && rewardUnlockableByVideos > 0) {
				unlocked = true;
			}
		}
	}
	
	public bool likedFacebook {
		get {
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ItemFacebook_"+name, false);
		}
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("ItemFacebook_"+name, value);
			// Only true unlocks; setting false clears this stored flag but leaves unlocked as it
			// was, and the same holds for likedTwitter and rated.
			if(value) {
				unlocked = true;
			}
		}
	}
	
	public bool likedTwitter {
		get {
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ItemTwitter_"+name, false);
		}
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("ItemTwitter_"+name, value);
			if(value) {
				unlocked = true;
			}
		}
	}
	
	public bool rated {
		get {
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ItemRate_"+name, false);
		}
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("ItemRate_"+name, value);
			if(value) {
				unlocked = true;
			}
		}
	}
	
	public void UpdateFromStorage() {
		// Goes through the setters, so the values read are written straight back to the same keys;
		// missing keys give false.
		unlocked = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ItemUnlocked_" + name, false);
		active = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ItemActive_" + name, false);
	}
	
	public bool unlockableByFacebook
	{
		get {
			if(conditions == null || conditions.Length == 0) {
				return false;
			}
			
			// Only the first condition decides, here and in unlockableByTwitter and
			// unlockableByRating; later conditions are ignored.
			if(conditions[0].rewardConditionType == RewardConditionType.LikeFacebook) {
				return true;
			}
			
			return false;
		}
	}
	
	public bool unlockableByTwitter
	{
		get {
			if(conditions == null || conditions.Length == 0) {
				return false;
			}
			
			if(conditions[0].rewardConditionType == RewardConditionType.LikeTwitter) {
				return true;
			}
			
			return false;
		}
	}
	
	public bool unlockableByRating
	{
		get {
			if(conditions == null || conditions.Length == 0) {
				return false;
			}
			
			if(conditions[0].rewardConditionType == RewardConditionType.RateApp) {
				return true;
			}
			
			return false;
		}
	}
}
