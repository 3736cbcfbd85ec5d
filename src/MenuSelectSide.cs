using UnityEngine;
using UnityEngine.UI;
using Rewired;

/// <summary>
/// Side selection. Next stays disabled until every player is ready and at least one player is
/// assigned to a team.
/// </summary>
public class MenuSelectSide : Menu {
    public PlayerControllerSelect[] players;
    public Button buttonNext;
    MenuManagerMainScene menuManager;
    public Image teamLogoLeft, teamLogoRight;
    public Text labelWaiting;

    /// <summary>
    /// Use this for initialization. Good for initializing objects before the game starts.
    /// </summary>
    public override void Awake() {
        base.Awake();
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManagerMainScene>();
    }
    

    /// <summary>
    /// Update is called every frame.
    /// </summary>
    public override void Update() {
        base.Update();
        // Runs every frame. The menu is locked again at the start of each check and unlocked only
        // if all conditions pass.
        VerifySelection();
    }

    public void VerifySelection() {
        labelWaiting.gameObject.SetActive(true);
        buttonNext.interactable = false;
        GetComponent<CanvasGroup>().interactable = false;
        foreach (PlayerControllerSelect player in players) {
            // If any player is not ready, focus is cleared so nothing can be submitted.
            if (player.IsReady() == false) {
                GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
                return;
            }
        }

        int count = 0;
        foreach (PlayerControllerSelect player in players) {
            if (player.IsAssignedToTeam() == true) count ++;
        }

        // All players ready but none assigned to a team counts as not ready.
        if (count == 0) {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
            return;
        }
        
        labelWaiting.gameObject.SetActive(false);
        buttonNext.interactable = true;
        GetComponent<CanvasGroup>().interactable = true;

        // Focus moves to Next only when nothing is selected, so an existing selection is kept.
        if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == null) {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
        }
    }

    /// <summary>
    /// Raises the menu open event. Good to precreate dynamic objects.
    /// </summary>
    public override void OnMenuOpen() {
        base.OnMenuOpen();
        teamLogoLeft.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
        teamLogoRight.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
        GetComponent<CanvasGroup>().interactable = false;
    }

    /// <summary>
    /// Raises the menu closed event. Good to destroy objects to free memory.
    /// </summary>
    public override void OnMenuClosed() {
        base.OnMenuClosed();
    }

    /// <summary>
    /// Raises the next clicked event.
    /// </summary>
    public void OnNextClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
        // The player count comes from connected controllers, not from the length of players.
        GameEngineSingleton<PlayerProfile>.Instance.players = GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount();
        int p = 0;
        // playersTeam needs at least as many slots as there are entries in players, or this
        // indexing throws.
        foreach (PlayerControllerSelect player in players) {
            GameEngineSingleton<PlayerProfile>.Instance.playersTeam[p++] = player.team;
        }
        menuManager.StartGame(menuManager.CurrentMenu);
    }

    /// <summary>
    /// Raises the back clicked event.
    /// </summary>
    public void OnBackClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.BackMenu();
    }
}
