/*
 * Drives the pre-match settings screen: difficulty, run-mode and match-length buttons, plus live
 * 3D previews of both selected teams' characters. Each option handler writes one value into the
 * PlayerProfile singleton and calls UpdateOptions to recolor the buttons. Awake records the format
 * and size of the left preview camera's render texture. OnMenuOpen builds four new render textures
 * from those values and wires the visible ones into the raw images. OnNextClicked or OnMenuClosed
 * frees them through DestroyRenderTextures. Chosen color indices live in the ChangeCharacterColor
 * components while the menu is open and are copied back to the profile only on Next.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class MenuGameSettings : Menu
{
		/// <summary>
		/// Highlight targets for difficulty levels 0 to 3 and for the run mode; UpdateOptions tints
		/// at most one image in each group with the active color.
		/// </summary>
		public Image imageEasy;
		public Image imageMedium;
		public Image imageHard;
		public Image imagePro;
		public Image imageAutomatic;
		public Image imageManual;

		/// <summary>
		/// Match-length buttons; UpdateOptions maps profile time index 0, 1, 2, 3, 4 to the 4, 6,
		/// 8, 16 and 2 images in that order, and OnMenuOpen shows the 2 image only in party mode.
		/// </summary>
		public Image imageMatchTime2;
		public Image imageMatchTime4;
		public Image imageMatchTime6;
		public Image imageMatchTime8;
		public Image imageMatchTime16;

		private MenuManagerMainScene menuManager;

		public Color colorInactiveSettingsButton;
		public Color colorActiveSettingsButton;
		
		/// <summary>
		/// Each side has a male and a female preview rig; OnMenuOpen activates one per side
		/// according to the team's isWoman flag.
		/// </summary>
		public GameObject characterPreviewLeft;
		public GameObject characterPreviewRight;

		public GameObject characterPreviewLeftGirl;
		public GameObject characterPreviewRightGirl;

		public GameEngineAnimatedCharacter animatedCharacterLeftGirl;
		public GameEngineAnimatedCharacter animatedCharacterLeft;

		public GameEngineAnimatedCharacter animatedCharacterRightGirl;
		public GameEngineAnimatedCharacter animatedCharacterRight;

		/// <summary>
		/// Recolor the active preview character; their character, teamDefinition and colorIndex are
		/// reassigned every time the menu opens.
		/// </summary>
		public ChangeCharacterColor changeColorLeft;
		public ChangeCharacterColor changeColorRight;

		/// <summary>
		/// Each camera renders one rig into its own render texture, which is recreated on every
		/// open.
		/// </summary>
		public Camera cameraCharacterPreviewLeft;
		public Camera cameraCharacterPreviewRight;
	
		public Camera cameraCharacterPreviewLeftGirl;
		public Camera cameraCharacterPreviewRightGirl;

		/// <summary>
		/// Each shows whichever of its side's two camera textures matches the active rig.
		/// </summary>
		public RawImage rawImageCharacterPreviewLeft;
		public RawImage rawImageCharacterPreviewRight;

		public Image imageLogoTeamLeft;
		public Image imageLogoTeamRight;

		public Transform panelLoading;

		/// <summary>
		/// Copied in Awake from the left camera's initial target texture and reused for all four
		/// textures OnMenuOpen creates, so every preview shares that format, depth and size.
		/// </summary>
		private RenderTextureFormat renderTextureFormat;
		private int renderTextureDepth;
		private int renderTextureWidth;
		private int renderTextureHeight;

		public Text labelConfigure;

		/// <summary>
		/// Next goes to menuGameModePartyMode in party mode, and to menuSelectSide for a Friendly
		/// game with two or more controllers.
		/// </summary>
		public Menu menuGameModePartyMode;
		public Menu menuSelectSide;

		public Button buttonNext;

		/// <summary>
		/// Run-mode setting row, hidden on builds without touch support.
		/// </summary>
		public Transform settingRunning;

		public override void Awake ()
		{
				base.Awake ();

				// Looked up by object name, so the scene must contain an object called MenuManager
				// that has a MenuManagerMainScene component.
				this.menuManager = GameObject.Find("MenuManager").GetComponent<MenuManagerMainScene>();

				// Save the textures parameters
				renderTextureFormat = this.cameraCharacterPreviewLeft.targetTexture.format;
				renderTextureDepth = this.cameraCharacterPreviewLeft.targetTexture.depth;
				renderTextureWidth = this.cameraCharacterPreviewLeft.targetTexture.width;
				renderTextureHeight = this.cameraCharacterPreviewLeft.targetTexture.height;

		}
	
		public override void OnMenuOpen ()
		{

				// Party mode shows the extra match-length option that UpdateOptions maps to time
				// index 4; other modes hide it.
				if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode) {

						this.labelConfigure.text = "设置派对模式";

						this.imageMatchTime2.gameObject.SetActive (true);

				} else {


						this.imageMatchTime2.gameObject.SetActive (false);

						this.labelConfigure.text = "设置";

				}

				this.panelLoading.gameObject.SetActive (false);

				if (!GameEngine.buildConfiguration.touchSupported) {
						this.settingRunning.gameObject.SetActive (false);
				}
		
				base.OnMenuOpen ();

				// Options are loaded per game mode before UpdateOptions, so the highlights reflect
				// the values stored for the selected mode.
				GameEngineSingleton<PlayerProfile>.Instance.LoadGameOptionsForCurrentGameMode ();

				UpdateOptions ();
		
				// Show / Hide character previews based on who is selected
				if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.isWoman) {
						this.characterPreviewLeftGirl.gameObject.SetActive(true);
						this.characterPreviewLeft.gameObject.SetActive(false);
						// The color component is pointed at the rig that is actually shown, so
						// later SetColor calls recolor the visible character.
						this.changeColorLeft.character = this.animatedCharacterLeftGirl;

				} else {
						this.characterPreviewLeftGirl.gameObject.SetActive(false);
						this.characterPreviewLeft.gameObject.SetActive(true);
						this.changeColorLeft.character = this.animatedCharacterLeft;
				}

				if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.isWoman) {
						this.characterPreviewRightGirl.gameObject.SetActive(true);
						this.characterPreviewRight.gameObject.SetActive(false);
						this.changeColorRight.character = this.animatedCharacterRightGirl;
				} else {
						this.characterPreviewRightGirl.gameObject.SetActive(false);
						this.characterPreviewRight.gameObject.SetActive(true);
						this.changeColorRight.character = this.animatedCharacterRight;
				}

				// Update the change color component with the right team
				changeColorLeft.teamDefinition = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1;
				changeColorRight.teamDefinition = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2;

				// Reset color to default by setting it to the first option
				changeColorLeft.SetColor(0);
				changeColorRight.SetColor(0);

				// Update the logos
				if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 == null || GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo == null) {
						imageLogoTeamLeft.gameObject.SetActive (false);
				} else {
						imageLogoTeamLeft.gameObject.SetActive (true);
						imageLogoTeamLeft.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
				}
		
				if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 == null || GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo == null) {
						imageLogoTeamRight.gameObject.SetActive (false);
				} else {
						imageLogoTeamRight.gameObject.SetActive (true);
						imageLogoTeamRight.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
				}
		
				// Create render textures
				cameraCharacterPreviewLeft.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
				// Create allocates the texture immediately rather than on first render.
				cameraCharacterPreviewLeft.targetTexture.Create();
		
				cameraCharacterPreviewRight.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
				cameraCharacterPreviewRight.targetTexture.Create();
		
				cameraCharacterPreviewLeftGirl.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
				cameraCharacterPreviewLeftGirl.targetTexture.Create();
		
				cameraCharacterPreviewRightGirl.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
				cameraCharacterPreviewRightGirl.targetTexture.Create();
		

				// Assign the textures to the raw images

				if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.isWoman) {
						// All four textures exist even though only one camera per side is active,
						// so each raw image takes the texture of the rig chosen above.
						rawImageCharacterPreviewLeft.texture = cameraCharacterPreviewLeftGirl.targetTexture;
				} else {
						rawImageCharacterPreviewLeft.texture = cameraCharacterPreviewLeft.targetTexture;
				}

				if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.isWoman) {
						rawImageCharacterPreviewRight.texture = cameraCharacterPreviewRightGirl.targetTexture;
				} else {
						rawImageCharacterPreviewRight.texture = cameraCharacterPreviewRight.targetTexture;
				}

				// If both sides are the same team with the same colors, give the opponent a different color
				if (changeColorLeft.teamDefinition == changeColorRight.teamDefinition && GameEngineSingleton<PlayerProfile>.Instance.teamColors[0] == GameEngineSingleton<PlayerProfile>.Instance.teamColors[1]) {
								// Example: both sides at index 0 moves the right side to 1, both
								// at 1 moves it to 0, and both at 2 moves it to 1. Only
								// teamColors[1] changes, and the change is written into the
								// profile itself.
								GameEngineSingleton<PlayerProfile>.Instance.teamColors[1] = GameEngineSingleton<PlayerProfile>.Instance.teamColors[1] == 1 ? 0 : 1;
				}
		
				// Update the color indices
				this.changeColorLeft.colorIndex = GameEngineSingleton<PlayerProfile>.Instance.teamColors[0];
				this.changeColorRight.colorIndex = GameEngineSingleton<PlayerProfile>.Instance.teamColors[1];

				// Update the character colors
				this.changeColorLeft.SetColor(GameEngineSingleton<PlayerProfile>.Instance.teamColors[0]);
				this.changeColorRight.SetColor(GameEngineSingleton<PlayerProfile>.Instance.teamColors[1]);

		}
	
		public override void OnMenuOpened ()
		{
				base.OnMenuOpened ();

				// Set the default button on the gamepad
				if (buttonNext.interactable) {
						// Focus moves only to an interactable Next button; otherwise the current
						// gamepad selection is left unchanged.
						GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
				}

		}

		/// <summary>
		/// Releases and destroys the four preview textures created in OnMenuOpen. The left camera's
		/// texture acts as the flag for all four. After the first call it is null, so later calls
		/// do nothing; both OnNextClicked and OnMenuClosed call this method.
		/// </summary>
		public void DestroyRenderTextures()
		{
				// Release the render textures
				if (this.cameraCharacterPreviewLeft.targetTexture != null) {

						RenderTexture textureLeft = cameraCharacterPreviewLeft.targetTexture;
						RenderTexture textureRight = cameraCharacterPreviewRight.targetTexture;

						RenderTexture textureLeftGirl = cameraCharacterPreviewLeftGirl.targetTexture;
						RenderTexture textureRightGirl = cameraCharacterPreviewRightGirl.targetTexture;


						// Cameras are detached before the textures are released, so no camera
						// still points at a freed texture.
						cameraCharacterPreviewLeft.targetTexture = null;
						cameraCharacterPreviewRight.targetTexture = null;
						cameraCharacterPreviewLeftGirl.targetTexture = null;
						cameraCharacterPreviewRightGirl.targetTexture = null;


						textureLeft.Release ();
						Destroy (textureLeft);
						textureRight.Release ();
						Destroy (textureRight);

						textureLeftGirl.Release ();
						Destroy (textureLeftGirl);
						textureRightGirl.Release ();
						Destroy (textureRightGirl);

						cameraCharacterPreviewLeft.targetTexture = null;
						cameraCharacterPreviewRight.targetTexture = null;
						cameraCharacterPreviewLeftGirl.targetTexture = null;
						cameraCharacterPreviewRightGirl.targetTexture = null;
				}
		}

		public override void OnMenuClosed ()
		{
				base.OnMenuClosed ();

				// Hide character previews
				this.characterPreviewLeft.gameObject.SetActive (false);
				this.characterPreviewRight.gameObject.SetActive (false);
				this.characterPreviewLeftGirl.gameObject.SetActive (false);
				this.characterPreviewRightGirl.gameObject.SetActive (false);

				// Textures are rebuilt on the next OnMenuOpen, so none are held while the menu is
				// closed.
				DestroyRenderTextures ();

		}

		/// <summary>
		/// Resets every option image to the inactive color, then tints the one that matches each
		/// profile value. A level outside 0-3 or a time outside 0-4 leaves that whole group
		/// inactive. Called on open and after each option handler changes the profile.
		/// </summary>
		public void UpdateOptions ()
		{
				imageEasy.color = colorInactiveSettingsButton;
				imageMedium.color = colorInactiveSettingsButton;
				imageHard.color = colorInactiveSettingsButton;
				imagePro.color = colorInactiveSettingsButton;
				imageAutomatic.color = colorInactiveSettingsButton;
				imageManual.color = colorInactiveSettingsButton;
				imageMatchTime4.color = colorInactiveSettingsButton;
				imageMatchTime6.color = colorInactiveSettingsButton;
				imageMatchTime8.color = colorInactiveSettingsButton;
				imageMatchTime16.color = colorInactiveSettingsButton;
				imageMatchTime2.color = colorInactiveSettingsButton;

				if (GameEngineSingleton<PlayerProfile>.Instance.autoRun) {
						imageAutomatic.color = colorActiveSettingsButton;
				} else {
						imageManual.color = colorActiveSettingsButton;
				}
		
				if (GameEngineSingleton<PlayerProfile>.Instance.level == 0) {
						imageEasy.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.level == 1) {
						imageMedium.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.level == 2) {
						imageHard.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.level == 3) {
						imagePro.color = colorActiveSettingsButton;
				}

				// The time index does not follow button order: 0-3 select the 4, 6, 8 and 16
				// images, and 4 selects the 2 image.
				if (GameEngineSingleton<PlayerProfile>.Instance.time == 0) {
						imageMatchTime4.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.time == 1) {
						imageMatchTime6.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.time == 2) {
						imageMatchTime8.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.time == 3) {
						imageMatchTime16.color = colorActiveSettingsButton;
				} else if (GameEngineSingleton<PlayerProfile>.Instance.time == 4) {
						imageMatchTime2.color = colorActiveSettingsButton;
				}

		}
	
		/// <summary>
		/// Hooked to the run-mode buttons. Like the two handlers below, it plays a click, writes
		/// one profile field and refreshes the highlights without saving; saving happens in
		/// OnNextClicked.
		/// </summary>
		public void OnRunningChanged (bool isAutomatic)
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				GameEngineSingleton<PlayerProfile>.Instance.autoRun = isAutomatic;
				UpdateOptions ();
		}

		public void OnDifficultyChanged (int difficulty)
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				GameEngineSingleton<PlayerProfile>.Instance.level = difficulty;
				UpdateOptions ();
		}

		public void OnMatchTimeChanged (int time)
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				GameEngineSingleton<PlayerProfile>.Instance.time = time;
				UpdateOptions ();
		}

		public void OnNextClicked ()
		{

				GameEngineSingleton<GameEngineAudio>.Instance.Click (true);

				// Save color

				GameEngineSingleton<PlayerProfile>.Instance.teamColors[0] = changeColorLeft.colorIndex;
				GameEngineSingleton<PlayerProfile>.Instance.teamColors[1] = changeColorRight.colorIndex;

				// Must follow the color copy above, so the saved options include the indices
				// chosen on screen.
				GameEngineSingleton<PlayerProfile>.Instance.SaveGameOptionsForCurrentGameMode ();

				// Destroy the render textures so they wont take memory if the app is backgrounded during loading
				DestroyRenderTextures ();

				// Party mode continues to its own setup menu. Otherwise the match is set up for
				// one player on Team1, with the other three slots NotSet.
				if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode) {

						menuManager.ShowMenu (menuGameModePartyMode, true, -1f);
				} else {
						// Start the game
						GameEngineSingleton<PlayerProfile>.Instance.players = 1;
						// Intially, we will check for the second person to press a button to be adding them
						GameEngineSingleton<PlayerProfile>.Instance.playersTeam [0] = Game.Team.Team1;
						GameEngineSingleton<PlayerProfile>.Instance.playersTeam [1] = Game.Team.NotSet;
						GameEngineSingleton<PlayerProfile>.Instance.playersTeam [2] = Game.Team.NotSet;
						GameEngineSingleton<PlayerProfile>.Instance.playersTeam [3] = Game.Team.NotSet;

						

						// A Friendly match with at least two connected controllers goes to side
						// selection first; any other case starts loading the game scene directly
						// from the current menu.
						if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Friendly && GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount() >= 2) {

								menuManager.ShowMenu(this.menuSelectSide, true, -1f);

						} else {
								menuManager.StartGame(menuManager.CurrentMenu);
						}
				}
		}

		public void OnBackClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				menuManager.BackMenu ();
		}

		public void OnOptionsClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		}
}
