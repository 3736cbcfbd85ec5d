using UnityEngine;

/// <summary>
/// What the game asks about the device it runs on. Here: a desktop machine without a TV
/// launcher and without a webcam.
/// </summary>
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
	/// <summary>
	/// Suffix of the patch key "Global/LatestVersion_&lt;name&gt;".
	/// </summary>
	public string platformReadableName
	{
		get
		{
			return Application.platform.ToString();
		}
	}

	public bool IsAndroidTV()
	{
		return false;
	}

	public bool HasWebCam()
	{
		return false;
	}
}
