/*
 * Main menu screen: starts background music, hides unsupported buttons, toggles global mute and
 * hands off to the game-mode or more-games menus. On each show it can redirect straight to a named
 * menu stored in the profile after a game. On open it compares the build version with the latest
 * one listed in the patch data and offers an update dialog. Quit handling either resets
 * quitDialogOpen or quits the application.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu for logo, options, etc
/// </summary>
public class MenuMain : Menu
{
		public Dialog prefabDialog;
	
		public Image imageSoundOn;
		public Image imageSoundOff;
	
		public GameEngineMoreGamesMenu menuMoreGames;
		public MenuGameMode menuGameMode;
	
		private MenuManagerMainScene menuManager;

		public Background background;

		public Menu[] backToMenus;

		public Button buttonPlay;

		public Button buttonMoreGames;
		public Button buttonAudio;

		/// <summary>
		/// The first show skips background.ShowNormal and keeps the main background set up in
		/// Awake.
		/// </summary>
		private bool firstShow = true;

		public override void Awake ()
		{
				GameEngineSingleton<GameEngine>.Initialize ();
				GameEngineSingleton<GameEnginePatch>.Initialize ();

				base.Awake ();

				this.menuManager = GameObject.Find("MenuManager").GetComponent<MenuManagerMainScene>();

				GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic ();
				GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1.0f;

				background.backgroundMain.gameObject.SetActive (true);
				background.background.gameObject.SetActive (false);


				if (!GameEngine.buildConfiguration.moreGamesSupported || GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV ()) {
						this.buttonMoreGames.gameObject.SetActive (false);
				}
			
				if (!GameEngine.buildConfiguration.audioSettingSupported) {
						this.buttonAudio.gameObject.SetActive (false);
				}

		}

		public override void OnMenuShow ()
		{

				if (!firstShow) {
						background.ShowNormal ();
				}
				firstShow = false;

				base.OnMenuShow ();

				UpdateOptions ();

				PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;

				// Any value other than the empty string, null included, runs the search. The field
				// is set to null whether or not a menu matches, so each stored name redirects at
				// most once. On a match, the normal background is shown, the named menu opens and
				// this menu deactivates itself.
				if (playerProfile.returnToMenuAfterGame != string.Empty) {

						foreach (Menu menu in this.backToMenus) {
								if (menu.name == playerProfile.returnToMenuAfterGame) {
										playerProfile.returnToMenuAfterGame = null;

										this.background.backgroundMain.gameObject.SetActive (false);
										this.background.background.gameObject.SetActive (true);

										this.menuManager.ShowMenu (menu, true, -1f);

										this.gameObject.SetActive (false);
					
										return;
								}
						}

						playerProfile.returnToMenuAfterGame = null;
				}

		}

		public override void OnMenuClosed ()
		{
				base.OnMenuClosed ();

				background.ShowBlurred ();
		}

		public override void OnMenuOpen ()
		{
				base.OnMenuOpen ();


		}

		public bool quitDialogOpen;

		public override void OnMenuOpened ()
		{
				base.OnMenuOpened ();

				// Check to see if any updates is available.
				Version patchVersion = new Version(GameEngineSingleton<GameEnginePatch>.Instance.plist.getString("Global/LatestVersion_" + GameEngineSingleton<GameEngineDevice>.Instance.platformReadableName, GameEngine.buildConfiguration.gameVersion));
				Version currentVersion = new Version(GameEngine.buildConfiguration.gameVersion);
				

				// Only an older build shows the dialog, for example current 1.2 against listed
				// 1.3; equal or newer builds skip it.
				if (currentVersion.CompareTo(patchVersion) == -1) {
								var dialog = (Instantiate (this.prefabDialog.gameObject) as GameObject).GetComponent<Dialog> ();
				
								dialog.labelHeader.text = "检测到新版本";
								dialog.labelButtonLeft.text = "取消";
								dialog.labelButtonRight.text = "更新";
								dialog.labelTitle.text = "请下载最新版本";
								dialog.labelText.text = string.Empty;
								dialog.onRightButton = OnDownloadNewVersion;
								dialog.initialSelectedGameObject = dialog.panelButtonRight;
				
								// Tell the dialog the the left button will be a close button
								dialog.onCloseIsLeft = true;
				
								menuManager.PushMenu (dialog);
			 
				}

		}

		public void OnDownloadNewVersion ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);

				string url = GameEngine.buildConfiguration.appStoreURL;

				// With no store URL configured, the button does nothing beyond the click sound.
				if (url == null || url == string.Empty) {
						return;
				}

				// In editor we have to patch to make it a real store link
				if (Application.isEditor && url.Contains ("market://")) {
						// In the editor, a market scheme link is rewritten to an https store page.
						url = url.Replace ("market://", "https://play.google.com/store/apps/");
				}

				Application.OpenURL (GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink (url));

		}

		public void UpdateOptions ()
		{
				// Exactly one of the two icons is enabled, mirroring muteAllAudio.
				imageSoundOn.enabled = !GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
				imageSoundOff.enabled = GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
		}

		public void OnMoreGamesClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				menuManager.PushMenu (menuMoreGames);
		}

		public void OnAudioClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = !GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
				UpdateOptions ();

				// Muting also stops the music, and unmuting restarts it.
				if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio) {
						GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic ();
				} else {
						GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic ();
				}

		}

		public void OnPlayClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				menuManager.ShowMenu (menuGameMode, true, -1f);
		}

		public void LoadDemo ()
		{

		}

		public void OnBackClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		}

    public void OnAskQuit()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
				// Quitting is delegated to AndroidInteraction.Exit; quitDialogOpen is not changed
				// here.
				AndroidInteraction.Instance.Exit (true);
    }

		public void OnQuit ()
		{
				quitDialogOpen = false;
				Application.Quit ();
		}

		public void OnQuitCancel ()
		{
				quitDialogOpen = false;
		}
}
