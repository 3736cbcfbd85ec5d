/*
 * Drives the Loading scene's menus through TestWorld. Each test starts the scene and sends named
 * actions with TestWorld.Do, such as "MenuMain OnPlayClicked", "click X", "key Return" or "wait
 * 5". It then checks the menu manager's current menu, the text TestWorld.Screen reports, the audio
 * and storage singletons, and the outside calls recorded by Host.Outside and AndroidPlugin.Calls.
 * The static helpers at the top look their objects up again on every read, so they stay valid when
 * a test reloads the scene. The reward tests share OpenRewards and find list rows by reward item
 * name, with RowButton turning a row into the host's numbered button name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The menu manager, the main menu, mode select, options, header and rewards menus and the small UI
// behaviours, through the host's Loading scene.
public class MenuTests
{
	/// <summary>
	/// Looked up by scene object name on each access, so after a test reloads Loading it returns
	/// the new manager rather than the destroyed one.
	/// </summary>
	static MenuManagerMainScene Manager => GameObject.Find("MenuManager").GetComponent<MenuManagerMainScene>();
	/// <summary>
	/// Host.FindAny also returns inactive objects, as the graveyard button check shows, so
	/// components of menus that are not open yet can be read.
	/// </summary>
	static T Find<T>(string name) where T : Component => Host.FindAny(name).GetComponent<T>();
	static GameEngineAudio Audio => GameEngineSingleton<GameEngineAudio>.Instance;
	/// <summary>
	/// The storage singleton's property list; tests write counters such as GamesPlayed here
	/// directly and read them back after menu actions.
	/// </summary>
	static GameEnginePropertyList Storage => GameEngineSingleton<GameEngineStorage>.Instance.plist;
	/// <summary>
	/// First throws when no reward item has that name, so a missing item fails the test at once
	/// instead of yielding null.
	/// </summary>
	static RewardItem Item(string name) => GameEngineSingleton<RewardManager>.Instance.rewardItems.First(i => i.name == name);
	/// <summary>
	/// Rebuilt on each call from the children of the rewards scroll view's content, in display
	/// order, so it reflects redraws such as UpdateItems.
	/// </summary>
	static List<NodeRewardItem> Rows => Find<MenuReward>("MenuReward").scrollRect.content.Cast<Transform>().Select(t => t.GetComponent<NodeRewardItem>()).ToList();
	static NodeRewardItem Row(string item) => Rows.First(r => r.rewardItem.name == item);
	// The host's name of a row's button: "<button>#<n>", n counting the rows that show that button.
	static string RowButton(NodeRewardItem row, string button) => button + "#" + (Rows.Where(r => r.transform.Find(button).gameObject.activeSelf).ToList().IndexOf(row) + 1);

	/// <summary>
	/// Leaves MenuReward as the current menu: Loading, then Play on the main menu, then the reward
	/// mode button.
	/// </summary>
	static void OpenRewards()
	{
		TestWorld.Start("Loading");
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuButtonGameModeReward OnClicked");
	}

	/// <summary>
	/// Checks the state right after Loading, then that OnAudioClicked toggles the global mute and
	/// the background source together, and swaps the on/off images each time.
	/// </summary>
	[Fact]
	public void MainMenuOpensWithMusicAndMainBackgroundAndTheSoundButtonMutes()
	{
		TestWorld.Start("Loading");
		MenuMain main = Find<MenuMain>("MenuMain");
		Assert.Same(main, Manager.CurrentMenu);
		Assert.StartsWith("[MenuMain] Main menu | Play", TestWorld.Screen());
		Assert.Same(main.buttonPlay.gameObject, GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject);
		Assert.True(!Audio.audioSourceBackground.mute && Audio.audioSourceBackground.volume == 1);
		Assert.True(main.background.backgroundMain.gameObject.activeSelf && !main.background.background.gameObject.activeSelf);
		TestWorld.Do("MenuMain OnAudioClicked");
		Assert.True(Audio.muteAllAudio && Audio.audioSourceBackground.mute);
		Assert.True(main.imageSoundOff.enabled && !main.imageSoundOn.enabled);
		TestWorld.Do("MenuMain OnAudioClicked");
		Assert.True(!Audio.muteAllAudio && !Audio.audioSourceBackground.mute);
		Assert.True(main.imageSoundOn.enabled && !main.imageSoundOff.enabled);
	}

	/// <summary>
	/// The more-games menu opens over main with main left active, and its back button returns to
	/// main and hides it.
	/// </summary>
	[Fact]
	public void MainMenuButtonsShowMoreGamesQuitAndTheModeMenu()
	{
		TestWorld.Start("Loading");
		MenuMain main = Find<MenuMain>("MenuMain");
		TestWorld.Do("MenuMain OnMoreGamesClicked");
		Assert.Same(main.menuMoreGames, Manager.CurrentMenu);
		Assert.True(main.gameObject.activeSelf);
		TestWorld.Do("MenuMoreGames OnBackClicked");
		Assert.Same(main, Manager.CurrentMenu);
		Assert.False(main.menuMoreGames.gameObject.activeSelf);
		TestWorld.Do("click ButtonQuit");
		// Host.Outside hands out the next recorded outside call; the empty read after ExitGame
		// shows the quit button produced exactly one.
		Assert.Equal("Android plugin: ExitGame", Host.Outside());
		Assert.Equal("", Host.Outside());
		// Return activates the selected Play button, so the mode menu replaces main and the
		// in-game background replaces the main one.
		TestWorld.Do("key Return");
		Assert.Same(main.menuGameMode, Manager.CurrentMenu);
		Assert.False(main.gameObject.activeSelf);
		Assert.True(main.background.background.gameObject.activeSelf && !main.background.backgroundMain.gameObject.activeSelf);
	}

	/// <summary>
	/// Stores 9.0 as this platform's latest version in the patch list; backing out of the mode menu
	/// then shows the update dialog with its right button selected for input.
	/// </summary>
	[Fact]
	public void NewerPatchVersionOpensTheUpdateDialogWhoseRightButtonOpensTheStore()
	{
		TestWorld.Start("Loading");
		GameEngineSingleton<GameEnginePatch>.Instance.plist.setString("Global/LatestVersion_" + GameEngineSingleton<GameEngineDevice>.Instance.platformReadableName, "9.0");
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuGameMode OnBackClicked");
		Dialog dialog = Assert.IsType<Dialog>(Manager.CurrentMenu);
		Assert.Contains("[Dialog(Clone)] 检测到新版本 | 请下载最新版本", TestWorld.Screen());
		Assert.Same(dialog.panelButtonRight, GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject);
		// The right button opens the store URL and destroys the dialog; Unity's overloaded ==
		// makes a destroyed component equal null, which a plain null assert would not detect.
		TestWorld.Do("click PanelButtonRight");
		Assert.Equal("URL opened: " + GameEngine.buildConfiguration.appStoreURL, Host.Outside());
		Assert.True(dialog == null);
		Assert.Same(Find<MenuMain>("MenuMain"), Manager.CurrentMenu);
	}

	/// <summary>
	/// While their reward items are locked, the season button is dimmed to 0.3 alpha and not
	/// interactable and the graveyard button is hidden.
	/// </summary>
	[Fact]
	public void ModeButtonsOpenTheirMenusAndFollowTheirLockingRewardItems()
	{
		TestWorld.Start("Loading");
		TestWorld.Do("MenuMain OnPlayClicked");
		CanvasGroup season = Find<CanvasGroup>("MenuButtonGameModeSeason");
		Assert.True(season.alpha == 0.3f && !season.interactable);
		Assert.False(Host.FindAny("MenuButtonGameModeGraveyard").activeSelf);
		Assert.Equal("通过完成各种任务来赢取新的篮球、灌篮等奖励...", Find<MenuButtonGameModeReward>("MenuButtonGameModeReward").labelScrollText.text);
		// After changing the items and the new-reward flag, the test backs out and presses Play
		// again so the mode menu is rebuilt from the new values.
		Item("GameModeSeason").unlocked = true;
		Item("GameModeGraveyard").unlocked = true;
		TestWorld.UnlockMode("QuickGame");
		GameEngineSingleton<RewardManager>.Instance.isNewRewardAvailable = true;
		TestWorld.Do("MenuGameMode OnBackClicked");
		TestWorld.Do("MenuMain OnPlayClicked");
		Assert.True(season.alpha == 1 && season.interactable);
		Assert.True(Host.FindAny("MenuButtonGameModeGraveyard").activeSelf);
		Assert.Contains("获得新的奖励", TestWorld.Screen());
		// Each mode button opens its own menu; the quick game button leads to team editing, and
		// each is closed with its back action before the next is tried.
		TestWorld.Do("MenuButtonGameModeSeason OnClicked");
		Assert.Same(Find<MenuGameModeSeason>("MenuGameModeSeason"), Manager.CurrentMenu);
		TestWorld.Do("MenuGameModeSeason OnBackClicked");
		TestWorld.Do("MenuButtonGameModeQuickGame OnClicked");
		Assert.Same(Find<MenuEditTeams>("MenuEditTeams"), Manager.CurrentMenu);
		TestWorld.Do("MenuEditTeams OnBackClicked");
		TestWorld.Do("MenuButtonGameModeReward OnClicked");
		Assert.Same(Find<MenuReward>("MenuReward"), Manager.CurrentMenu);
	}

	/// <summary>
	/// ShowDalbetra_push calls into the Android plugin, shows ButtonCanvas and raises the Canvas
	/// sorting order to 10.
	/// </summary>
	[Fact]
	public void BackInTheModeMenuClosesTheCrossPromotionViewFirst()
	{
		TestWorld.Start("Loading");
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuHeader ShowDalbetra_push");
		Assert.Contains("OnClickEven 进入互推系统", AndroidPlugin.Calls);
		Assert.True(Host.FindAny("ButtonCanvas").activeSelf);
		Assert.Equal(10, Find<Canvas>("Canvas").sortingOrder);
		// The first back only hides the cross-promotion view and resets the order to 0, staying in
		// the mode menu; only the second back reaches main.
		TestWorld.Do("MenuGameMode OnBackClicked");
		Assert.False(Host.FindAny("ButtonCanvas").activeSelf);
		Assert.Equal(0, Find<Canvas>("Canvas").sortingOrder);
		Assert.Same(Find<MenuGameMode>("MenuGameMode"), Manager.CurrentMenu);
		TestWorld.Do("MenuGameMode OnBackClicked");
		Assert.Same(Find<MenuMain>("MenuMain"), Manager.CurrentMenu);
	}

	/// <summary>
	/// Options opens from the header with high quality highlighted; each choice below moves the
	/// active colour to its own button and the inactive colour to the other.
	/// </summary>
	[Fact]
	public void OptionsHighlightTheChosenSoundAndQualityAndTakeEffect()
	{
		TestWorld.Start("Loading");
		TestWorld.Do("MenuHeader OnMenuOptions");
		MenuOptions options = Assert.IsType<MenuOptions>(Manager.CurrentMenu);
		Assert.Equal(options.colorActiveSettingsButton, options.imageQualityHigh.color);
		TestWorld.Do("click ButtonSoundOff");
		Assert.True(Audio.muteAllAudio && Audio.audioSourceBackground.mute);
		Assert.Equal(options.colorActiveSettingsButton, options.imageSoundOff.color);
		Assert.Equal(options.colorInactiveSettingsButton, options.imageSoundOn.color);
		// Quality index 0 sets the Low level.
		TestWorld.Do("MenuOptions OnQualityChanged 0");
		Assert.Equal(GameEngineQuality.QualityLevel.Low, GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum());
		Assert.Equal(options.colorActiveSettingsButton, options.imageQualityLow.color);
		Assert.Equal(options.colorInactiveSettingsButton, options.imageQualityHigh.color);
		TestWorld.Do("MenuOptions OnBackClicked");
		Assert.Same(Find<MenuMain>("MenuMain"), Manager.CurrentMenu);
	}

	/// <summary>
	/// Confirming the reset shows a wait notice but does not touch storage at once: GamesPlayed
	/// stays 5 until five seconds pass.
	/// </summary>
	[Fact]
	public void ResetGameProgressAsksThenClearsProgressAndReloadsLoading()
	{
		TestWorld.Start("Loading");
		MenuMain before = Find<MenuMain>("MenuMain");
		Storage.setInt("GamesPlayed", 5);
		TestWorld.Do("MenuHeader OnMenuOptions");
		TestWorld.Do("MenuOptions ResetGameProgress");
		Assert.Contains("[Dialog(Clone)] 重置游戏进程 | 该举动将重置除已购物品外游戏所有进程，是否继续？ | 取消 | 重置", TestWorld.Screen());
		TestWorld.Do("Dialog(Clone) OnRightClicked");
		Assert.Contains("请等待...", TestWorld.Screen());
		Assert.Equal(5, Storage.getInt("GamesPlayed", 0));
		TestWorld.Do("wait 5");
		// By then progress is cleared and Loading has been reloaded, so the old main menu is
		// destroyed (compares equal to null) and a new one is current.
		Assert.Equal(0, Storage.getInt("GamesPlayed", 0));
		Assert.True(before == null);
		Assert.Same(Find<MenuMain>("MenuMain"), Manager.CurrentMenu);
	}

	/// <summary>
	/// The no-ads and gift dialogs close through their right and close buttons with no purchase
	/// counted and the season item still locked.
	/// </summary>
	[Fact]
	public void HeaderDialogsPurchaseNothingAndLeaderboardsAskTheGameCenter()
	{
		TestWorld.Start("Loading");
		TestWorld.Do("MenuHeader OnNoAdsClicked");
		Assert.Equal("成为职业选手", Assert.IsType<Dialog>(Manager.CurrentMenu).labelHeader.text);
		TestWorld.Do("Dialog(Clone) OnRightClicked");
		TestWorld.Do("MenuHeader OnGiftClicked");
		Assert.Equal("惊喜好礼！", Assert.IsType<Dialog>(Manager.CurrentMenu).labelHeader.text);
		TestWorld.Do("Dialog(Clone) OnCloseClicked");
		Assert.Same(Find<MenuMain>("MenuMain"), Manager.CurrentMenu);
		Assert.Equal(0, GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductPurchaseCount());
		Assert.False(Item("GameModeSeason").unlocked);
		// The game-center button records exactly one leaderboard request.
		TestWorld.Do("MenuHeader OnGameCenterClicked");
		Assert.Single(GameEngineSingleton<GameEngineGameCenter>.Instance.leaderboardRequests);
	}

	/// <summary>
	/// The same dialog prefab is pushed twice, with onCloseIsLeft true and then false, and each is
	/// closed; only the first close runs the left handler, so left ends at 1.
	/// </summary>
	[Fact]
	public void DialogLeftAndCloseCallTheLeftHandlerOnlyWhenCloseIsLeft()
	{
		TestWorld.Start("Loading");
		int left = 0;
		foreach (bool closeIsLeft in new[] { true, false }) {
			Dialog dialog = Object.Instantiate(Find<MenuMain>("MenuMain").prefabDialog.gameObject).GetComponent<Dialog>();
			dialog.onLeftButton = () => left++;
			dialog.onCloseIsLeft = closeIsLeft;
			Manager.PushMenu(dialog);
			TestWorld.Do("Dialog(Clone) OnCloseClicked");
		}
		Assert.Equal(1, left);
		Assert.Same(Find<MenuMain>("MenuMain"), Manager.CurrentMenu);
	}

	/// <summary>
	/// Every reward item gets one row. The second assert compares the unlocked flags with
	/// themselves sorted (false before true), so locked rows come first. Opening the menu also sets
	/// HasVisitedRewardsMenu.
	/// </summary>
	[Fact]
	public void RewardsMenuListsItemsLockedFirstAndLikeFollowRateUnlock()
	{
		OpenRewards();
		Assert.Equal(GameEngineSingleton<RewardManager>.Instance.rewardItems.Count, Rows.Count);
		Assert.Equal(Rows.Select(r => r.rewardItem.unlocked).OrderBy(u => u), Rows.Select(r => r.rewardItem.unlocked));
		Assert.True(Storage.getBool("HasVisitedRewardsMenu", false));
		foreach (var (item, button) in new[] { ("DunkReverse", "ButtonLikeFacebook"), ("DunkBetween", "ButtonLikeTwitter"), ("BallRated", "ButtonRate") }) {
			NodeRewardItem row = Row(item);
			Assert.True(row.transform.Find(button).gameObject.activeSelf);
			// Several rows share a button name, so RowButton adds the row's rank among rows
			// showing that button, e.g. "ButtonRate#1" for the first.
			TestWorld.Do("click " + RowButton(row, button));
			Assert.True(Item(item).unlocked);
			// The action button unlocks the item and gives way to the row's on/off switch.
			Assert.True(row.buttonRewardOnOffState.gameObject.activeSelf && !row.transform.Find(button).gameObject.activeSelf);
		}
	}

	/// <summary>
	/// The Season row starts at three videos left.
	/// </summary>
	[Fact]
	public void WatchVideoShowsTheNoVideoNoticeOnFailureAndCreditsOneVideoOnSuccess()
	{
		OpenRewards();
		NodeRewardItem row = Row("GameModeSeason");
		Assert.Equal("还剩3 场视频", row.labelVideosLeft.text);
		// After UpdateItems the Season row's watch button is not the first visible one, which
		// checks that RowButton counts the rows ahead of it.
		TestWorld.Do("MenuReward UpdateItems");
		string button = RowButton(row, "ButtonWatchVideo");
		Assert.NotEqual("ButtonWatchVideo#1", button);
		// The video call goes out to the Android plugin; with no answer, the no-video notice shows
		// and is gone by 1.5 seconds.
		TestWorld.Do("click " + button);
		Assert.Equal("Android plugin: ShowVideolAd", Host.Outside());
		Assert.Contains("No video available", TestWorld.Screen());
		TestWorld.Do("wait 1.5");
		Assert.DoesNotContain("No video available", TestWorld.Screen());
		// A video started on another row ends with no answer; the next row's reward credits that row alone.
		Row("GameModeEditTeams").OnVideoWatchClicked();
		// isshowcido is set before the Season row's click; the success answer then credits that
		// row only, taking it from 3 to 2 videos left while Edit Teams stays at 0.
		AndroidInteraction.Instance.isshowcido = true;
		row.OnVideoWatchClicked();
		AndroidPlugin.AnswerVideoSuccess();
		TestWorld.Do("wait 0.1");
		Assert.Equal(1, Item("GameModeSeason").videosWatched);
		Assert.Equal(0, Item("GameModeEditTeams").videosWatched);
		Assert.Equal("还剩2 场视频", row.labelVideosLeft.text);
	}

	/// <summary>
	/// Activating BallFire after BallClassic leaves only BallFire active, and BallClassic's switch
	/// shows the off sprite.
	/// </summary>
	[Fact]
	public void OnOffSwitchesOthersOfTheGroupOffAndSimulateCountsOrResets()
	{
		OpenRewards();
		Item("BallFire").unlocked = true;
		TestWorld.Do("MenuReward UpdateItems");
		Row("BallClassic").OnActivateClicked();
		Row("BallFire").OnActivateClicked();
		Assert.True(Item("BallFire").active && !Item("BallClassic").active);
		Assert.Same(Row("BallClassic").spriteRewardOff, Row("BallClassic").buttonRewardOnOffState.image.sprite);
		// Simulate 0 adds one game played, so the Season unlock label reads 1 / 3.
		TestWorld.Do("MenuReward Simulate 0");
		Assert.Equal(1, Storage.getInt("GamesPlayed", 0));
		Assert.Equal("1 / 3 参赛次数", Row("GameModeSeason").labelUnlock.text);
		// Simulate -1 resets GamesPlayed to 0 and relocks BallFire, clearing its active flag and
		// hiding its switch.
		TestWorld.Do("MenuReward Simulate -1");
		Assert.Equal(0, Storage.getInt("GamesPlayed", 0));
		Assert.False(Item("BallFire").unlocked || Item("BallFire").active);
		Assert.False(Row("BallFire").buttonRewardOnOffState.gameObject.activeSelf);
	}

	/// <summary>
	/// The purchase unlocks the Season item at once, but the row still shows its watch button at
	/// 0.5 seconds and drops it by 1.1, so the redraw comes about a second later.
	/// </summary>
	[Fact]
	public void PurchaseRedrawsTheRowsASecondLaterAndBackSaves()
	{
		OpenRewards();
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.RecordPurchaseForTest(0);
		Assert.True(Item("GameModeSeason").unlocked);
		TestWorld.Do("wait 0.5");
		Assert.True(Row("GameModeSeason").buttonWatchVideo.gameObject.activeSelf);
		TestWorld.Do("wait 0.6");
		Assert.False(Row("GameModeSeason").buttonWatchVideo.gameObject.activeSelf);
		// Back from rewards returns to the mode menu and writes Storage.plist, which is read from
		// disk into a fresh property list.
		TestWorld.Do("MenuReward OnBackClicked");
		Assert.Same(Find<MenuGameMode>("MenuGameMode"), Manager.CurrentMenu);
		GameEnginePropertyList saved = new GameEnginePropertyList();
		saved.LoadFromBytes(File.ReadAllBytes(GameEngineStorage.GetAbsoluteStoragePath("Storage.plist")));
		Assert.True(saved.getBool("HasVisitedRewardsMenu", false));
	}

	/// <summary>
	/// Over 20 frames the logo moves and tilts while its x stays between 200 and 300.
	/// </summary>
	[Fact]
	public void LogoWandersAndFingerHidesOnceShownAndScrollKeysScroll()
	{
		TestWorld.Start("Loading");
		Transform logo = Host.FindAny("Logo").transform;
		Vector3 first = logo.position;
		Engine.RunFrames(20);
		Assert.NotEqual(first, logo.position);
		Assert.InRange(logo.position.x, 200f, 300f);
		Assert.NotEqual(0f, logo.localEulerAngles.z);
		TestWorld.Do("MenuMain OnPlayClicked");
		GameObject finger = Host.FindAny("Finger");
		Assert.True(finger.activeInHierarchy);
		// The finger is shown until the finger-shown storage key is 1, and is hidden one frame
		// later.
		Storage.setInt(SeasonManager.StorageKey.GameModeFingerShownNew.ToString(), 1);
		Engine.RunFrames(1);
		Assert.False(finger.activeSelf);
		TestWorld.Do("MenuButtonGameModeReward OnClicked");
		// The rewards list opens scrolled to the top (1), and DownArrow lowers the normalized
		// position.
		ScrollRect scroll = Find<ScrollRect>("ScrollView");
		Assert.Equal(1f, scroll.verticalNormalizedPosition);
		TestWorld.Do("key DownArrow");
		Assert.True(scroll.verticalNormalizedPosition < 1f);
	}

	/// <summary>
	/// OnBannerChanged keeps the header's x offsets and zeroes both y offsets: (3,4) and (5,6)
	/// become (3,0) and (5,0).
	/// </summary>
	[Fact]
	public void BannerAreaPinsItsEdgesAndTheLineConnectionDrawsAQuadBetweenItsEnds()
	{
		TestWorld.Start("Loading");
		RectTransform header = Find<RectTransform>("MenuHeader");
		header.offsetMin = new Vector2(3, 4);
		header.offsetMax = new Vector2(5, 6);
		TestWorld.Do("MenuHeader OnBannerChanged");
		Assert.Equal(new Vector2(3, 0), header.offsetMin);
		Assert.Equal(new Vector2(5, 0), header.offsetMax);

		// A width-2 line between rect transforms 10 units apart builds one quad: 4 vertices and 6
		// indices for two triangles.
		GameEngineUILineConnection line = LoadingScene.Add<GameEngineUILineConnection>("Line", LoadingScene.canvas);
		line.from = LoadingScene.Add<RectTransform>("From", LoadingScene.canvas);
		line.to = LoadingScene.Add<RectTransform>("To", LoadingScene.canvas);
		line.to.position = new Vector3(10, 0, 0);
		line.Width = 2;
		VertexHelper vh = new VertexHelper();
		// OnPopulateMesh is protected in Unity's Graphic, so it is called through reflection with
		// a VertexHelper.
		typeof(GameEngineUILineConnection).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(line, new object[] { vh });
		Assert.Equal(4, vh.currentVertCount);
		Assert.Equal(6, vh.currentIndexCount);
		// With the end object inactive, the same helper is cleared and gets no vertices.
		line.to.gameObject.SetActive(false);
		typeof(GameEngineUILineConnection).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(line, new object[] { vh });
		Assert.Equal(0, vh.currentVertCount);
	}
}
