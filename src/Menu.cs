/*
 * Menu type that forwards show, open and close to its base and reports whether the app counts as a
 * first free install.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : GameEngineMenu
{
	public static bool IsFirstInstallFree
	{
		get
		{
			// TestFirstInstallFree is 1, so this is true whatever the stored install type.
			return GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE || TestFirstInstallFree == 1;	
		}
	}

	private static int TestFirstInstallFree = 1;
	private static int TestIsAPro = 0;
	private static int TestIsAdsDisabledTemp = 0;

	public override void OnMenuShow()
	{
		base.OnMenuShow ();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen ();
	}

	public override void OnMenuClose()
	{
		base.OnMenuClose ();
	}
}
