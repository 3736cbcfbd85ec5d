/*
 * Menu manager that adds a button-click sound helper to GameEngineMenuManager.
 */
using UnityEngine;

using System.Runtime.InteropServices;


public class MenuManager : GameEngineMenuManager
{			
		
		[DllImport("__Internal")]
		private static extern int _VideoInit();

		public override void Awake ()
		{

				base.Awake ();


      
		}

		public void PlayButtonClickSound (AudioClip clip)
		{
				// A null clip falls back to the inherited ButtonClickSound.
				if (clip == null) {
						clip = ButtonClickSound;
				}
	
				GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot (clip, false);
		}
}
