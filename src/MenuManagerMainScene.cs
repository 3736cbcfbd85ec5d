/*
 * Starts the Game scene from the main scene's menus and shows a loading canvas while it loads.
 */
using UnityEngine;
using System;
using System.Collections;

public class MenuManagerMainScene : MenuManager
{
		public GameObject canvasLoading;

		public RewardItem rewardItemQuickgame;

		// The reward menu
		public Menu menuReward;

		private AsyncOperation async;

		public override void Awake ()
		{
				base.Awake ();

		
				// The loading canvas is optional; when set, it stays hidden until StartGame.
				if (this.canvasLoading != null) {
						this.canvasLoading.gameObject.SetActive (false);
				}
				
      

		}

    
  
		
		public void StartGame (GameEngineMenu caller)
		{

				// The calling menu is closed and hidden first; the unused-asset unload and garbage
				// collection then run before loading begins.
				caller.OnMenuClose ();
		 
				caller.gameObject.SetActive (false);

				if (this.canvasLoading != null) {
						this.canvasLoading.gameObject.SetActive (true);
				}

				// Try to free memory before loading the level
				Resources.UnloadUnusedAssets ();
		
				GC.Collect ();
		
				StartCoroutine (this.LoadLevel ());
			 
				  

		}

		IEnumerator LoadLevel ()
		{
				this.async = Application.LoadLevelAsync ("Game");
				// While activation is held, Unity reports progress 0.9 once loading is done, so
				// the loop waits for that value before letting the scene switch in.
				async.allowSceneActivation = false;
      
				while (async.progress < 0.9f) {
						yield return null;
				}
      
				async.allowSceneActivation = true;

		}

 
		 
}
