using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.UI;

/// <summary>
/// Options screen. It highlights the current sound and quality choices and passes clicks on to the
/// audio, quality and cloud storage engines.
/// </summary>
public class MenuOptions : Menu {
    public Image imageQualityLow, imageQualityMedium, imageQualityHigh;
    public Image imageSoundOn, imageSoundOff;
    MenuManager menuManager;
    public Color colorInactiveSettingsButton;
    public Color colorActiveSettingsButton;
	public Transform panelRestorePurchases;
	public Dialog prefabDialog;

	/// <summary>
	/// Native entry point bound by the platform build. Calling it where no such symbol is linked
	/// throws at runtime.
	/// </summary>
	[DllImport("__Internal")]
	static extern int _Restore();

    /// <summary>
    /// Use this for initialization. Good for initializing objects before the game starts.
    /// </summary>
    public override void Awake() {
        base.Awake();

        // Found by name, so the scene must contain an object called "MenuManager" with a
        // MenuManager component, or Awake throws.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
    }

    /// <summary>
    /// Raises the menu open event. Good to precreate dynamic objects.
    /// </summary>
    public override void OnMenuOpen() {
        base.OnMenuOpen();

        UpdateOptions();
        if (!GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps() || GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/RemoveAdsInAppDisabled", false)) {
            panelRestorePurchases.gameObject.SetActive(false);
        } else {
            panelRestorePurchases.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Raises the menu closed event. Good to destroy objects to free memory.
    /// </summary>
    public override void OnMenuClosed() {
        base.OnMenuClosed();
    }

    /// <summary>
    /// Updates the quality and audio selection.
    /// </summary>
    public void UpdateOptions() {
        // Every button is first reset to the inactive colour. That way exactly one sound button
        // and at most one quality button end up highlighted.
        imageQualityLow.color = colorInactiveSettingsButton;
        imageQualityMedium.color = colorInactiveSettingsButton;
        imageQualityHigh.color = colorInactiveSettingsButton;
        imageSoundOn.color = colorInactiveSettingsButton;
        imageSoundOff.color = colorInactiveSettingsButton;

        if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio) {
            imageSoundOff.color = colorActiveSettingsButton;
        } else {
            imageSoundOn.color = colorActiveSettingsButton;
        }

        // A quality level other than Low, Medium or High leaves all three quality buttons
        // inactive.
        if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Low) {
            imageQualityLow.color = colorActiveSettingsButton;
        } else if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Medium) {
            imageQualityMedium.color = colorActiveSettingsButton;
        } else if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.High) {
            imageQualityHigh.color = colorActiveSettingsButton;
        }
    }

    /// <summary>
    /// Raises the quality changed event.
    /// </summary>
    /// <param name="quality">Quality.</param>
    public void OnQualityChanged(int quality) {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineQuality>.Instance.SetQualityLevel(quality);
        // Refresh after the change so the highlight follows the level the engine now reports.
        UpdateOptions();
    }

    /// <summary>
    /// Raises the audio changed event.
    /// </summary>
    /// <param name="muted">If set to <c>true</c> muted.</param>
    public void OnAudioChanged(bool muted) {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = muted;
        UpdateOptions();
        // Music follows the mute flag as read back from the engine after the change, not the
        // argument.
        if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio) {
            GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
        } else {
            GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        }
    }

    /// <summary>
    /// Raises the restore purchases event.
    /// </summary>
    public void OnRestorePurchases() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		_Restore();
	}

    /// <summary>
    /// Raises the back clicked event.
    /// </summary>
    public void OnBackClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.BackMenu();
    }

    public void ResetGameProgress() {
    	GameEngineSingleton<GameEngineAudio>.Instance.Click();
    	// The reset is handed to cloud storage with this menu, the manager and the dialog prefab;
    	// "Loading" is passed through as given.
    	GameEngineSingleton<GameEngineCloudStorage>.Instance.ResetGameProgress(this, menuManager, prefabDialog, "Loading");
	}
}
