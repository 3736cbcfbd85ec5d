/*
 * Checks the shared service singletons one behaviour at a time: the random and scaling helpers,
 * reward counting and unlocking, the purchase that unlocks every reward, per-player input with UI
 * submit, and the stored mute setting. Each test first resets the world through TestWorld, so the
 * singletons load again from an empty storage folder. The reward tests set up the profile before
 * they take the reward manager. The input tests advance time with Engine.RunFrames between key
 * presses and checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ServicesTests
{
	// A fresh world with its own empty storage folder; the singletons load again on first use.
	static void FreshWorld()
	{
		TestWorld.Reset();
	}

	static RewardManager Rewards()
	{
		FreshWorld();
		// The profile exists before the reward manager's first Instance access, so the manager is
		// created with the profile already in place.
		GameEngineSingleton<PlayerProfile>.Initialize();
		return GameEngineSingleton<RewardManager>.Instance;
	}

	static void Account(RewardManager rewards, RewardConditionType type, int times)
	{
		// One call counts one event, so a count of zero or less accounts for nothing.
		for (int i = 0; i < times; i++) {
			rewards.AccountForReward(type);
		}
	}

	static RewardItem Item(RewardManager rewards, string name)
	{
		// Single throws if no item, or more than one item, has the name, so a misspelt or
		// duplicated item fails the test here.
		return rewards.rewardItems.Single(item => item.name == name);
	}

	[Fact]
	public void GetRandomBoolIsNeverAtZeroAndAlwaysAtHundredPercent()
	{
		// The fixed seed makes the 20 percent count repeatable. About 200 hits are expected from
		// 1000 draws, and the 150 to 250 window allows 50 either way.
		Engine.Seed(1);
		for (int i = 0; i < 1000; i++) {
			Assert.False(GameEngineMath.GetRandomBool(0));
			Assert.True(GameEngineMath.GetRandomBool(100));
		}
		int hits = Enumerable.Range(0, 1000).Count(i => GameEngineMath.GetRandomBool(20));
		Assert.InRange(hits, 150, 250);
	}

	[Fact]
	public void ScaleValueInvertedMapsTheClampedSourceOntoTheTargetFromMaxToMin()
	{
		// Game.cs: the crowd chant is loudest (0.75) near the cheerleader (7) and quietest (0.2) from 25 on.
		Assert.Equal(0.75f, GameEngineMath.ScaleValueInvertedWithSourceClamped(7f, 7f, 25f, 0.75f, 0.2f), 4);
		// 16 lies halfway from 7 to 25, since (16 - 7) / 18 = 0.5, so the result lies halfway from
		// 0.75 down to 0.2: 0.75 - 0.5 * 0.55 = 0.475.
		Assert.Equal(0.475f, GameEngineMath.ScaleValueInvertedWithSourceClamped(16f, 7f, 25f, 0.75f, 0.2f), 4);
		Assert.Equal(0.2f, GameEngineMath.ScaleValueInvertedWithSourceClamped(25f, 7f, 25f, 0.75f, 0.2f), 4);
		// Sources outside 7 to 25 are clamped first, so 1 reads as 7 and gives 0.75, and 90 reads
		// as 25 and gives 0.2.
		Assert.Equal(0.75f, GameEngineMath.ScaleValueInvertedWithSourceClamped(1f, 7f, 25f, 0.75f, 0.2f), 4);
		Assert.Equal(0.2f, GameEngineMath.ScaleValueInvertedWithSourceClamped(90f, 7f, 25f, 0.75f, 0.2f), 4);
	}

	[Fact]
	public void RewardManagerCollectsRewardableItemsAndUnlocksOneWhenItsConditionIsMet()
	{
		RewardManager rewards = Rewards();
		List<string> names = rewards.rewardItems.Select(item => item.name).ToList();
		Assert.Contains("GameModeSeason", names);
		Assert.Contains("BallFire", names);
		Assert.Contains("DunkWindmill", names);
		// The collected list is a filter, so some named items are left out of it.
		Assert.DoesNotContain("GameModeTutorial", names);
		Assert.DoesNotContain("DunkStandard", names);

		List<RewardItem> unlocked = new List<RewardItem>();
		Action<RewardItem> onUnlocked = item => unlocked.Add(item);
		// The event is static, so the handler is removed in finally and a failing assert can't
		// leave it attached.
		RewardManager.OnRewardItemUnlocked += onUnlocked;
		try {
			// GameModeSeason: a number of games played, counted over all games.
			RewardItem season = Item(rewards, "GameModeSeason");
			// The threshold comes from the item's data. If it were 10, nine games would leave the
			// item locked and the tenth would unlock it.
			int required = season.conditions[0].valueRequired;
			Account(rewards, RewardConditionType.GamesPlayed, required - 1);
			Assert.False(season.unlocked);
			Account(rewards, RewardConditionType.GamesPlayed, 1);
			Assert.True(season.unlocked);
			// The event fired once, for this item only.
			Assert.Equal(new[] { season }, unlocked);
			Assert.True(rewards.isNewRewardAvailable);
			Assert.Equal(required, rewards.RewardCount(RewardConditionType.GamesPlayed));
		} finally {
			RewardManager.OnRewardItemUnlocked -= onUnlocked;
		}
	}

	[Fact]
	public void PerGameConditionCountsOnlyFromStartNewGame()
	{
		RewardManager rewards = Rewards();
		// DunkWindmill: a number of dunks in one game; the dunks before the game don't count.
		RewardItem windmill = Item(rewards, "DunkWindmill");
		int required = windmill.conditions[0].valueRequired;
		Assert.True(windmill.conditions[0].perGame);
		// Take a threshold of 5: four dunks are counted before StartNewGame clears the per-game
		// count and four after it, so the item stays locked. If the count carried over, it would
		// already stand at 8.
		Account(rewards, RewardConditionType.Dunks, required - 1);
		rewards.StartNewGame();
		Account(rewards, RewardConditionType.Dunks, required - 1);
		Assert.False(windmill.unlocked);
		Account(rewards, RewardConditionType.Dunks, 1);
		Assert.True(windmill.unlocked);
	}

	[Fact]
	public void VideosUnlockOnlyItemsThatAskForVideos()
	{
		RewardManager rewards = Rewards();
		RewardItem star = Item(rewards, "BallStar");
		RewardItem fire = Item(rewards, "BallFire");
		// BallStar's video threshold is 0, so watched videos don't unlock it. BallFire unlocks
		// once its count reaches its own threshold.
		Assert.Equal(0, star.rewardUnlockableByVideos);
		star.videosWatched = 5;
		Assert.False(star.unlocked);
		fire.videosWatched = fire.rewardUnlockableByVideos;
		Assert.True(fire.unlocked);
	}

	[Fact]
	public void PurchaseOfProductZeroUnlocksEveryRewardItem()
	{
		RewardManager rewards = Rewards();
		GameEngineInAppPurchase store = GameEngineSingleton<GameEngineInAppPurchase>.Instance;
		Assert.Equal(0, store.GetProductPurchaseCount());
		// PurchaseProduct alone records no purchase; only RecordPurchaseForTest raises the count
		// and unlocks the items.
		store.PurchaseProduct(0);
		Assert.Equal(0, store.GetProductPurchaseCount());
		Assert.Contains(rewards.rewardItems, item => !item.unlocked);

		store.RecordPurchaseForTest(0);
		Assert.Equal(1, store.GetProductPurchaseCount());
		// The Coins filter doesn't count product 0.
		Assert.Equal(0, store.GetProductPurchaseCount(RewardType.Coins, null));
		Assert.All(rewards.rewardItems, item => Assert.True(item.unlocked));
	}

	[Fact]
	public void InputActionsArePerPlayerKeyboardToPlayerZeroJoysticksInOrder()
	{
		FreshWorld();
		GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
		int disconnected = 0;
		Action onDisconnected = () => disconnected++;
		GameEngineInput.onControllerDisconnected += onDisconnected;
		try {
			// Two joysticks, a keyboard arrow for player 0 and the second joystick's first button
			// all take effect in the same frame.
			InputDriver.SetJoysticks("Pad A", "XInput Pad B");
			InputDriver.Press(KeyCode.LeftArrow);
			InputDriver.Press((KeyCode)370); // Joystick2Button0 (A)
			Engine.RunFrames(1);
			Assert.Equal(2, input.ConnectedControllersCount());
			Assert.Equal("Pad A", input.GetControllerName());
			Assert.True(input.PlayerHasControllerAssigned(1));
			Assert.False(input.PlayerHasControllerAssigned(2));
			// The keyboard's left arrow gives player 0 an axis of -1 and leaves player 1 at 0.
			Assert.Equal(-1f, input.GetAxis("UIHorizontal", 0));
			Assert.Equal(0f, input.GetAxis("UIHorizontal", 1));
			Assert.True(input.GetButtonDown("UISubmit", 1));
			Assert.False(input.GetButtonDown("UISubmit", 0));
			// Player -1 reads any player, so the second joystick's press counts here.
			Assert.True(input.GetButtonDown("UISubmit", -1));
			Assert.True(input.GetButton("Button1", 1));
			// On the next frame the press is held but no longer new.
			Engine.RunFrames(1);
			Assert.False(input.GetButtonDown("UISubmit", 1));
			Assert.True(input.GetButton("UISubmit", 1));

			// Dropping the second joystick raises the disconnect event once, and its held button
			// stops counting for any player.
			InputDriver.SetJoysticks("Pad A");
			Engine.RunFrames(1);
			Assert.Equal(1, disconnected);
			Assert.False(input.GetButton("UISubmit", -1));
		} finally {
			GameEngineInput.onControllerDisconnected -= onDisconnected;
		}
	}

	[Fact]
	public void UISubmitPressesTheFocusedButton()
	{
		FreshWorld();
		GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
		UnityEngine.UI.Button button = new GameObject("Next").AddComponent<UnityEngine.UI.Button>();
		int clicks = 0;
		button.onClick.AddListener(() => clicks++);
		input.selectedGameObject = button.gameObject;
		// A frame runs between focusing and pressing, so the Return press lands while the button
		// is already selected.
		Engine.RunFrames(1);
		InputDriver.Press(KeyCode.Return);
		Engine.RunFrames(1);
		Assert.Equal(1, clicks);
	}

	[Fact]
	public void MuteIsKeptInStorageAndSilencesTheSources()
	{
		FreshWorld();
		// The folder is kept so the restart below reads the same storage.
		string storage = Engine.PersistentDataPath;
		GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = true;
		Assert.True(GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.mute);
		Assert.Equal(0f, AudioListener.volume);

		// The world is new, but the storage folder is the same, so the mute comes back from
		// storage.
		TestWorld.Reset(storage);
		GameEngineAudio audio = GameEngineSingleton<GameEngineAudio>.Instance;
		Assert.True(audio.muteAllAudio);
		Assert.True(audio.audioSourceBackground.mute);
		audio.muteAllAudio = false;
		Assert.False(audio.audioSourceBackground.mute);
		Assert.Equal(1f, AudioListener.volume);
	}
}
