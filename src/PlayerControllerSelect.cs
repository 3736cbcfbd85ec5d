/*
 * Per-controller team picker. Each frame it reads one player's submit, cancel and horizontal axis
 * and moves the team choice one step left or right. It then lights the matching image, dimmed
 * until confirmed. IsReady lets callers wait until every player with a controller has confirmed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerControllerSelect : MonoBehaviour {
	public Game.Team team;
	public int playerIndex;
	public bool didConfirm;
	public Image imageLeft;
	public Image imageCenter;
	public Image imageRight;
	/// <summary>
	/// Repeat timers for held stick input: they keep counting below zero, a move is allowed once
	/// they are at or below zero, and each move resets them to 0.3 s.
	/// </summary>
	float delayLeft = 0.0f;
	float delayRight = 0.0f;
	
	void Start () {
		IsReady();
	}
	
	void Update () {
		delayLeft -= Time.deltaTime;
		delayRight -= Time.deltaTime;

		if(GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("UISubmit", playerIndex)) {
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
			didConfirm = true;
		}
		if(GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("UICancel", playerIndex)) {
			didConfirm = false;
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		}
		
		// Confirming locks the choice; cancel clears didConfirm so the stick works again.
		if(!didConfirm) {
			float horiz = GameEngineSingleton<GameEngineInput>.Instance.GetAxis("UIHorizontal", playerIndex);
			if(horiz < -0.1f && delayLeft <= 0.0f) {
				// Left steps Team2 to NotSet and NotSet or Team1 to Team1; the right branch
				// mirrors this toward Team2.
				if(team == Game.Team.Team2) {
					team = Game.Team.NotSet;
				} else {
					team = Game.Team.Team1;
				}
				
				delayLeft = 0.3f;
			}
			
			if(horiz > 0.1f && delayRight <= 0.0f) {
				if(team == Game.Team.Team1) {
					team = Game.Team.NotSet;
				} else {
					team=Game.Team.Team2;
				}
				delayRight = 0.3f;
			}
		}

		imageLeft.gameObject.SetActive(false);
		imageCenter.gameObject.SetActive(false);
		imageRight.gameObject.SetActive(false);
		// All three images stay hidden for a slot with no controller.
		if(GameEngineSingleton<GameEngineInput>.Instance.PlayerHasControllerAssigned(playerIndex)) {

			switch(team) {
			case Game.Team.NotSet:
				imageCenter.gameObject.SetActive(true);
				break;
			case Game.Team.Team1:
				imageLeft.gameObject.SetActive(true);
				break;
			case Game.Team.Team2:
				imageRight.gameObject.SetActive(true);
				break;
			}
			if(didConfirm) {
				imageLeft.color=Color.white;
				imageCenter.color=Color.white;
				imageRight.color=Color.white;
			} else {
				imageLeft.color = new Color(1, 1, 1, 0.5f);
				imageCenter.color = new Color(1, 1, 1, 0.5f);
				imageRight.color = new Color(1, 1, 1, 0.5f);
			}
		}
	}
	
	public bool IsAssignedToTeam() {
		if(team == Game.Team.NotSet) {
			return false;
		}
		return true;
	}

	public bool IsReady() {
		// A slot without a controller counts as ready, so it never blocks the others.
		if(!GameEngineSingleton<GameEngineInput>.Instance.PlayerHasControllerAssigned(playerIndex)) {
			return true;
		}
		return didConfirm;
	}
}
