using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Party mode: the party's players are enabled and named here, then take turns, each playing one match with the
/// chosen settings. The next to play is the first enabled player with the fewest rounds played; coming back
/// after the match marks that player's round played.
/// </summary>
public class MenuGameModePartyMode : Menu
{
	public InputField[] inputPlayerNames;
	public Text[] labelPlayers;
	public Text labelNextPlayer;
	public Button buttonStart;
	MenuManagerMainScene menuManager;

	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManagerMainScene>();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		// The main menu clears returnToMenuAfterGame when it brings the game back here after a match; coming from
		// the match settings it names the team menu.
		if (playerProfile.returnToMenuAfterGame == null && playerProfile.partyPlayer != null) {
			playerProfile.partyPlayer.lastRoundPlayed++;
			playerProfile.partyPlayer = null;
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
		for (int i = 0; i < inputPlayerNames.Length; i++) {
			inputPlayerNames[i].text = playerProfile.partyPlayers[i].playerName;
		}
		UpdatePlayers();
	}

	PartyPlayer NextPlayer()
	{
		PartyPlayer next = null;
		foreach (PartyPlayer player in GameEngineSingleton<PlayerProfile>.Instance.partyPlayers) {
			if (player.isEnabled && (next == null || player.lastRoundPlayed < next.lastRoundPlayed)) {
				next = player;
			}
		}
		return next;
	}

	void UpdatePlayers()
	{
		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		PartyPlayer next = NextPlayer();
		for (int i = 0; i < playerProfile.partyPlayers.Length; i++) {
			PartyPlayer player = playerProfile.partyPlayers[i];
			// Players who played the running round already count in the round ranking of the Hud.
			player.toPlay = next == null || player.lastRoundPlayed <= next.lastRoundPlayed;
			if (player.isEnabled) {
				labelPlayers[i].text = player.playerName + "  " + player.scoreTotal + " 分  名次 " + playerProfile.ComputeRankingTotal(player);
			} else {
				labelPlayers[i].text = player.playerName + "  -";
			}
		}
		labelNextPlayer.text = next == null ? string.Empty : "下一位: " + next.playerName;
		buttonStart.interactable = next != null;
	}

	public void OnPlayerEnabledClicked(int index)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		PartyPlayer player = GameEngineSingleton<PlayerProfile>.Instance.partyPlayers[index];
		player.isEnabled = !player.isEnabled;
		UpdatePlayers();
	}

	public void OnPlayerNameEdited(int index)
	{
		GameEngineSingleton<PlayerProfile>.Instance.partyPlayers[index].playerName = inputPlayerNames[index].text;
		UpdatePlayers();
	}

	public void OnStartClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		playerProfile.partyPlayer = NextPlayer();
		playerProfile.partyPlayer.goalsSelfRound = 0;
		playerProfile.partyPlayer.goalsOtherRound = 0;
		playerProfile.players = 1;
		playerProfile.playersTeam[0] = Game.Team.Team1;
		playerProfile.playersTeam[1] = Game.Team.NotSet;
		playerProfile.playersTeam[2] = Game.Team.NotSet;
		playerProfile.playersTeam[3] = Game.Team.NotSet;
		// The main menu brings the game back here after the match.
		playerProfile.returnToMenuAfterGame = name;
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
		menuManager.StartGame(this);
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.BackMenu();
	}
}
