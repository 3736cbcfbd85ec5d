using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog pushed over the current menu: header, title, text and two buttons. Either button closes the dialog
/// and then calls its handler; a close counts as the left button when onCloseIsLeft is set.
/// </summary>
public class Dialog : GameEngineMenu
{
	public Text labelHeader;
	public Text labelTitle;
	public Text labelText;
	public Text labelButtonLeft;
	public Text labelButtonRight;
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;

	public bool onCloseIsLeft;
	public Action onLeftButton;
	public Action onRightButton;

	/// <summary>
	/// Takes the controller focus when the dialog has opened.
	/// </summary>
	public GameObject initialSelectedGameObject { get; set; }

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
		if (initialSelectedGameObject != null && initialSelectedGameObject.activeInHierarchy) {
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = initialSelectedGameObject;
		}
	}

	public void OnLeftClicked()
	{
		Close(onLeftButton);
	}

	public void OnRightClicked()
	{
		Close(onRightButton);
	}

	public void OnCloseClicked()
	{
		Close(onCloseIsLeft ? onLeftButton : null);
	}

	void Close(Action then)
	{
		if (shownBy != null && shownBy.CurrentMenu == this) {
			shownBy.BackMenu();
		}
		Destroy(gameObject);
		if (then != null) {
			then();
		}
	}
}
