using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's saved state: one property list in a file under Application.persistentDataPath,
/// loaded on first use and written by Save together with the played seconds and the game
/// version. The install type is recorded at the first start.
/// </summary>
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
	public enum InstallType
	{
		FREE,
		PAID
	}

	public delegate void ResetStorageHandler(GameEnginePropertyList plist, GameEnginePropertyList old);

	public static event ResetStorageHandler onResetStorage;

	const string kFileName = "Storage.plist";
	const string kPlayedSecondsKey = "Storage.PlayedSeconds";
	const string kGameVersionKey = "Storage.GameVersion";
	const string kInstallTypeKey = "Storage.FirstInstallType";

	GameEnginePropertyList plist_;
	int lastSavedPlayedSeconds_;
	InstallType appFirstInstallType_;
	// Time at which lastSavedPlayedSeconds was counted.
	float playedSecondsCountedAt;

	public GameEnginePropertyList plist
	{
		get { Load(); return plist_; }
	}

	public int lastSavedPlayedSeconds
	{
		get { Load(); return lastSavedPlayedSeconds_; }
	}

	public InstallType appFirstInstallType
	{
		get { Load(); return appFirstInstallType_; }
	}

	public static string GetAbsoluteStoragePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	/// <summary>
	/// The game version that last saved the storage and the played seconds saved with it.
	/// </summary>
	public static void GetCloudRelatedStorage(out string gameVersion, out int playedSeconds)
	{
		GameEngineStorage storage = Instance;
		gameVersion = storage.plist.getString(kGameVersionKey, GameEngine.buildConfiguration.gameVersion);
		playedSeconds = storage.lastSavedPlayedSeconds;
	}

	void Load()
	{
		if (plist_ != null)
		{
			return;
		}
		plist_ = new GameEnginePropertyList();
		string path = GetAbsoluteStoragePath(kFileName);
		if (File.Exists(path) && !plist_.LoadFromBytes(File.ReadAllBytes(path)))
		{
			Debug.LogWarning("GameEngineStorage: can't read " + path + ", starting empty");
		}
		lastSavedPlayedSeconds_ = plist_.getInt(kPlayedSecondsKey, 0);
		playedSecondsCountedAt = Time.realtimeSinceStartup;
		string installType = plist_.getString(kInstallTypeKey, null);
		if (installType == null)
		{
			// First start: this build is the free one, nothing was bought.
			appFirstInstallType_ = InstallType.FREE;
			plist_.setString(kInstallTypeKey, appFirstInstallType_.ToString());
		}
		else
		{
			appFirstInstallType_ = (InstallType)Enum.Parse(typeof(InstallType), installType);
		}
	}

	public void Save()
	{
		Load();
		int seconds = (int)(Time.realtimeSinceStartup - playedSecondsCountedAt);
		lastSavedPlayedSeconds_ += seconds;
		playedSecondsCountedAt += seconds;
		plist_.setInt(kPlayedSecondsKey, lastSavedPlayedSeconds_);
		plist_.setString(kGameVersionKey, GameEngine.buildConfiguration.gameVersion);
		byte[] binary;
		byte[] metaData;
		plist_.GetBytes(out binary, out metaData, null);
		File.WriteAllBytes(GetAbsoluteStoragePath(kFileName), binary);
	}

	/// <summary>
	/// Clears the game progress (the install type and the played seconds stay), tells the
	/// onResetStorage handlers and saves.
	/// </summary>
	public void Reset()
	{
		Load();
		GameEnginePropertyList old = plist_;
		plist_ = new GameEnginePropertyList();
		plist_.setString(kInstallTypeKey, appFirstInstallType_.ToString());
		if (onResetStorage != null)
		{
			foreach (ResetStorageHandler handler in onResetStorage.GetInvocationList())
			{
				// A handler of a destroyed component (its world was reset) is dropped.
				if (handler.Target is UnityEngine.Object && (UnityEngine.Object)handler.Target == null)
				{
					onResetStorage -= handler;
					continue;
				}
				handler(plist_, old);
			}
		}
		Save();
	}
}
