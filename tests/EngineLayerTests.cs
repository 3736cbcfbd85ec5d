/*
 * Exercises the engine layer across simulated app restarts: saved progress and rewards, per-mode
 * game options and season flags, party standings, the rate-app prompt, cloud save and restore, and
 * the property list format. Each test starts its own world with TestWorld.Start, changes state
 * through the singletons and saves. It then calls TestWorld.Restart, so the assertions read back
 * what was written to disk. Singletons are fetched again after every restart instead of reusing
 * the references held before it. Test parallelization is disabled for the assembly because the
 * tests share the singletons, the persistent data folder and static events.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class EngineLayerTests
{
	static GameEngineStorage Storage()
	{
		return GameEngineSingleton<GameEngineStorage>.Instance;
	}

	/// <summary>
	/// Single throws unless exactly one game mode definition has this name, so a duplicated or
	/// missing mode fails at lookup.
	/// </summary>
	static GameModeDefinition Mode(string name)
	{
		return GameEngineSingleton<PlayerProfile>.Instance.gameModeDefinitions.Single(mode => mode.name == name);
	}

	[Fact]
	public void ProgressIsKeptAcrossRestartsUntilTheStorageIsReset()
	{
		TestWorld.Start("Loading");
		Assert.Equal(GameEngineStorage.InstallType.FREE, Storage().appFirstInstallType);
		RewardManager rewards = GameEngineSingleton<RewardManager>.Instance;
		// The tutorial unlocks the quick game, and the unlock saves.
		rewards.AccountForReward(RewardConditionType.TutorialStarted);
		Engine.RunSeconds(3);
		Storage().Save();
		// RunSeconds(3) guarantees at least 3 played seconds; the upper bound of the range leaves
		// room for time counted before it.
		int played = Storage().lastSavedPlayedSeconds;
		Assert.InRange(played, 3, 10);

		TestWorld.Restart();
		rewards = GameEngineSingleton<RewardManager>.Instance;
		RewardItem quickGame = rewards.rewardItems.Single(item => item.name == "GameModeQuickGame");
		Assert.True(quickGame.unlocked);
		Assert.Equal(1, rewards.RewardCount(RewardConditionType.TutorialStarted));
		string version;
		int seconds;
		GameEngineStorage.GetCloudRelatedStorage(out version, out seconds);
		// The cloud-related values come from what Save wrote: this build's game version and the
		// same played seconds captured before the restart.
		Assert.Equal((GameEngine.buildConfiguration.gameVersion, played), (version, seconds));

		// Reset also changes the live objects: quickGame, fetched before it, reads as locked at
		// once, and the restart afterwards shows that nothing was left on disk either.
		Storage().Reset();
		Assert.False(quickGame.unlocked);
		Assert.Equal(0, rewards.RewardCount(RewardConditionType.TutorialStarted));
		TestWorld.Restart();
		Assert.False(GameEngineSingleton<RewardManager>.Instance.rewardItems.Single(item => item.name == "GameModeQuickGame").unlocked);
		Assert.Equal(GameEngineStorage.InstallType.FREE, Storage().appFirstInstallType);
	}

	[Fact]
	public void GameOptionsPerGameModeAndSeasonFlagsSurviveASave()
	{
		TestWorld.Start("Loading");
		PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
		SeasonDefinition league = profile.GetSeasonByName("League");
		profile.level = 2;
		profile.autoRun = true;
		profile.time = 3;
		profile.teamColors[0] = 1;
		profile.teamColors[1] = 3;
		profile.SetSeasonRunning(league, true);
		profile.SetLastPlayedSeason(league, Mode("GameModeSeason"));
		profile.SetSeasonTeam(league, Mode("GameModeSeason"), profile.teamDefinitions[3]);
		// Saving the options writes the season flags set before too.
		profile.SaveGameOptionsForGameMode(Mode("GameModeQuickGame"));

		TestWorld.Restart();
		profile = GameEngineSingleton<PlayerProfile>.Instance;
		// The season mode's options were never saved, so loading them gives the all-zero defaults.
		profile.LoadGameOptionsForGameMode(Mode("GameModeSeason"));
		Assert.Equal((0, false, 0, 0, 0), (profile.level, profile.autoRun, profile.time, profile.teamColors[0], profile.teamColors[1]));
		profile.LoadGameOptionsForGameMode(Mode("GameModeQuickGame"));
		Assert.Equal((2, true, 3, 1, 3), (profile.level, profile.autoRun, profile.time, profile.teamColors[0], profile.teamColors[1]));
		league = profile.GetSeasonByName("League");
		Assert.True(profile.IsSeasonRunning(league));
		Assert.False(profile.IsSeasonRunning(profile.GetSeasonByName("Cup")));
		Assert.Equal("League", profile.GetLastPlayedSeason(Mode("GameModeSeason")));
		// Values stored only for the season mode are not seen through the quick game: there is no
		// last played season (null) and no team (-1).
		Assert.Null(profile.GetLastPlayedSeason(Mode("GameModeQuickGame")));
		Assert.Equal(4, profile.GetSeasonTeam(league, Mode("GameModeSeason")));
		Assert.Equal(-1, profile.GetSeasonTeam(league, Mode("GameModeQuickGame")));
	}

	[Fact]
	public void PartyStandingsAreKeptInStorageAndRanked()
	{
		TestWorld.Start("Loading");
		PartyPlayer[] players = GameEngineSingleton<PlayerProfile>.Instance.partyPlayers;
		// Each row holds own total, against total, own round and against round for one player. The
		// fourth row has the largest numbers, but that player is disabled and must not take a
		// rank.
		int[,] goals = { { 10, 4, 3, 1 }, { 8, 2, 5, 0 }, { 3, 9, 0, 2 }, { 20, 0, 20, 0 } };
		for (int i = 0; i < 4; i++) {
			players[i].isEnabled = i < 3;
			players[i].lastRoundPlayed = 1;
			players[i].goalsSelfTotal = goals[i, 0];
			players[i].goalsOtherTotal = goals[i, 1];
			players[i].goalsSelfRound = goals[i, 2];
			players[i].goalsOtherRound = goals[i, 3];
		}
		Storage().Save();

		TestWorld.Restart();
		PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
		players = profile.partyPlayers;
		// Totals 700, 680, -570; player 4 (2200) is disabled.
		Assert.Equal(700, players[0].scoreTotal);
		// The expected scores fit 110 per own goal less 100 per goal against: 10·110 − 4·100 =
		// 700, and 3·110 − 9·100 = −570.
		Assert.Equal(new[] { 1, 2, 3 }, players.Take(3).Select(profile.ComputeRankingTotal));
		// Rounds 230, 550, -200: a higher round score counts once that player has played.
		players[0].toPlay = players[2].toPlay = false;
		// Player 2 is not marked as played here, so its 550 does not push player 1 down: both rank
		// 1 and player 3 ranks 2. Once player 2 has played, 550 > 230 > −200 gives 2, 1, 3.
		Assert.Equal(new[] { 1, 1, 2 }, players.Take(3).Select(profile.ComputeRankingRound));
		players[1].toPlay = false;
		Assert.Equal(new[] { 2, 1, 3 }, players.Take(3).Select(profile.ComputeRankingRound));
	}

	[Fact]
	public void RatingOpensTheStorePageOnceAfterTheFifthStatsScreen()
	{
		TestWorld.Start("Loading");
		// URLs are counted from the number present at the start, so URLs opened earlier in the run
		// do not affect the result.
		int before = AppRecord.OpenedUrls.Count;
		for (int i = 1; i <= 6; i++) {
			GameEngineSingleton<GameEngine>.Instance.AskToRateApp(false);
			// Calls 1 to 4 open nothing, call 5 opens the store page, and call 6 must not open it
			// again.
			Assert.Equal(i >= 5 ? 1 : 0, AppRecord.OpenedUrls.Count - before);
		}
		Assert.Equal(GameEngine.buildConfiguration.appStoreURL, AppRecord.OpenedUrls.Last());
	}

	/// <summary>
	/// Builds cloud save bytes by hand. They hold the version and played seconds the loader
	/// compares, plus two files: the given name and restored.txt. A test can then check which of
	/// the two files gets written.
	/// </summary>
	static byte[] SaveList(string version, int playedSeconds, string fileName)
	{
		GameEnginePropertyList list = new GameEnginePropertyList();
		list.setString("GameVersion", version);
		list.setInt("PlayedSeconds", playedSeconds);
		GameEngineSingleton<GameEngineCloudStorage>.Instance.AddFileContent(list, fileName, Encoding.UTF8.GetBytes("cloud"));
		GameEngineSingleton<GameEngineCloudStorage>.Instance.AddFileContent(list, "restored.txt", Encoding.UTF8.GetBytes("cloud"));
		byte[] binary, metaData;
		list.GetBytes(out binary, out metaData, null);
		return binary;
	}

	/// <summary>
	/// Feeds the bytes to cloud storage as a finished load and returns the RestoredFiles count from
	/// the loaded list; -1 remains if the callback never ran. The callback is registered first so
	/// that it is in place when OnCloudStorageLoaded delivers the data.
	/// </summary>
	static int Load(byte[] save)
	{
		int restored = -1;
		GameEngineCloudStorage cloud = GameEngineSingleton<GameEngineCloudStorage>.Instance;
		cloud.LoadSavedGame((loaded, list) => restored = list.getInt("RestoredFiles", 0));
		cloud.OnCloudStorageLoaded(true, save);
		return restored;
	}

	[Fact]
	public void CloudSaveCarriesTheStorageAndRestoresItOnAnotherDevice()
	{
		TestWorld.Start("Loading");
		Storage().plist.setInt("Progress", 7);
		Engine.RunSeconds(2);
		Storage().Save();
		GameEngineCloudStorage cloud = GameEngineSingleton<GameEngineCloudStorage>.Instance;
		int saves = 0;
		// Adds the local Storage.plist to each cloud save and counts the calls, so the count shows
		// how many saves actually ran.
		cloud.onCloudStorageSave += list => {
			saves++;
			return cloud.AddFileContent(list, "Storage.plist", File.ReadAllBytes(GameEngineStorage.GetAbsoluteStoragePath("Storage.plist")));
		};
		Assert.True(cloud.Save());
		byte[] save = cloud.GetSaveData();
		GameEnginePropertyList saved = new GameEnginePropertyList();
		Assert.True(saved.LoadFromBytes(save));
		// The save carries the locally stored played seconds and the game version, which this
		// build reports as 1.0.0.
		Assert.Equal((Storage().lastSavedPlayedSeconds, "1.0.0"), (saved.getInt("PlayedSeconds", -1), saved.getString("GameVersion", null)));
		// A second save within five seconds is deferred, once.
		DateTime first = cloud.lastSaveDate;
		// The first of these calls schedules SaveNow and the second adds nothing, so the handler
		// has still run only once.
		cloud.Save();
		cloud.Save();
		Assert.True(cloud.IsInvoking("SaveNow"));
		Assert.Equal(1, saves);
		// After six seconds the scheduled save has run exactly once more, and the save date has
		// moved forward.
		Engine.RunSeconds(6);
		Assert.Equal(2, saves);
		Assert.True(cloud.lastSaveDate > first);

		// Another device: the missing storage file is restored and read at the next start.
		TestWorld.Start("Loading");
		// One file, Storage.plist, is written; the restart then reads it, so Progress reads 7.
		Assert.Equal(1, Load(save));
		TestWorld.Restart();
		Assert.Equal(7, Storage().plist.getInt("Progress", 0));
		// A file name reaching outside the storage folder is refused; the other file is restored.
		Assert.Equal(1, Load(SaveList("1.0.0", 0, "../outside.txt")));
		Assert.False(File.Exists(Path.Combine(Engine.PersistentDataPath, "..", "outside.txt")));
		Assert.True(File.Exists(GameEngineStorage.GetAbsoluteStoragePath("restored.txt")));
		// A save of a newer game version restores nothing.
		File.Delete(GameEngineStorage.GetAbsoluteStoragePath("restored.txt"));
		Assert.Equal(0, Load(SaveList("9.0.0", 0, "other.txt")));
		Assert.False(File.Exists(GameEngineStorage.GetAbsoluteStoragePath("restored.txt")));
		// The cloud holds more played seconds: the local save does not overwrite it.
		Load(SaveList("1.0.0", 100000, "other.txt"));
		// SaveNow refuses because the loaded cloud data reports 100000 played seconds, more than
		// the local storage holds.
		Assert.False(GameEngineSingleton<GameEngineCloudStorage>.Instance.SaveNow());
	}

	[Fact]
	public void PropertyListRoundTripsAsPropertyListBytesAndRefusesOthers()
	{
		GameEnginePropertyList list = new GameEnginePropertyList();
		GameEnginePropertyList inner = new GameEnginePropertyList();
		inner.setInt("Count", -3);
		list.setPropertyList("Inner", inner);
		list.setString("Text", "a <b> & \"c\"");
		list.setBool("Flag", true);
		list.setDate("When", new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));
		// addInt adds to the stored value: 2 then 3 gives 5.
		list.addInt("Counter", 2);
		list.addInt("Counter", 3);
		byte[] binary, metaData;
		Assert.True(list.GetBytes(out binary, out metaData, null));
		Assert.Null(metaData);

		GameEnginePropertyList copy = new GameEnginePropertyList();
		Assert.True(copy.LoadFromBytes(binary));
		// Keys keep their insertion order through the round trip.
		Assert.Equal(new[] { "Inner", "Text", "Flag", "When", "Counter" }, copy.Keys);
		// "Inner/Count" is a key path into the nested list, giving the same value as fetching the
		// inner list first.
		Assert.Equal(-3, copy.getInt("Inner/Count", 0));
		Assert.Equal(-3, copy.getPropertyList("Inner").getInt("Count", 0));
		Assert.Equal(("a <b> & \"c\"", true, 5), (copy.getString("Text", null), copy.getBool("Flag", false), copy.getInt("Counter", 0)));
		// Missing keys and values of another type give the default.
		Assert.Equal((9, "d", false), (copy.getInt("Text", 9), copy.getString("Missing", "d"), copy.getBool("Inner/Missing", false)));
		Assert.Null(copy.getPropertyList("Text"));
		// Writing the copy out gives identical bytes, so nothing was reordered or lost.
		Assert.Equal(binary, GetBytes(copy));

		// A refused load returns false and leaves the earlier content in place, which is why
		// Counter still reads 5. Text that is not a property list is refused, and so is a list
		// holding an array value.
		Assert.False(copy.LoadFromBytes(Encoding.UTF8.GetBytes("not a property list")));
		Assert.False(copy.LoadFromBytes(Encoding.UTF8.GetBytes("<plist><dict><key>A</key><array/></dict></plist>")));
		Assert.Equal(5, copy.getInt("Counter", 0));

		// The app config game data is read through key paths once loaded.
		TestWorld.Reset(Engine.PersistentDataPath);
		int loaded = 0;
		Action onLoaded = () => loaded++;
		// The event is static, so the handler is removed in finally; this stops it from counting
		// in later tests even when an assertion fails.
		GameEngineAppConfig.appConfigDownloadedEvent += onLoaded;
		try {
			GameEnginePropertyList config = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig;
			// loaded is 1 because reading the config raised the downloaded event exactly once.
			Assert.Equal((5, false, 1), (config.getInt("Ads/AskBecomeAProDialogSkips", 0), config.getBool("Pricing/RemoveAdsInAppDisabled", true), loaded));
		} finally {
			GameEngineAppConfig.appConfigDownloadedEvent -= onLoaded;
		}
	}

	/// <summary>
	/// Keeps only the binary bytes so that a round trip can be compared with the original.
	/// </summary>
	static byte[] GetBytes(GameEnginePropertyList list)
	{
		byte[] binary, metaData;
		list.GetBytes(out binary, out metaData, null);
		return binary;
	}
}
