using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A team of the game data: names, kit colours, strength and logo. Name, short name, the first kit
/// and the logo can be edited in the team editor: the edits are kept in storage under the team's
/// number (so they survive a restart) over the game data in TeamDefinitionData, and Revert()
/// drops them. The table fields are filled by the season sort.
/// </summary>
public class TeamDefinition : TeamDefinitionData {
	public int no;
	public bool isWoman;
	public int offense;
	public int defense;
	public Color colShirt2;
	public Color colPants2;
	public Color colSocks2;
	// Videos to watch before the team can be chosen (0: never locked).
	public int videosToWatch;

	// Season table of the season last sorted (SeasonManager.sortSeason / sortSeasonEM).
	[NonSerialized] public int games;
	[NonSerialized] public int won;
	[NonSerialized] public int lost;
	[NonSerialized] public int points;
	[NonSerialized] public int rankRelative;

	[NonSerialized] string loadedLogoPath;
	[NonSerialized] Sprite loadedLogo;

	GameEnginePropertyList Storage {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	// This team's edits; null when it has none (unless create is set).
	GameEnginePropertyList Edits(bool create) {
		GameEnginePropertyList edits = Storage.getPropertyList("Team." + no);
		if (edits == null && create) {
			edits = new GameEnginePropertyList();
			Storage.setPropertyList("Team." + no, edits);
		}
		return edits;
	}

	string GetText(string key, string gameData) {
		GameEnginePropertyList edits = Edits(false);
		return edits == null ? gameData : edits.getString(key, gameData);
	}

	// Colours are kept as "r;g;b;a".
	Color GetColor(string key, Color gameData) {
		string text = GetText(key, null);
		if (text == null) {
			return gameData;
		}
		string[] parts = text.Split(';');
		return new Color(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture),
			float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
	}

	void SetColor(string key, Color color) {
		Edits(true).setString(key, string.Join(";", new string[] {
			color.r.ToString("R", CultureInfo.InvariantCulture), color.g.ToString("R", CultureInfo.InvariantCulture),
			color.b.ToString("R", CultureInfo.InvariantCulture), color.a.ToString("R", CultureInfo.InvariantCulture) }));
	}

	public new string nameTeam {
		get { return GetText("nameTeam", base.nameTeam); }
		set { Edits(true).setString("nameTeam", value); }
	}

	public new string nameShort {
		get { return GetText("nameShort", base.nameShort); }
		set { Edits(true).setString("nameShort", value); }
	}

	public new Color colShirt1 {
		get { return GetColor("colShirt1", base.colShirt1); }
		set { SetColor("colShirt1", value); }
	}

	public new Color colPants1 {
		get { return GetColor("colPants1", base.colPants1); }
		set { SetColor("colPants1", value); }
	}

	public new Color colSocks1 {
		get { return GetColor("colSocks1", base.colSocks1); }
		set { SetColor("colSocks1", value); }
	}

	/// <summary>
	/// The sprite of the PNG given to SetSpritePath, else the game data's logo.
	/// </summary>
	public new Sprite logo {
		get {
			string path = GetText("logo", null);
			if (path == null) {
				return base.logo;
			}
			if (path != loadedLogoPath) {
				Texture2D texture = new WWW("file://" + path).texture;
				loadedLogo = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				loadedLogoPath = path;
			}
			return loadedLogo;
		}
	}

	public void SetSpritePath(string path) {
		Edits(true).setString("logo", path);
		// The same path may hold a new picture.
		loadedLogoPath = null;
	}

	/// <summary>
	/// Drops every edit, so name, short name, colours and logo are the game data's again.
	/// </summary>
	public void Revert() {
		Storage.setPropertyList("Team." + no, new GameEnginePropertyList());
		loadedLogoPath = null;
	}

	// The alternative kits: the colours of the first kit inverted, and those of the second kit
	// inverted.
	public void CalcAlternativeColor1(ref Color pants, ref Color shirt, ref Color socks) {
		pants = Invert(colPants1);
		shirt = Invert(colShirt1);
		socks = Invert(colSocks1);
	}

	public void CalcAlternativeColor2(ref Color pants, ref Color shirt, ref Color socks) {
		pants = Invert(colPants2);
		shirt = Invert(colShirt2);
		socks = Invert(colSocks2);
	}

	static Color Invert(Color color) {
		return new Color(1f - color.r, 1f - color.g, 1f - color.b, color.a);
	}

	// ---- video lock ----

	public int GetVideosToWatchLeft() {
		return Math.Max(0, videosToWatch - Storage.getInt("TeamVideosWatched." + no, 0));
	}

	public bool RequiresVideoWatchToUnlock(bool seasonMode, bool quickGameMode) {
		return (seasonMode || quickGameMode) && GetVideosToWatchLeft() > 0;
	}

	public void IncWatchedVideos() {
		Storage.addInt("TeamVideosWatched." + no, 1);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
