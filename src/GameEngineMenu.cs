using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen shown by a GameEngineMenuManager. The manager calls OnMenuShow, OnMenuOpen and OnMenuOpened when it
/// shows the menu and OnMenuClose and OnMenuClosed when it hides it.
/// </summary>
public class GameEngineMenu : MonoBehaviour
{
	/// <summary>
	/// Screen name for the engine while this menu is shown (null keeps the engine's location).
	/// </summary>
	public string location;

	/// <summary>
	/// Candidates for the controller focus when the menu has opened; the first active, interactable one wins.
	/// </summary>
	public List<Selectable> initialSelectables = new List<Selectable>();

	/// <summary>
	/// The manager that shows this menu (set on every show).
	/// </summary>
	internal GameEngineMenuManager shownBy;

	public virtual void Awake()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnMenuShow()
	{
	}

	public virtual void OnMenuOpen()
	{
	}

	/// <summary>
	/// The menu is open: the controller focus goes to the first usable initial selectable.
	/// </summary>
	public virtual void OnMenuOpened()
	{
		if (initialSelectables == null) {
			return;
		}
		foreach (Selectable selectable in initialSelectables) {
			if (selectable != null && selectable.gameObject.activeInHierarchy && selectable.interactable) {
				GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectable.gameObject;
				return;
			}
		}
	}

	public virtual void OnMenuClose()
	{
	}

	public virtual void OnMenuClosed()
	{
	}
}
