using StrikeCore;
using TMPro;
using UnityEngine;

/// <summary>
/// The results scene ("EndOfSong"): each player's score, accuracy, stars, best streak and full combo from ScoreTracker.
/// The best score of each local player is kept in the song's scores, saved, and read back by the song list and the
/// gameplay HUD. Confirm goes on to the setlist's next song, else (or back) returns to the song list.
/// </summary>
public class EndOfSong : MonoBehaviour
{
	public TextMeshProUGUI[] playerTexts;

	public TextMeshProUGUI totalText;

	private bool leaving;

	private bool confirmed;

	private void Start()
	{
		GlobalVariables globals = GlobalVariables.Instance;
		if (globals == null || ScoreTracker.Players == null)
		{
			return;
		}
		SongEntry song = globals.CurrentSong;
		bool recorded = false;
		for (int i = 0; i < ScoreTracker.Players.Length && i < globals.Players.Count; i++)
		{
			PlayerSlot slot = globals.Players[i];
			if (!slot.IsActive || slot.Entity == null)
			{
				continue;
			}
			PlayerStats stats = ScoreTracker.Players[i];
			string line = string.Format("{0}\nScore {1}\nAccuracy {2}%\nStars {3}\nStreak {4}{5}", slot.Entity.playerName.CurrentValueNoTags, stats.TotalScore, stats.Accuracy, stats.stars, stats.combo, stats.IsFC ? "\nFull Combo!" : string.Empty);
			if (playerTexts != null && i < playerTexts.Length && playerTexts[i] != null)
			{
				playerTexts[i].text = line;
			}
			Debug.Log("Results P" + (i + 1) + ": " + line.Replace('\n', ' '));
			if (song != null && !slot.Entity.isRemotePlayer && !slot.Entity.isBot && !globals.ShowImageBackgrounds)
			{
				Modifier modifiers = slot.Entity.modifiers;
				song.scores.AddScore(new ScoreRecord(slot.Entity.instrument, ChartConverter.ToStrikeDifficulty(slot.Entity.difficulty), (byte)stats.stars, stats.IsFC, (byte)Mathf.Min(stats.combo, 255), modifiers, stats.TotalScore, (short)stats.Accuracy));
				recorded = true;
			}
		}
		if (totalText != null)
		{
			totalText.text = "Total " + ScoreTracker.TotalScore;
		}
		if (recorded)
		{
			SongLibrary.SaveScores();
		}
	}

	private void Update()
	{
		PlayerSlot primary = GlobalVariables.Instance != null ? GlobalVariables.Instance.PrimaryPlayer : null;
		if (primary == null || primary.RewiredPlayer == null || leaving)
		{
			return;
		}
		bool confirm = primary.RewiredPlayer.GetButtonDown(0) || primary.RewiredPlayer.GetButtonDown(16);
		bool back = primary.RewiredPlayer.GetButtonDown(1);
		if (CHNetManager.Instance.IsConnected)
		{
			OnlineLobby lobby = OnlineLobby.Instance;
			if (confirm && !confirmed)
			{
				// The first confirm readies the player on every client; the host's also names where the lobby goes once all are ready.
				confirmed = true;
				if (lobby.IsHost)
				{
					lobby.SetLocalState(GlobalVariables.Instance.HasNextSong ? MenuAction.NextSong : MenuAction.RetryCancel);
				}
				lobby.SendMenuEvent();
			}
			else if (back && lobby.IsHost)
			{
				lobby.SetLocalState(MenuAction.EndShow);
			}
			else if (back)
			{
				lobby.GetCurrentHandler().HandleAction(MenuAction.ExitLobby);
			}
		}
		else if (confirm && GlobalVariables.Instance.HasNextSong)
		{
			// A setlist goes on to its next song with the same players.
			GlobalVariables.Instance.PlaylistIndex++;
			GlobalVariables.Instance.CurrentSong = SongLibrary.Playlist[GlobalVariables.Instance.PlaylistIndex];
			leaving = true;
			FadeBehaviour.Instance.LoadScene("Gameplay", 0f);
		}
		else if (confirm || back)
		{
			GlobalVariables.Instance.PlaylistIndex = 0;
			GlobalVariables.Instance.PlaylistActive = false;
			SongLibrary.ResetPlaylist();
			ReturnToSongSelect();
		}
	}

	public void ReturnToSongSelect()
	{
		if (leaving)
		{
			return;
		}
		leaving = true;
		FadeBehaviour.Instance.FadeToScene("Main Menu", 0f);
	}

	public void LeaveLobby()
	{
		if (leaving)
		{
			return;
		}
		leaving = true;
		if (CHNetManager.Instance.IsConnected)
		{
			OnlineLobby.Instance.ResetSession();
		}
		FadeBehaviour.Instance.FadeToScene("Main Menu", 0f);
	}
}
