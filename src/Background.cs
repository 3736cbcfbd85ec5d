using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menus' backdrop: the main background behind the main menu, the blurred one behind every other menu.
/// </summary>
public class Background : MonoBehaviour
{
	public Image backgroundMain;
	public Image background;

	public void ShowNormal()
	{
		backgroundMain.gameObject.SetActive(true);
		background.gameObject.SetActive(false);
	}

	public void ShowBlurred()
	{
		backgroundMain.gameObject.SetActive(false);
		background.gameObject.SetActive(true);
	}
}
