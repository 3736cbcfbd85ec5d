/*
 * Builds the Loading scene's menus from code. Build creates the canvas, the inactive Templates
 * root, the manager and each menu, then runs one method per menu to link fields and wire buttons.
 * It then fills the remaining references with Engine.FillPlaceholders and adds the mode buttons
 * last. Menus and shared objects are kept in static fields so the other partial-class methods,
 * such as BuildSetup and BuildSeasonPanels, can reach them. Obj, Add, Label, Btn and BuildDialog
 * are public and are also used by the match scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;

// The Loading scene (the game's first scene) built in code: "MenuManager", the menus under "CanvasMenus" with their
// references and button handlers, the header, the row and dialog templates (under the inactive "Templates"), the
// cross-promotion canvases that AndroidInteraction finds by name, and blank placeholders for the rest. One method
// per menu; menus start hidden and the manager shows MenuMain.
public static partial class LoadingScene
{
	/// <summary>
	/// Static and overwritten on each Build, so they always point at the latest scene's objects.
	/// </summary>
	public static Transform canvas, templates;
	public static MenuManagerMainScene manager;
	public static MenuMain main;
	public static GameEngineMoreGamesMenu moreGames;
	public static MenuGameMode gameMode;
	public static MenuOptions options;
	public static MenuReward reward;
	public static MenuEditTeams editTeams;
	public static MenuGameSettings gameSettings;
	public static MenuSelectSide selectSide;
	public static MenuGameModeSeason season;
	public static MenuHeader header;
	public static Dialog dialog;
	static PlayerProfile profile;

	public static void Build()
	{
		// Read first because Mode, BuildModeButtons and BuildSetupPartyMode all go through
		// profile.
		profile = GameEngineSingleton<PlayerProfile>.Instance;
		// The menus' canvas and the Templates root are top-level; Templates is created inactive,
		// so every template under it stays inactive.
		canvas = Add<Canvas>("CanvasMenus", null).transform;
		templates = Obj("Templates", null, false).transform;
		manager = Add<MenuManagerMainScene>("MenuManager", null);
		// All menus exist before any per-menu method runs, because those methods link the menus to
		// one another.
		main = Menu<MenuMain>("MenuMain", "Main menu");
		moreGames = Menu<GameEngineMoreGamesMenu>("MenuMoreGames", "More games");
		gameMode = Menu<MenuGameMode>("MenuGameMode", "Game modes");
		options = Menu<MenuOptions>("MenuOptions", "Options");
		reward = Menu<MenuReward>("MenuReward", "Rewards");
		editTeams = Menu<MenuEditTeams>("MenuEditTeams", "Teams");
		gameSettings = Menu<MenuGameSettings>("MenuGameSettings", "Match settings");
		selectSide = Menu<MenuSelectSide>("MenuSelectSide", "Select side");
		season = Menu<MenuGameModeSeason>("MenuGameModeSeason", "Season");
		// The dialog template is built before BuildMain, BuildOptions, BuildHeader and BuildSeason
		// store it.
		dialog = BuildDialog<Dialog>(templates);
		BuildManager();
		BuildMain();
		BuildGameMode();
		BuildOptions();
		BuildReward();
		BuildHeader();
		BuildEditTeams();
		BuildGameSettings();
		BuildSelectSide();
		BuildSeason();
		// BuildSetup must follow BuildMain, since it extends main.backToMenus, and the per-menu
		// methods whose fields it reads.
		BuildSetup();
		BuildAndroid();
		// Only these three roots are filled; the background and header sit under the canvas, while
		// CanvasLoading and the cross-promotion objects are top-level and not passed.
		Engine.FillPlaceholders(canvas.gameObject);
		Engine.FillPlaceholders(templates.gameObject);
		Engine.FillPlaceholders(manager.gameObject);
		// Built after the canvas pass, so that pass never reaches the mode buttons.
		BuildModeButtons();
	}

	static void BuildManager()
	{
		manager.startMenu = main;
		// The loading canvas is a top-level, active object with a single label.
		manager.canvasLoading = Obj("CanvasLoading", null);
		Label("LabelLoading", manager.canvasLoading.transform, "Loading...");
		// Mode returns null when no definition has that name, since List.Find then gives the
		// default.
		manager.rewardItemQuickgame = Mode("GameModeQuickGame");
		manager.menuReward = reward;
	}

	static void BuildMain()
	{
		MenuMain m = main;
		m.gameObject.AddComponent<Canvas>();
		Obj("Logo", m.transform).AddComponent<MenuLogo>();
		// As the canvas's first child, the background is drawn behind every menu.
		Background background = Add<Background>("Background", canvas);
		background.transform.SetAsFirstSibling();
		background.backgroundMain = Add<Image>("BackgroundMain", background.transform);
		background.background = Add<Image>("BackgroundBlurred", background.transform);
		m.background = background;
		m.prefabDialog = dialog;
		m.menuMoreGames = moreGames;
		m.menuGameMode = gameMode;
		// BuildSetup later appends party mode to this array.
		m.backToMenus = new Menu[] { gameMode, editTeams, season };
		m.buttonPlay = Btn("ButtonPlay", m.transform, "Play", m.OnPlayClicked);
		m.initialSelectables.Add(m.buttonPlay);
		m.buttonMoreGames = Btn("ButtonMoreGames", m.transform, "More games", m.OnMoreGamesClicked);
		m.buttonAudio = Btn("ButtonAudio", m.transform, "Sound", m.OnAudioClicked);
		m.imageSoundOn = Add<Image>("ImageSoundOn", m.buttonAudio.transform);
		m.imageSoundOff = Add<Image>("ImageSoundOff", m.buttonAudio.transform);
		Btn("ButtonQuit", m.transform, "Quit", m.OnAskQuit);
		// The More games menu gets only its Back button, wired here.
		Btn("ButtonBack", moreGames.transform, "Back", moreGames.OnBackClicked);
	}

	static void BuildGameMode()
	{
		MenuGameMode m = gameMode;
		m.menuGameModeSeason = season;
		m.menuMain = main;
		m.panelGameModes = Obj("PanelGameModes", m.transform).transform;
		m.labelNoVideo = Label("LabelNoVideo", m.transform, "");
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
		Btn("ButtonOptions", m.transform, "Options", m.OnOptionsClicked);
	}

	// The mode buttons, built after the placeholders: their unset fields (menuToOpen, lockedByRewardItem, music)
	// mean none.
	static void BuildModeButtons()
	{
		// The mode buttons are created in this order: Tutorial, QuickGame, Friendly, Party,
		// Season, Skillgame, Graveyard, EditTeams, Reward. menuButtonGameModes keeps that order.
		MenuGameMode m = gameMode;
		List<MenuButtonGameMode> buttons = new List<MenuButtonGameMode>();
		var tutorial = ModeButton<MenuButtonGameModeTutorial>("Tutorial", null, buttons);
		tutorial.gameModeDefinition = Mode("GameModeTutorial");
		// Tutorial uses teams 0 and 1 and Graveyard teams 2 and 3, so the profile needs at least
		// four team definitions.
		tutorial.team1 = profile.teamDefinitions[0];
		tutorial.team2 = profile.teamDefinitions[1];
		tutorial.rewardQuickGame = Mode("GameModeQuickGame");
		// QuickGame, Friendly and Party share one button type; each is locked by, and plays, the
		// definition named "GameMode" plus its name, and each opens the team editor.
		foreach (string name in new[] { "QuickGame", "Friendly", "Party" }) {
			var quick = ModeButton<MenuButtonGameModeQuickGame>(name, Mode("GameMode" + name), buttons);
			quick.gameModeDefinition = Mode("GameMode" + name);
			quick.menuGameMode = editTeams;
			quick.disableIfLocked = true;
		}
		var seasonButton = ModeButton<MenuButtonGameModeSeason>("Season", Mode("GameModeSeason"), buttons);
		seasonButton.gameModeDefinition = Mode("GameModeSeason");
		seasonButton.menuGameModeSeason = season;
		seasonButton.disableIfLocked = true;
		Add<Finger>("Finger", seasonButton.transform);
		var skill = ModeButton<MenuButtonGameModeSkillgame>("Skillgame", Mode("GameModeSkillGame"), buttons);
		skill.gameModeDefinition = Mode("GameModeSkillGame");
		skill.disableIfLocked = true;
		var graveyard = ModeButton<MenuButtonGameModeGraveyard>("Graveyard", Mode("GameModeGraveyard"), buttons);
		graveyard.gameModeDefinition = Mode("GameModeGraveyard");
		graveyard.team1 = profile.teamDefinitions[2];
		graveyard.team2 = profile.teamDefinitions[3];
		graveyard.rewardQuickGame = Mode("GameModeQuickGame");
		// Graveyard hides itself when locked, while the others only disable.
		graveyard.hideIfLocked = true;
		var edit = ModeButton<MenuButtonGameModeEditTeams>("EditTeams", Mode("GameModeEditTeams"), buttons);
		edit.gameModeDefinition = Mode("GameModeEditTeams");
		edit.rewardItemQuickGame = Mode("GameModeQuickGame");
		edit.menuToOpen = editTeams;
		edit.labelScrollText = Label("LabelScrollText", edit.transform, "");
		// Tutorial and Reward are built with no locking item.
		var rewards = ModeButton<MenuButtonGameModeReward>("Reward", null, buttons);
		rewards.rewardItemQuickGame = Mode("GameModeQuickGame");
		rewards.menuToOpen = reward;
		rewards.labelScrollText = Label("LabelScrollText", rewards.transform, "");
		m.menuButtonGameModes = buttons.ToArray();
	}

	// A mode button "MenuButtonGameMode<name>" (it wires its own click in Start).
	static T ModeButton<T>(string name, RewardItem lockedBy, List<MenuButtonGameMode> buttons) where T : MenuButtonGameMode
	{
		// Each button sits under panelGameModes with a Button, a CanvasGroup and a child label
		// showing its short name.
		T button = Add<T>("MenuButtonGameMode" + name, gameMode.panelGameModes);
		button.gameObject.AddComponent<Button>();
		button.gameObject.AddComponent<CanvasGroup>();
		Label("Label", button.transform, name);
		button.lockedByRewardItem = lockedBy;
		buttons.Add(button);
		return button;
	}

	static void BuildOptions()
	{
		MenuOptions m = options;
		m.colorInactiveSettingsButton = new Color(0.5f, 0.5f, 0.5f, 1);
		m.colorActiveSettingsButton = new Color(1, 1, 1, 1);
		m.prefabDialog = dialog;
		m.imageSoundOn = Btn("ButtonSoundOn", m.transform, "Sound on", () => m.OnAudioChanged(false)).image;
		m.imageSoundOff = Btn("ButtonSoundOff", m.transform, "Sound off", () => m.OnAudioChanged(true)).image;
		// Quality indices run 0 to 2 from Low to High.
		m.imageQualityLow = Btn("ButtonQualityLow", m.transform, "Low", () => m.OnQualityChanged(0)).image;
		m.imageQualityMedium = Btn("ButtonQualityMedium", m.transform, "Medium", () => m.OnQualityChanged(1)).image;
		m.imageQualityHigh = Btn("ButtonQualityHigh", m.transform, "High", () => m.OnQualityChanged(2)).image;
		// The restore-purchases panel is the button's own transform.
		m.panelRestorePurchases = Btn("PanelRestorePurchases", m.transform, "Restore purchases", m.OnRestorePurchases).transform;
		Btn("ButtonResetGameProgress", m.transform, "Reset game progress", m.ResetGameProgress);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
	}

	static void BuildReward()
	{
		MenuReward m = reward;
		m.menuGameModeSelect = gameMode;
		// The same component fills both scrollView and scrollRect.
		GameEngineScrollView scroll = Add<GameEngineScrollView>("ScrollView", m.transform);
		scroll.content = Add<RectTransform>("RewardContent", scroll.transform);
		scroll.gameObject.AddComponent<ScrollRectController>().speed = 1;
		m.scrollView = scroll;
		m.scrollRect = scroll;
		m.noVideoText = Label("NoVideoText", m.transform, "No video available").gameObject;
		m.noVideoText.SetActive(false);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
		// Simulate receives the GamesPlayed condition as an int; the reset button passes -1.
		Btn("ButtonSimulate", m.transform, "Simulate", () => m.Simulate((int)RewardConditionType.GamesPlayed));
		Btn("ButtonSimulateReset", m.transform, "Simulate reset", () => m.Simulate(-1));
		m.prefabNodeRewardItem = BuildRewardNode();
	}

	static NodeRewardItem BuildRewardNode()
	{
		// The reward node template lives under the inactive templates root.
		NodeRewardItem n = Add<NodeRewardItem>("NodeRewardItem", templates);
		n.rewardMenu = reward;
		n.gameObject.AddComponent<Image>();
		n.labelName = Label("LabelName", n.transform, "");
		n.labelDescription = Label("LabelDescription", n.transform, "");
		n.labelUnlock = Label("LabelUnlock", n.transform, "");
		n.imagePreview = Add<Image>("ImagePreview", n.transform);
		n.imageProgressFrame = Add<Image>("ImageProgressFrame", n.transform);
		n.imageProgressFrame.gameObject.AddComponent<CanvasGroup>();
		n.imageProgressBar = Add<Image>("ImageProgressBar", n.imageProgressFrame.transform);
		n.buttonWatchVideo = Btn("ButtonWatchVideo", n.transform, "Watch video", n.OnVideoWatchClicked);
		n.labelVideosLeft = Label("LabelVideosLeft", n.buttonWatchVideo.transform, "");
		n.buttonRewardOnOffState = Btn("ButtonRewardOnOff", n.transform, "On/off", n.OnActivateClicked);
		// Built with no label and no handler.
		n.buttonForFocusNavigation = Btn("ButtonFocus", n.transform, null, null);
		n.buttonLikeFacebook = Btn("ButtonLikeFacebook", n.transform, "Like", n.OnLikeFacebook);
		n.buttonLikeTwitter = Btn("ButtonLikeTwitter", n.transform, "Follow", n.OnLikeTwitter);
		n.buttonRate = Btn("ButtonRate", n.transform, "Rate", n.OnRateApp);
		// The six action buttons, in the order they were created.
		n.actionButtons = new[] { n.buttonWatchVideo, n.buttonRewardOnOffState, n.buttonForFocusNavigation, n.buttonLikeFacebook, n.buttonLikeTwitter, n.buttonRate };
		return n;
	}

	static void BuildHeader()
	{
		// The header is added straight under the canvas, not through Menu, so it stays active and
		// gets no title.
		MenuHeader h = header = Add<MenuHeader>("MenuHeader", canvas);
		h.gameObject.AddComponent<GameEngineBannerAffectedArea>();
		h.menuOptions = options;
		h.prefabDialog = dialog;
		h.m_GoButtonAnimation = new AnimationCurve();
		Btn("ButtonOptions", h.transform, "Options", h.OnMenuOptions);
		h.buttonNoAds = Btn("ButtonNoAds", h.transform, "No ads", h.OnNoAdsClicked);
		h.buttonLeaderboards = Btn("ButtonLeaderboards", h.transform, "Leaderboards", h.OnGameCenterClicked);
		h.giftButton = Btn("ButtonGift", h.transform, "Gift", h.OnGiftClicked);
		Btn("ButtonCrossPromotion", h.transform, "More", h.ShowDalbetra_push);
	}

	static void BuildEditTeams()
	{
		MenuEditTeams m = editTeams;
		m.menuGameModeSelect = gameMode;
		m.menuGameSettings = gameSettings;
		// The logo texture is the very RenderTexture that the preview camera renders into.
		m.cameraCharacterPreview = PreviewCamera("CameraCharacterPreview", m.transform);
		m.renderedLogoTexture = m.cameraCharacterPreview.targetTexture;
		m.photoRecorder = Add<PhotoRecorder>("PhotoRecorder", m.transform);
		m.prefabPanelSeasonNode = Template<PanelSeasonSmallPreviewNode>();
		m.prefabPanelSeasonNode.gameObject.AddComponent<Button>();
		m.prefabPanelEditTeamNode = Template<PanelEditTeamNode>();
		m.buttonNext = Btn("ButtonNext", m.transform, "Next", m.OnNextClicked);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
	}

	static void BuildGameSettings()
	{
		MenuGameSettings m = gameSettings;
		m.menuSelectSide = selectSide;
		// Each of the four preview cameras gets its own RenderTexture.
		m.cameraCharacterPreviewLeft = PreviewCamera("CameraCharacterPreviewLeft", m.transform);
		m.cameraCharacterPreviewRight = PreviewCamera("CameraCharacterPreviewRight", m.transform);
		m.cameraCharacterPreviewLeftGirl = PreviewCamera("CameraCharacterPreviewLeftGirl", m.transform);
		m.cameraCharacterPreviewRightGirl = PreviewCamera("CameraCharacterPreviewRightGirl", m.transform);
		m.buttonNext = Btn("ButtonNext", m.transform, "Next", m.OnNextClicked);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
	}

	static void BuildSelectSide()
	{
		MenuSelectSide m = selectSide;
		m.buttonNext = Btn("ButtonNext", m.transform, "Next", m.OnNextClicked);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
	}

	static void BuildSeason()
	{
		MenuGameModeSeason m = season;
		m.menuGameModeSelect = gameMode;
		m.menuGameSettings = gameSettings;
		m.prefabDialog = dialog;
		m.prefabSeasonNode = Template<PanelSeasonNode>();
		m.prefabTeamNode = Template<PanelTeamNode>();
		m.prefabRoundTableEntry = Template<PanelRoundTableEntry>();
		m.buttonNext = Btn("ButtonNext", m.transform, "Next", m.OnNextClicked);
		Btn("ButtonBack", m.transform, "Back", m.OnBackClicked);
		BuildSeasonPanels();
	}

	// The "Canvsa" canvas and the cross-promotion view (AndroidInteraction finds "Canvas", "Image", "Content" with
	// "Itemone".."Itemthree" and "ContentButton" by name). The view is kept across scene loads, so a reload of this
	// scene does not build it again.
	static void BuildAndroid()
	{
		// "Canvsa" is created on every build, before the check for an existing view.
		Obj("Canvsa", null).AddComponent<Canvas>();
		if (Object.FindObjectOfType<AndroidInteraction>() != null) {
			return;
		}
		AndroidInteraction android = Add<AndroidInteraction>("AndroidInteraction", null);
		// The view's canvas is a top-level object named "Canvas".
		GameObject push = Obj("Canvas", null);
		push.AddComponent<Canvas>();
		android.ButtonCanvas_x = push;
		android.ButtonCanvas = Obj("ButtonCanvas", push.transform);
		Transform view = android.ButtonCanvas.transform;
		Add<Image>("Image", view);
		Transform content = Add<GridLayoutGroup>("Content", view).transform;
		foreach (string item in new[] { "Itemone", "Itemtwo", "Itemthree" }) {
			Obj(item, content);
		}
		Obj("ContentButton", view);
		Btn("ButtonClose", view, "Close", android.Showdalbetrapush);
	}

	// A dialog prefab that menus instantiate and push (also the Game scene's).
	public static T BuildDialog<T>(Transform parent) where T : Dialog
	{
		// The dialog object is named after its type, for example "Dialog" or "DialogTutor".
		T d = Add<T>(typeof(T).Name, parent);
		d.gameObject.AddComponent<CanvasGroup>();
		d.labelHeader = Label("LabelHeader", d.transform, "");
		d.labelTitle = Label("LabelTitle", d.transform, "");
		d.labelText = Label("LabelText", d.transform, "");
		// The side buttons get no "Label" child from Btn; their text labels are added below under
		// their own names.
		Button left = Btn("PanelButtonLeft", d.transform, null, d.OnLeftClicked);
		Button right = Btn("PanelButtonRight", d.transform, null, d.OnRightClicked);
		d.labelButtonLeft = Label("LabelButtonLeft", left.transform, "");
		d.labelButtonRight = Label("LabelButtonRight", right.transform, "");
		d.panelButtonLeft = left.gameObject;
		d.panelButtonRight = right.gameObject;
		Btn("ButtonClose", d.transform, null, d.OnCloseClicked);
		return d;
	}

	// A row/node prefab: an image named after its class under the inactive templates (placeholders fill the rest).
	static T Template<T>() where T : Component
	{
		// The root carries an Image with T added to it, named after T and placed under the
		// inactive templates.
		return Add<Image>(typeof(T).Name, templates).gameObject.AddComponent<T>();
	}

	static Camera PreviewCamera(string name, Transform parent)
	{
		Camera camera = Add<Camera>(name, parent);
		// 256 x 256 pixels, a 24-bit depth buffer, ARGB32 colour.
		camera.targetTexture = new RenderTexture(256, 256, 24, RenderTextureFormat.ARGB32);
		return camera;
	}

	static GameModeDefinition Mode(string name)
	{
		// Linear search returning the first definition with that name, or null.
		return profile.gameModeDefinitions.Find(m => m.name == name);
	}

	// A hidden menu "name" under the menus' canvas, with its title.
	static T Menu<T>(string name, string title) where T : GameEngineMenu
	{
		// The menu is deactivated only after its CanvasGroup and title label are added.
		T menu = Add<T>(name, canvas);
		menu.gameObject.AddComponent<CanvasGroup>();
		Label("LabelTitle", menu.transform, title);
		menu.gameObject.SetActive(false);
		return menu;
	}

	/// <summary>
	/// Only parented objects get a RectTransform; top-level ones keep a plain Transform. Passing
	/// active false creates the object inactive.
	/// </summary>
	public static GameObject Obj(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.AddComponent<RectTransform>();
			go.transform.SetParent(parent, false);
		}
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	public static Text Label(string name, Transform parent, string text)
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	// A button with an image, an optional label and an optional click handler.
	public static Button Btn(string name, Transform parent, string label, UnityAction onClick)
	{
		// The root holds an Image and a Button. A "Label" child is made only for non-null text,
		// and a listener only for a non-null handler.
		Button button = Add<Image>(name, parent).gameObject.AddComponent<Button>();
		if (label != null) {
			Label("Label", button.transform, label);
		}
		if (onClick != null) {
			button.onClick.AddListener(onClick);
		}
		return button;
	}
}
