using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one menu at a time, keeps the history of menus for BackMenu and stacks pushed menus (dialogs) over the
/// current one.
/// </summary>
public class GameEngineMenuManager : MonoBehaviour
{
	/// <summary>
	/// Shown when the scene starts; null shows nothing (e.g. during a match).
	/// </summary>
	public GameEngineMenu startMenu;

	public AudioClip ButtonClickSound;

	GameEngineMenu current;
	readonly List<GameEngineMenu> history = new List<GameEngineMenu>();
	readonly List<GameEngineMenu> pushed = new List<GameEngineMenu>();
	readonly List<GameObject> focusBeforePush = new List<GameObject>();
	int shows;

	/// <summary>
	/// The topmost open menu: the last pushed dialog, else the shown menu; null when none is open.
	/// </summary>
	public GameEngineMenu CurrentMenu
	{
		get { return pushed.Count > 0 ? pushed[pushed.Count - 1] : current; }
	}

	public virtual void Awake()
	{
	}

	void Start()
	{
		if (startMenu != null) {
			ShowMenu(startMenu, false);
		}
	}

	/// <summary>
	/// Closes the current menu (and the dialogs over it) and shows the given one; null closes everything.
	/// addToHistory keeps the closed menu for BackMenu (in-game overlays pass false). transitionTime is the
	/// fade time in seconds, negative for the default; nothing is drawn here, so every transition ends at once.
	/// </summary>
	public void ShowMenu(GameEngineMenu menu, bool addToHistory = true, float transitionTime = -1f)
	{
		shows++;
		while (pushed.Count > 0) {
			PopMenu();
		}
		GameEngineMenu previous = current;
		current = menu;
		if (previous != null && previous != menu) {
			if (addToHistory) {
				history.Add(previous);
			}
			Close(previous);
		}
		if (menu == null) {
			history.Clear();
			return;
		}
		// Returning to a menu of the history drops it and everything after it.
		int index = history.IndexOf(menu);
		if (index >= 0) {
			history.RemoveRange(index, history.Count - index);
		}
		Open(menu);
	}

	/// <summary>
	/// Shows a menu (a dialog) over the current one, which stays open; closing it returns there.
	/// </summary>
	public void PushMenu(GameEngineMenu menu)
	{
		focusBeforePush.Add(GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject);
		pushed.Add(menu);
		Open(menu);
	}

	/// <summary>
	/// Closes the topmost pushed menu, else goes back to the previous menu of the history.
	/// </summary>
	public void BackMenu()
	{
		if (pushed.Count > 0) {
			PopMenu();
		} else if (history.Count > 0) {
			ShowMenu(history[history.Count - 1], false);
		}
	}

	void PopMenu()
	{
		int last = pushed.Count - 1;
		GameEngineMenu menu = pushed[last];
		GameObject focus = focusBeforePush[last];
		pushed.RemoveAt(last);
		focusBeforePush.RemoveAt(last);
		if (menu != null) {
			Close(menu);
		}
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = focus;
	}

	/// <summary>
	/// Activates the menu and shows it; it opens on the next frame, once the components of its content have
	/// started (transitions draw nothing here, so they take no time).
	/// </summary>
	void Open(GameEngineMenu menu)
	{
		int show = shows;
		menu.shownBy = this;
		menu.gameObject.SetActive(true);
		if (menu.location != null) {
			GameEngineSingleton<GameEngine>.Instance.location = menu.location;
		}
		menu.OnMenuShow();
		StartCoroutine(Opening(menu, show));
	}

	IEnumerator Opening(GameEngineMenu menu, int show)
	{
		yield return null;
		// A menu closed or replaced in the meantime (e.g. MenuMain showing another menu after a match) does
		// not open.
		if (!IsOpen(menu, show)) {
			yield break;
		}
		menu.OnMenuOpen();
		if (IsOpen(menu, show)) {
			menu.OnMenuOpened();
		}
	}

	bool IsOpen(GameEngineMenu menu, int show)
	{
		return show == shows && menu != null && menu.gameObject.activeSelf && (menu == current || pushed.Contains(menu));
	}

	void Close(GameEngineMenu menu)
	{
		menu.OnMenuClose();
		menu.gameObject.SetActive(false);
		menu.OnMenuClosed();
	}
}
