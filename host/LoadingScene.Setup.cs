/*
 * Fills in the match setup menus that LoadingScene.Build has already created: the team editor, the
 * match settings, the side selection and the new party-mode menu. It reads the shared static
 * fields (editTeams, gameSettings, selectSide, main, profile), so it has to run after Build's
 * per-menu methods. The last step appends party mode to the main menu's return list. Text fields
 * and sliders are wired through ControlInput, whose Set writes the value and then runs the stored
 * handler.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The match setup part of the Loading scene: the team editor's season and team pages, name fields, kit sliders and
// preview character; the match settings' option buttons, kit pickers and previews; the side selection's four
// player markers; the party-mode menu, and the main menu's way back to it after a match.
public static partial class LoadingScene
{
	/// <summary>
	/// Assigned first in BuildSetup because BuildSetupGameSettings and BuildSetupPartyMode both
	/// read it.
	/// </summary>
	public static MenuGameModePartyMode partyMode;

	// Called by Build once the menus exist, before the placeholders are filled.
	public static void BuildSetup()
	{
		partyMode = Menu<MenuGameModePartyMode>("MenuGameModePartyMode", "Party");
		BuildSetupEditTeams();
		BuildSetupGameSettings();
		BuildSetupSelectSide();
		BuildSetupPartyMode();
		// The array from BuildMain (gameMode, editTeams, season) is copied into a list, extended
		// with partyMode and turned back into an array, leaving four entries with party mode last.
		main.backToMenus = new List<Menu>(main.backToMenus) { partyMode }.ToArray();
	}

	static void BuildSetupEditTeams()
	{
		MenuEditTeams m = editTeams;
		m.storageKey = "EditTeams";
		m.scrollViewSeasonsLeft = Add<GameEngineSnapScrollView>("ScrollViewSeasons", m.transform);
		// The chained assignment makes the same Transform both the pager's content and
		// panelSeasonNodesLeft.
		m.panelSeasonNodesLeft = m.scrollViewSeasonsLeft.content = Obj("PanelSeasonNodes", m.scrollViewSeasonsLeft.transform).transform;
		// The season arrows go through SelectSeasonLeft with -1 and +1, while the team arrows call
		// the pager's PreviousPage and NextPage directly.
		Btn("ButtonSeasonPrevious", m.transform, "<", () => m.SelectSeasonLeft(-1));
		Btn("ButtonSeasonNext", m.transform, ">", () => m.SelectSeasonLeft(1));
		m.scrollViewTeamsLeft = Add<GameEngineSnapScrollView>("ScrollViewTeams", m.transform);
		m.panelTeamNodesLeft = m.scrollViewTeamsLeft.content = Obj("PanelTeamNodes", m.scrollViewTeamsLeft.transform).transform;
		Btn("ButtonTeamPrevious", m.transform, "<", m.scrollViewTeamsLeft.PreviousPage);
		Btn("ButtonTeamNext", m.transform, ">", m.scrollViewTeamsLeft.NextPage);
		m.characterPreview = Obj("CharacterPreview", m.transform);
		m.animatedCharacter = PreviewCharacter("AnimatedCharacter", m.characterPreview.transform);
		m.panelDetail = Add<RectTransform>("PanelDetail", m.transform);
		m.imageDetailedLogo = Add<Image>("ImageDetailedLogo", m.panelDetail);
		// Name edits and colour changes reach the menu only through the ControlInput handlers
		// stored here.
		m.inputTeamName = TextField("InputTeamName", m.panelDetail, m.OnTeamNameEdited);
		m.inputTeamShort = TextField("InputTeamShort", m.panelDetail, m.OnTeamShortNameEdited);
		m.sliderShirtColor = ColorSlider("SliderShirtColor", m.panelDetail, m.OnShirtColorChanged);
		m.sliderPantsColor = ColorSlider("SliderPantsColor", m.panelDetail, m.OnPantsColorChanged);
		m.sliderSocksColor = ColorSlider("SliderSocksColor", m.panelDetail, m.OnSocksColorChanged);
		Btn("ButtonChangeLogo", m.panelDetail, "Change logo", m.OnChangeLogoClicked);
		Btn("ButtonRevert", m.panelDetail, "Revert", m.OnRevert);
		m.panelPhoto = Add<RectTransform>("PanelPhoto", m.transform);
		Btn("ButtonPhoto", m.panelPhoto, "Take photo", m.OnPhotoClicked);
		m.panelNoCam = Add<RectTransform>("PanelNoCam", m.transform);
		Label("LabelNoCam", m.panelNoCam, "No camera");
		Btn("ButtonHome", m.transform, "Home", m.OnHomeClicked);
	}

	static void BuildSetupGameSettings()
	{
		MenuGameSettings m = gameSettings;
		m.menuGameModePartyMode = partyMode;
		// Option buttons are tinted grey at half brightness when inactive and white when active.
		m.colorInactiveSettingsButton = new Color(0.5f, 0.5f, 0.5f, 1);
		m.colorActiveSettingsButton = new Color(1, 1, 1, 1);
		m.labelConfigure = Label("LabelConfigure", m.transform, "");
		// Difficulty indices run 0 to 3 from Easy to Pro.
		m.imageEasy = Btn("ButtonEasy", m.transform, "Easy", () => m.OnDifficultyChanged(0)).image;
		m.imageMedium = Btn("ButtonMedium", m.transform, "Medium", () => m.OnDifficultyChanged(1)).image;
		m.imageHard = Btn("ButtonHard", m.transform, "Hard", () => m.OnDifficultyChanged(2)).image;
		m.imagePro = Btn("ButtonPro", m.transform, "Pro", () => m.OnDifficultyChanged(3)).image;
		// The match time indices do not follow the button order: 2 min passes 4, then 4, 6, 8 and
		// 16 min pass 0, 1, 2 and 3. A new button needs its own index, not its position.
		m.imageMatchTime2 = Btn("ButtonMatchTime2", m.transform, "2 min", () => m.OnMatchTimeChanged(4)).image;
		m.imageMatchTime4 = Btn("ButtonMatchTime4", m.transform, "4 min", () => m.OnMatchTimeChanged(0)).image;
		m.imageMatchTime6 = Btn("ButtonMatchTime6", m.transform, "6 min", () => m.OnMatchTimeChanged(1)).image;
		m.imageMatchTime8 = Btn("ButtonMatchTime8", m.transform, "8 min", () => m.OnMatchTimeChanged(2)).image;
		m.imageMatchTime16 = Btn("ButtonMatchTime16", m.transform, "16 min", () => m.OnMatchTimeChanged(3)).image;
		m.settingRunning = Obj("SettingRunning", m.transform).transform;
		// Both running buttons sit under SettingRunning rather than directly under the menu.
		m.imageAutomatic = Btn("ButtonAutomatic", m.settingRunning, "Automatic", () => m.OnRunningChanged(true)).image;
		m.imageManual = Btn("ButtonManual", m.settingRunning, "Manual", () => m.OnRunningChanged(false)).image;
		// Four preview roots, each holding one preview character; the matching four preview
		// cameras are created in BuildGameSettings.
		m.characterPreviewLeft = Obj("CharacterPreviewLeft", m.transform);
		m.animatedCharacterLeft = PreviewCharacter("AnimatedCharacterLeft", m.characterPreviewLeft.transform);
		m.characterPreviewLeftGirl = Obj("CharacterPreviewLeftGirl", m.transform);
		m.animatedCharacterLeftGirl = PreviewCharacter("AnimatedCharacterLeftGirl", m.characterPreviewLeftGirl.transform);
		m.characterPreviewRight = Obj("CharacterPreviewRight", m.transform);
		m.animatedCharacterRight = PreviewCharacter("AnimatedCharacterRight", m.characterPreviewRight.transform);
		m.characterPreviewRightGirl = Obj("CharacterPreviewRightGirl", m.transform);
		m.animatedCharacterRightGirl = PreviewCharacter("AnimatedCharacterRightGirl", m.characterPreviewRightGirl.transform);
		m.changeColorLeft = KitPicker("ChangeColorLeft", m.transform);
		m.changeColorRight = KitPicker("ChangeColorRight", m.transform);
	}

	static void BuildSetupSelectSide()
	{
		MenuSelectSide m = selectSide;
		// Four side-selection markers with playerIndex 0 to 3. Each marker's three images hold a
		// child named "Label" that reads "P1 left" and so on.
		m.players = new PlayerControllerSelect[4];
		for (int i = 0; i < m.players.Length; i++) {
			PlayerControllerSelect player = Add<PlayerControllerSelect>("PlayerControllerSelect" + (i + 1), m.transform);
			player.playerIndex = i;
			player.imageLeft = Add<Image>("ImageLeft", player.transform);
			Label("Label", player.imageLeft.transform, "P" + (i + 1) + " left");
			player.imageCenter = Add<Image>("ImageCenter", player.transform);
			Label("Label", player.imageCenter.transform, "P" + (i + 1) + " centre");
			player.imageRight = Add<Image>("ImageRight", player.transform);
			Label("Label", player.imageRight.transform, "P" + (i + 1) + " right");
			m.players[i] = player;
		}
		m.labelWaiting = Label("LabelWaiting", m.transform, "Waiting for players");
	}

	static void BuildSetupPartyMode()
	{
		MenuGameModePartyMode m = partyMode;
		// Both arrays and the rows are sized from the profile's party players, one row per entry.
		int count = profile.partyPlayers.Length;
		m.inputPlayerNames = new InputField[count];
		m.labelPlayers = new Text[count];
		for (int i = 0; i < count; i++) {
			// The lambdas capture this per-iteration copy. Capturing i would leave every handler
			// reading the loop's final value, count.
			int index = i;
			Transform row = Obj("RowPartyPlayer" + (i + 1), m.transform).transform;
			m.labelPlayers[i] = Label("LabelPlayer", row, "");
			m.inputPlayerNames[i] = TextField("InputPartyPlayerName" + (i + 1), row, () => m.OnPlayerNameEdited(index));
			Btn("ButtonPartyPlayerEnabled" + (i + 1), row, "On/off", () => m.OnPlayerEnabledClicked(index));
		}
		m.labelNextPlayer = Label("LabelNextPlayer", m.transform, "");
		m.buttonStart = Btn("ButtonStart", m.transform, "Start", m.OnStartClicked);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
	}

	// A preview model: the coloured parts the colorizer finds by name, without ragdoll parts.
	static GameEngineAnimatedCharacter PreviewCharacter(string name, Transform parent)
	{
		GameEngineAnimatedCharacter character = Add<GameEngineAnimatedCharacter>(name, parent);
		character.gameObject.AddComponent<GameEngineAnimatedCharacterMeshUVColorizer>();
		character.ragdollBodyParts = new Rigidbody[0];
		foreach (string part in new[] { "Pants", "Socks", "Shirt", "Headband" }) {
			Add<MeshRenderer>(part, character.transform);
		}
		return character;
	}

	// The swipe area of a kit with its four page dots and the previous/next buttons.
	static ChangeCharacterColor KitPicker(string name, Transform parent)
	{
		// The picker's root is an Image carrying ChangeCharacterColor. Its indicators get exactly
		// four dots, Dot1 to Dot4, and its arrows call the picker's PrevColor and NextColor.
		ChangeCharacterColor picker = Add<Image>(name, parent).gameObject.AddComponent<ChangeCharacterColor>();
		picker.scrollIndicators = Add<GameEngineScrollIndicators>("ScrollIndicators", picker.transform);
		picker.scrollIndicators.dots = new Image[4];
		for (int i = 0; i < 4; i++) {
			picker.scrollIndicators.dots[i] = Add<Image>("Dot" + (i + 1), picker.scrollIndicators.transform);
		}
		Btn("ButtonKitPrevious", picker.transform, "<", picker.PrevColor);
		Btn("ButtonKitNext", picker.transform, ">", picker.NextColor);
		return picker;
	}

	/// <summary>
	/// The field's root is an Image; the edit handler is stored on ControlInput, not on the
	/// InputField's own events.
	/// </summary>
	static InputField TextField(string name, Transform parent, UnityAction edited)
	{
		InputField field = Add<Image>(name, parent).gameObject.AddComponent<InputField>();
		field.gameObject.AddComponent<ControlInput>().changed = edited;
		return field;
	}

	static Slider ColorSlider(string name, Transform parent, UnityAction changed)
	{
		Slider slider = Add<Slider>(name, parent);
		slider.gameObject.AddComponent<ControlInput>().changed = changed;
		return slider;
	}
}

// The player's typing into a text field or drag of a slider (host line "<control> Set <value>"): the control takes
// the value, then the handler that the scene wires to the end of the edit or the change of the value runs.
public class ControlInput : MonoBehaviour
{
	/// <summary>
	/// Set calls this without checking for null; every ControlInput built in these files gets one.
	/// </summary>
	public UnityAction changed;

	/// <summary>
	/// An InputField on the object takes priority; otherwise the Slider is used. The slider text is
	/// parsed with the invariant culture, so "0.75" gives 0.75 on any locale. The handler runs only
	/// after the new value is in place.
	/// </summary>
	public void Set(string value)
	{
		InputField field = GetComponent<InputField>();
		if (field != null) {
			field.text = value;
		} else {
			GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
		}
		changed();
	}
}
