/*
 * Base for main-menu buttons that open a menu when clicked and lock while a reward item is still
 * locked. Start wires the click handler and caches the profile, the menu manager found by name and
 * the CanvasGroup; OnMenuOpen then decides whether to lock. Subclasses override OnClicked and
 * OnMenuOpen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameMode : MonoBehaviour
{
	protected PlayerProfile playerProfile;
	protected Button button;
	protected MenuManagerMainScene menuManager;
	public Menu menuToOpen;

	public RewardItem lockedByRewardItem;

	public bool hideIfLocked	   = false;
	public bool disableIfLocked    = false;

	private CanvasGroup canvasGroup;

	public virtual void Start ()
	{
		playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		menuManager = GameObject.Find ("MenuManager").GetComponent<MenuManagerMainScene> ();

		button = GetComponent<Button> ();
		button.onClick.AddListener (OnClicked);

		canvasGroup = GetComponent<CanvasGroup> ();
	}

	public virtual void OnClicked ()
	{
		if (menuToOpen != null)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click ();
			menuManager.ShowMenu (menuToOpen);
		}
	}

	public virtual void OnMenuOpen ()
	{
		if (lockedByRewardItem != null)
		{
			// Locks only when the item is still locked and earnable as a reward, and no product
			// has been bought; any purchase unlocks it.
			if (!lockedByRewardItem.unlocked && lockedByRewardItem.isRewardable && GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductPurchaseCount () == 0)
				DisableItem ();
			else
				EnableItem ();
		}
	}

	/// <summary>
	/// With neither flag set, DisableItem and EnableItem change nothing; with either set, a
	/// CanvasGroup must be present.
	/// </summary>
	public void DisableItem ()
	{
		if (hideIfLocked)
		{
			gameObject.SetActive (false);
			canvasGroup.alpha = 1;
			canvasGroup.interactable = true;
		}
		else if (disableIfLocked)
		{
			canvasGroup.alpha = 0.3f;
			canvasGroup.interactable = false;
			gameObject.SetActive (true);
		}
	}

	public void EnableItem ()
	{
		if (hideIfLocked)
		{
			gameObject.SetActive (true);
			canvasGroup.alpha = 1;
			canvasGroup.interactable = true;
		}
		else if (disableIfLocked)
		{
			canvasGroup.alpha = 1;
			canvasGroup.interactable = true;
			gameObject.SetActive (true);
		}
	}
}
