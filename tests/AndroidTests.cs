/*
 * Each test starts the Loading scene against a ReplacementServer through Start, then drives it
 * with TestWorld.Do commands or direct calls. It checks the scene's objects, the bridge's static
 * fields, AndroidPlugin.Calls and AppRecord.OpenedUrls. Every test calls Start first, and xUnit's
 * per-test Dispose stops every server again.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The Android bridge (AndroidInteraction as the Loading scene holds it) with the plugin stand-in and the
// replacement server for the channel config and the recommended-games list. The mode menu's Back, the header's
// cross-promotion button, the main menu's quit and the rewards row's video are in MenuTests.
public class AndroidTests : IDisposable
{
	/// <summary>
	/// Set by Start; the channel test stops it partway through so that the second download fails.
	/// </summary>
	ReplacementServer server;

	static AndroidInteraction Bridge => AndroidInteraction.Instance;
	static GameObject Find(string name) => Host.FindAny(name);
	static string Text(GameObject item, string child) => item.transform.Find(child).GetComponent<Text>().text;
	/// <summary>
	/// Alpha of each page dot under ContentButton, in child order: 1 marks the lit page and 0.5 the
	/// others.
	/// </summary>
	static float[] Dots => Find("ContentButton").transform.Cast<Transform>().Select(t => t.GetComponent<Image>().color.a).ToArray();

	// The Loading scene with the server holding that many games (null: the server is stopped), run until the list
	// and its icons are in.
	void Start(int? games)
	{
		server = ReplacementServer.StartAndMap(Host.DownloadUrls);
		// Set before the scene starts, so its first downloads are answered with this many games;
		// for null the server is stopped after being mapped.
		server.GameCount = games;
		if (games == null)
			server.Stop();
		TestWorld.Start("Loading");
		Engine.RunFrames(40);
	}

	public void Dispose()
	{
		ReplacementServer.StopAll();
	}

	/// <summary>
	/// Pages are games / 9 here: 18 games put items 1 to 9 under Itemone and items 10 to 18 under
	/// Itemtwo, with dots {1, 0.5}.
	/// </summary>
	[Theory]
	[InlineData(9, 1)]
	[InlineData(18, 2)]
	[InlineData(27, 3)]
	public void StartDownloadsTheListIntoNineGamesAPageWithOneDotPerPage(int games, int pages)
	{
		Start(games);
		Assert.NotNull(AndroidInteraction._plugin);
		Assert.Equal(0, Find("Canvas").GetComponent<Canvas>().sortingOrder);
		Assert.False(Bridge.ButtonCanvas.activeSelf);
		Assert.Equal(pages, Bridge.DalbetraP);
		Assert.Equal(pages, Find("Content").GetComponent<GridLayoutGroup>().constraintCount);
		string[] pageNames = { "Itemone", "Itemtwo", "Itemthree" };
		Assert.Equal(pageNames.Take(pages), Find("Content").transform.Cast<Transform>().Select(t => t.name));
		for (int i = 1; i <= games; i++) {
			GameObject item = Find("Item(Clone)" + i);
			// For i = 13, game is 12 % 12 + 1 = 1, so the name is 1001 and the page is
			// pageNames[12 / 9] = Itemtwo.
			int game = (i - 1) % 12 + 1; // the data file holds 12 games, repeated
			Assert.Equal(pageNames[(i - 1) / 9], item.transform.parent.name);
			Assert.Equal((1000 + game).ToString(), Text(item, "name"));
			Assert.Equal("Sample Game " + game, Text(item, "game_name"));
			Assert.EndsWith("/games/" + game, Text(item, "links"));
			Assert.Equal(16, item.transform.Find("icon").GetComponent<Image>().sprite.texture.width);
		}
		Assert.Null(Find("Item(Clone)" + (games + 1)));
		Assert.Equal(new[] { 1f }.Concat(Enumerable.Repeat(0.5f, pages - 1)), Dots);
	}

	[Fact]
	public void WithTheServerStoppedTheListFailsAndOnlyTheFirstDotIsMade()
	{
		Start(null);
		Assert.Null(Find("Item(Clone)1"));
		// The three page objects stay under Content even though no item was made.
		Assert.Equal(3, Find("Content").transform.childCount);
		Assert.Equal(new[] { 1f }, Dots);
		Assert.Equal("ButtonDots(Clone)", Find("ContentButton").transform.GetChild(0).name);
		Assert.False(Bridge.ButtonCanvas.activeSelf);
	}

	[Fact]
	public void GetChannelLoadsThatChannelsSettingsOrZerosWhenTheDownloadFails()
	{
		Start(1);
		// A successful download sets that channel's settings; after server.Stop the next channel's
		// download fails and both values fall back to "0".
		TestWorld.Do("AndroidInteraction GetChannel store_a");
		Assert.Equal("1", AndroidInteraction.adLock);
		Assert.Equal("30", AndroidInteraction.interProbability);
		Assert.Equal("store_a", AndroidInteraction.channel);
		server.Stop();
		TestWorld.Do("AndroidInteraction GetChannel store_b");
		Assert.Equal("0", AndroidInteraction.adLock);
		Assert.Equal("0", AndroidInteraction.interProbability);
	}

	[Fact]
	public void ShowdalbetrapushTogglesTheViewAndCanvasOrderAndChangecloLightsThePagesDot()
	{
		Start(27);
		TestWorld.Do("AndroidInteraction Showdalbetrapush");
		Assert.True(Bridge.ButtonCanvas.activeSelf);
		Assert.Equal(10, Find("Canvas").GetComponent<Canvas>().sortingOrder);
		TestWorld.Do("AndroidInteraction changecolcc 3");
		TestWorld.Do("AndroidInteraction changeclo 2");
		// After changecolcc 3 and changeclo 2, only the second of the three dots is lit.
		Assert.Equal(new[] { 0.5f, 1f, 0.5f }, Dots);
		// Invoking onClick calls the listeners directly, skipping the IsActive and IsInteractable
		// checks that OnSubmit makes.
		Bridge.ButtonCanvas.transform.Find("ButtonClose").GetComponent<Button>().onClick.Invoke();
		Assert.False(Bridge.ButtonCanvas.activeSelf);
		Assert.Equal(0, Find("Canvas").GetComponent<Canvas>().sortingOrder);
	}

	[Fact]
	public void ARecommendedItemsClickOpensItsLinkAndReportsItsName()
	{
		Start(2);
		GameObject item = Find("Item(Clone)2");
		TestWorld.Do("click ButtonCrossPromotion");
		TestWorld.Do("Item(Clone)2 ToDalbetrapush");
		Assert.Equal(new[] { Text(item, "links") }, AppRecord.OpenedUrls);
		// AndroidPlugin.Receive records the method name and its argument joined by a space; the
		// argument is the game name followed by a fixed suffix.
		Assert.Contains("OnClickEven Sample Game 2游戏点击查看数", AndroidPlugin.Calls);
	}

	[Fact]
	public void TheSeasonMenusVideoEndsInItsFailureNoticeAndOnlyATestsSuccessCreditsTheSeason()
	{
		Start(1);
		GameEngineSingleton<RewardManager>.Instance.rewardItems.First(i => i.name == "GameModeSeason").unlocked = true;
		TestWorld.Do("MenuMain OnPlayClicked");
		TestWorld.Do("MenuButtonGameModeSeason OnClicked");
		MenuGameModeSeason season = MenuGameModeSeason.instance;
		Func<int> watched = () => GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SeasonVideosWatched." + season.selectedSeason.seasonName, 0);
		season.OnWatchVideoClicked();
		Assert.Equal("ShowVideolAd", AndroidPlugin.Calls.Last());
		// The plugin answers ShowVideolFail through Engine.Post, so nothing has changed until
		// frames run.
		Assert.False(Bridge.isshowcido);
		Engine.RunFrames(2);
		Assert.True(season.noVideoText.activeSelf);
		Assert.True(Bridge.isshowcido);
		Assert.Null(AndroidInteraction.videoType);
		TestWorld.Do("wait 1.5");
		Assert.False(season.noVideoText.activeSelf);
		Assert.Equal(0, watched());
		season.OnWatchVideoClicked();
		// The success answer is sent at once rather than posted, so the count can be read straight
		// after.
		AndroidPlugin.AnswerVideoSuccess();
		Assert.Equal(1, watched());
		Assert.Null(AndroidInteraction.videoType);
	}

	[Fact]
	public void FileHelpersCreateCopyAndReadFromStreamingAssetsAndPersistentData()
	{
		Start(1);
		string name = "android-test-" + Guid.NewGuid().ToString("N") + ".txt";
		string streaming = Path.Combine(Application.streamingAssetsPath, name);
		string persistent = Path.Combine(Application.persistentDataPath, name);
		try {
			File.WriteAllText(streaming, "one\ntwo\n");
			Assert.Equal("one\ntwo\n", AndroidInteraction.ReadFileFromStreamingAsset(name));
			Assert.Equal(new[] { "one", "two" }, AndroidInteraction.ReadFileLinesOrCopy(name));
			File.WriteAllText(persistent, "kept");
			// An existing persistent copy is read as it stands, not replaced from the streaming
			// asset.
			Assert.Equal("kept", AndroidInteraction.ReadFileOrCopy(name));
			AndroidInteraction.CreateFileInPersistentData(name);
			// CreateFileInPersistentData leaves an existing file alone; once that file is deleted,
			// it makes an empty one.
			Assert.Equal("kept", File.ReadAllText(persistent));
			AndroidInteraction.CopyFileFromStreamingAsset(name);
			Assert.Equal("one\ntwo\n", File.ReadAllText(persistent));
			File.Delete(persistent);
			AndroidInteraction.CreateFileInPersistentData(name);
			Assert.Equal("", File.ReadAllText(persistent));
		} finally {
			File.Delete(streaming);
		}
		// Read after the finally block has deleted the streaming file, so null comes back.
		Assert.Null(AndroidInteraction.ReadFileFromStreamingAsset(name));
	}
}
