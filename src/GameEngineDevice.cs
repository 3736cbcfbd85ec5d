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
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
				return "Mac";
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
				return "Windows";
			default:
				return "Linux";
			}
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
