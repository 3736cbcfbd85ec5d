using UnityEngine;

/// <summary>
/// Patch values (e.g. "Global/LatestVersion_&lt;platform&gt;"). They start from the game data
/// Resources/PatchDefaults.plist; the code names no patch server, so nothing is downloaded.
/// </summary>
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
	public bool isDownloading;
	public bool hasDownloaded;

	GameEnginePropertyList plist_;

	public GameEnginePropertyList plist
	{
		get
		{
			if (plist_ == null)
			{
				plist_ = LoadDefaults("PatchDefaults");
			}
			return plist_;
		}
	}

	/// <summary>
	/// The property list of a game data file; empty when it can't be read.
	/// </summary>
	public static GameEnginePropertyList LoadDefaults(string resourceName)
	{
		GameEnginePropertyList list = new GameEnginePropertyList();
		TextAsset asset = Resources.Load<TextAsset>(resourceName);
		if (asset == null || !list.LoadFromBytes(asset.bytes))
		{
			Debug.LogWarning("GameEnginePatch: can't read " + resourceName);
		}
		return list;
	}
}
