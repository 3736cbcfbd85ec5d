/*
 * Runs the menu header bar and its buttons for options, leaderboards, upgrade and gift dialogs.
 * Awake stores itself in the static instance, subscribes handlers that call UpdateHeader to the
 * purchase and app-config events, and starts the pulse coroutine. OnDestroy removes both
 * subscriptions. Each dialog button instantiates a fresh copy of prefabDialog, fills its labels
 * and pushes it onto the MenuManager found by object name. The right button is wired to OnPurchase
 * and the left one acts as close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class MenuHeader : MonoBehaviour
{
		public MenuOptions menuOptions;
		public Button buttonNoAds;
		public Button buttonLeaderboards;
		public Button giftButton;

		public Dialog prefabDialog;
		
		public AnimationCurve m_GoButtonAnimation;

		[DllImport("__Internal")]
		private static extern int _BuyGift();

		/// <summary>
		/// Set in Awake to the most recently awakened header.
		/// </summary>
		[HideInInspector] public static MenuHeader instance;
		
		public float m_GoButtonAnimationStartDelay = 1.0f;
		public float m_GoButtonPulseDuration = 1.0f;
		public float m_GoButtonPauseDuration = 1.0f;

		public void Awake ()
		{
				instance = this;

				// Initializes the GameEngine singleton before the event subscriptions and header
				// update below.
				GameEngineSingleton<GameEngine>.Initialize ();

				GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
				GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;

				// The gift button starts hidden, and no code in this class activates it.
				this.giftButton.gameObject.SetActive (false);

				UpdateHeader ();
				
				StartCoroutine(ButtonAnimation());
		}

		public void OnAppConfigDownloaded ()
		{
				UpdateHeader ();
		}

		public void UpdateHeader ()
		{
				// The no-ads button is hidden on every call regardless of configuration.
				// Leaderboards are hidden only when unsupported and are never re-enabled here, so
				// calls after purchases or config downloads can only hide buttons.
				buttonNoAds.gameObject.SetActive (false);

				if (!GameEngine.buildConfiguration.inAppSupported) {
						buttonNoAds.gameObject.SetActive (false);
				}
		
				if (!GameEngine.buildConfiguration.leaderboardsSupported) {
						buttonLeaderboards.gameObject.SetActive (false);
				}

		}

		void Update ()
		{
		}

		public void OnMenuOptions ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				GameObject.Find ("MenuManager").GetComponent<MenuManager> ().ShowMenu (menuOptions, true, -1f);
		}

		public void OnNoAdsClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);

				Dialog dialog = (Instantiate (this.prefabDialog.gameObject) as GameObject).GetComponent<Dialog> ();
		
				dialog.labelHeader.text = "成为职业选手";
				dialog.labelButtonLeft.text = "否";
				dialog.labelButtonRight.text = "是";
				dialog.labelTitle.text = "立即解锁所有奖励";

				// Installs whose first install type is not PAID get extra text appended to the
				// title.
				if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType != GameEngineStorage.InstallType.PAID) {
						dialog.labelTitle.text += " 并且永久移除所有广告";
				}
				dialog.labelText.text = string.Empty;
				dialog.onRightButton = OnPurchase;
				// Gamepad focus starts on the right, confirming button.
				dialog.initialSelectedGameObject = dialog.panelButtonRight;
		
				// Tell the dialog the the left button will be a close button
				dialog.onCloseIsLeft = true;
		
				MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
				menuManager.PushMenu (dialog);

		}

		public void OnGiftClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		
				Dialog dialog = (Instantiate (this.prefabDialog.gameObject) as GameObject).GetComponent<Dialog> ();
				
				dialog.labelHeader.text = "惊喜好礼！";
				dialog.labelButtonLeft.text = "取消";
				dialog.labelButtonRight.text = "购买";
				dialog.labelTitle.text = "仅需30元，即可完全解锁游戏内部所有元素，包括近200支球队，9种赛事以及不同模式！";
				dialog.onRightButton = OnPurchase;
				dialog.initialSelectedGameObject = dialog.panelButtonRight;
				
				// Tell the dialog the the left button will be a close button
				dialog.onCloseIsLeft = true;
				
				MenuManager menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
				menuManager.PushMenu (dialog);
		}

		public void OnPurchase ()
		{

		}

		public void OnGameCenterClicked ()
		{
				GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
				GameEngineSingleton<GameEngineGameCenter>.Instance.ShowLeaderboards ();
		}

		public void OnDestroy ()
		{
				GameEngineInAppPurchase.productPurchasedEvent -= OnProductPurchased;
				GameEngineAppConfig.appConfigDownloadedEvent -= OnAppConfigDownloaded;
		}

		public void OnProductPurchased (string productId)
		{
				UpdateHeader ();
		}

	public void ShowDalbetra_push()
	{
		// Sends a message and then opens the view, both through the AndroidInteraction singleton,
		// in this order.
		AndroidInteraction.Instance.ToTDmessage("进入互推系统");
		AndroidInteraction.Instance.Showdalbetrapush();
		
	}

	 

	public void CloseAnimalarButton()
	{
	}
    

		
		/// <summary>
		/// Pulse timing loop: it waits for the start delay, then pulses for m_GoButtonPulseDuration
		/// and pauses for m_GoButtonPauseDuration, forever. Progress is elapsed time divided by the
		/// duration, so the curve runs from 0 to 1 over each pulse. The scale it computes is not
		/// applied to anything.
		/// </summary>
		IEnumerator ButtonAnimation()
		{
			yield return new WaitForSeconds(m_GoButtonAnimationStartDelay);
			
			while (true)
			{
				float pulseStartTime = Time.timeSinceLevelLoad;
				
				do
				{
					// Ticks once per frame at end of frame. The loop test runs after the
					// evaluation, so the last pass can see progress at or above 1; for example,
					// elapsed 1.02 with a duration of 1 gives 1.02.
					yield return new WaitForEndOfFrame();
					
					float timeElapsed = Time.timeSinceLevelLoad - pulseStartTime;					
					float animationProgress = timeElapsed / m_GoButtonPulseDuration;				
					float currentScale = m_GoButtonAnimation.Evaluate(animationProgress);
					
				} while (Time.timeSinceLevelLoad < pulseStartTime + m_GoButtonPulseDuration);
				
				yield return new WaitForSeconds(m_GoButtonPauseDuration);
			}
		}

}
