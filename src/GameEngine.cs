using System;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The engine singleton: the build configuration from the game data, the current location name,
/// the screen-change event, store links and the rating request.
/// </summary>
public class GameEngine : GameEngineSingleton<GameEngine>
{
	// The rating request opens the store after this many stats screens, once.
	const int kStatsScreensBeforeRating = 5;

	static GameEngineBuildConfiguration buildConfiguration_;

	public static event Action screenPropertiesChanged;

	public string location;

	int screenWidth;
	int screenHeight;

	public static GameEngineBuildConfiguration buildConfiguration
	{
		get
		{
			if (buildConfiguration_ == null)
			{
				TextAsset asset = Resources.Load<TextAsset>("BuildConfiguration");
				buildConfiguration_ = JsonSerializer.Deserialize<GameEngineBuildConfiguration>(asset.text, new JsonSerializerOptions { IncludeFields = true });
			}
			return buildConfiguration_;
		}
	}

	void Start()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}

	// Banner areas lay themselves out again when the screen size changes.
	void Update()
	{
		if (Screen.width != screenWidth || Screen.height != screenHeight)
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			if (screenPropertiesChanged != null)
			{
				screenPropertiesChanged();
			}
		}
	}

	/// <summary>
	/// Adds the build's affiliate token to App Store links; other links are returned as they are.
	/// </summary>
	public string MakeAffiliateLink(string url)
	{
		string token = buildConfiguration.affiliateToken;
		if (string.IsNullOrEmpty(token) || !(url.Contains("itunes.apple.com") || url.Contains("apps.apple.com")))
		{
			return url;
		}
		return url + (url.Contains("?") ? "&" : "?") + "at=" + token;
	}

	/// <summary>
	/// Counts the stats screens shown and opens the store page to rate the game after the fifth,
	/// or at once when forced; the store is opened only once.
	/// </summary>
	public void AskToRateApp(bool force)
	{
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		if (plist.getBool("RateApp.Asked", false))
		{
			return;
		}
		int count = plist.getInt("RateApp.Count", 0) + 1;
		plist.setInt("RateApp.Count", count);
		string url = buildConfiguration.appStoreURL;
		if ((!force && count < kStatsScreensBeforeRating) || string.IsNullOrEmpty(url))
		{
			return;
		}
		plist.setBool("RateApp.Asked", true);
		Application.OpenURL(MakeAffiliateLink(url));
	}
}
