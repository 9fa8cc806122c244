/*
 * Drives networked gameplay. It registers receivers for song start, player update, playback state
 * and song stop packets. Each frame, OnUpdate first locates the GameManager and local player and
 * sends a one-time ready menu event, then streams the local player's state, and at song end sends
 * final stats. Incoming packets are read into reused packet fields and routed to the matching
 * entry of gameManager.players after a range check. The flags songStarted, readySent, endHandled
 * and stopSendingUpdates gate these phases, and Initialize resets most of them whenever a menu
 * action leaves the scene.
 */
using System;
using StrikeCore;
using UnityEngine;

public class GameplayController : OnlineSettingsBase
{
	protected override void RegisterHandlers()
	{
		// Each message type maps to one receiver method; the receivers take no arguments and pull
		// their payload from GetReader().
		NetworkHub.RegisterHandler(NetMessageType.SongStart, new PacketHandler(OnSongStartReceived));
		NetworkHub.RegisterHandler(NetMessageType.PlayerUpdate, new PacketHandler(OnPlayerUpdateReceived));
		NetworkHub.RegisterHandler(NetMessageType.PlaybackState, new PacketHandler(OnPlaybackStateReceived));
		NetworkHub.RegisterHandler(NetMessageType.SongStop, new PacketHandler(OnSongStopReceived));
	}

	private void OnSongStopReceived()
	{
		// The packet is filled in place, and an index outside players is dropped without any
		// message.
		GetReader().Read<SongStopPacket>(songStopPacket);
		if (!IsPeerIndexInRange(songStopPacket.PeerIndex))
		{
			return;
		}
		gameManager.players[songStopPacket.PeerIndex].StopSong();
	}

	private bool IsPeerIndexInRange(int peerIndex)
	{
		// Unity's bool conversion is false for a null or destroyed GameManager, so packets that
		// arrive before OnUpdate has found it are ignored; valid indices run from 0 to
		// players.Length - 1.
		return (bool)gameManager && gameManager.players != null && peerIndex >= 0 && peerIndex < gameManager.players.Length;
	}

	private void OnSongStartReceived()
	{
		GetReader().Read<SongStartPacket>(songStartPacket);
		// A PeerIndex of 5 is handled as the start signal rather than as a player's state. Only
		// the first one starts the music routine and re-enables sending, and later ones are logged
		// as errors.
		if (songStartPacket.PeerIndex == 5)
		{
			if (!songStarted)
			{
				gameManager.StartMusicRoutine();
				songStarted = true;
				stopSendingUpdates = false;
			}
			else
			{
				Debug.LogError("Received too many song start packets!");
			}
			return;
		}
		// State packets from players are dropped until the start signal has arrived.
		if (!songStarted)
		{
			return;
		}
		if (!IsPeerIndexInRange(songStartPacket.PeerIndex))
		{
			return;
		}
		// A packet carrying the local peer's own index is only logged, so the local player is
		// never overwritten by remote state.
		if (songStartPacket.PeerIndex == OnlineLobby.Instance.LocalPeerIndex)
		{
			Debug.Log("Received gameplay update for local player!");
		}
		else
		{
			gameManager.players[songStartPacket.PeerIndex].ApplyRemoteState(songStartPacket);
		}
	}

	private void OnPlaybackStateReceived()
	{
		GetReader().Read<PlaybackStatePacket>(playbackStatePacket);
		if (!IsPeerIndexInRange(playbackStatePacket.PeerIndex))
		{
			return;
		}
		// Playback state goes to the player's PlayerStateHandler rather than to the player itself.
		gameManager.players[playbackStatePacket.PeerIndex].PlayerStateHandler.ApplyRemoteState(playbackStatePacket);
	}

	/// <summary>
	/// These packet objects are reused for every read and send. songStartPacket doubles as the
	/// buffer OnUpdate writes local state into, and playbackStatePacket is filled both by received
	/// packets and by the Send methods.
	/// </summary>
	private SongStartPacket songStartPacket = new SongStartPacket();

	private PlaybackStatePacket playbackStatePacket = new PlaybackStatePacket();

	private PlayerUpdate playerUpdate = new PlayerUpdate();

	private SongStopPacket songStopPacket = new SongStopPacket();

	private GameManager gameManager;

	private BasePlayer localPlayer;

	private bool songStarted;

	/// <summary>
	/// Set once the ready menu event has gone out, so OnUpdate sends it only once per scene.
	/// </summary>
	private bool readySent;

	private bool endHandled;

	/// <summary>
	/// Set at song end and while a menu action is handled. Initialize does not clear it, so after a
	/// handled action it stays set until the next start signal clears it.
	/// </summary>
	private bool stopSendingUpdates;

	private double nextUpdateTime;

	/// <summary>
	/// Seconds of song time between periodic state updates; Initialize and OnUpdate both time the
	/// sends by it.
	/// </summary>
	private const double UpdateInterval = 2.0;

	/// <summary>
	/// The four Send variants fill the same packet the same way and differ only in delivery mode
	/// and channel. This one uses ReliableSequenced on channel 1, SendPlaybackStateReliable uses
	/// Reliable on channel 1, and SendPlaybackState and SendPlaybackStateOrdered use
	/// ReliableOrdered on channel 0. The state is cast to byte, so values above 255 wrap.
	/// </summary>
	public void SendPlaybackStateSequenced(int state, bool flag = false, int primaryValue = 0, int secondaryValue = 0, float floatValue = 0f)
	{
		playbackStatePacket.State = (byte)state;
		playbackStatePacket.Flag = flag;
		playbackStatePacket.PrimaryValue = primaryValue;
		playbackStatePacket.SecondaryValue = secondaryValue;
		playbackStatePacket.FloatValue = floatValue;
		OnlineLobby.Instance.Send(playbackStatePacket, DeliveryMode.ReliableSequenced, 1);
	}

	public override void ShowHostMenu()
	{
		// Does nothing when no PauseMenu is in the scene.
		PauseMenu pauseMenu = UnityEngine.Object.FindObjectOfType<PauseMenu>();
		if ((bool)pauseMenu)
		{
			pauseMenu.ShowHostMenu();
		}
	}

	public void SendPlaybackState(int state, bool flag = false, int primaryValue = 0, int secondaryValue = 0, float floatValue = 0f)
	{
		playbackStatePacket.State = (byte)state;
		playbackStatePacket.Flag = flag;
		playbackStatePacket.PrimaryValue = primaryValue;
		playbackStatePacket.SecondaryValue = secondaryValue;
		playbackStatePacket.FloatValue = floatValue;
		OnlineLobby.Instance.Send(playbackStatePacket, DeliveryMode.ReliableOrdered, 0);
	}

	public override void Initialize()
	{
		songStarted = false;
		readySent = false;
		gameManager = null;
		localPlayer = null;
		endHandled = false;
		// Starting at UpdateInterval means the first periodic send happens once songTime reaches
		// 2.0 seconds.
		nextUpdateTime = UpdateInterval;
		GlobalVariables.Instance.Profile.IsLoaded = false;
	}

	public void SendPlaybackStateReliable(int state, bool flag = false, int primaryValue = 0, int secondaryValue = 0, float floatValue = 0f)
	{
		playbackStatePacket.State = (byte)state;
		playbackStatePacket.Flag = flag;
		playbackStatePacket.PrimaryValue = primaryValue;
		playbackStatePacket.SecondaryValue = secondaryValue;
		playbackStatePacket.FloatValue = floatValue;
		OnlineLobby.Instance.Send(playbackStatePacket, DeliveryMode.Reliable, 1);
	}

	public override void OnUpdate()
	{
		if (!songStarted)
		{
			// Nothing is looked up while a scene fade is running.
			if (FadeBehaviour.Instance.IsFading)
			{
				return;
			}
			if (!gameManager)
			{
				GameObject gameObject = GameObject.Find("Game Manager");
				if ((bool)gameObject)
				{
					gameManager = gameObject.GetComponent<GameManager>();
				}
			}
			// Spectators have no local player; players take the entry at their own peer index.
			if (!localPlayer && !OnlineLobby.Instance.IsSpectator && (bool)gameManager && gameManager.players != null && gameManager.players.Length != 0)
			{
				localPlayer = gameManager.players[OnlineLobby.Instance.LocalPeerIndex];
			}
			// The ready event waits until the GameManager exists and, for players, until the local
			// player does too.
			if ((bool)gameManager && ((bool)localPlayer || OnlineLobby.Instance.IsSpectator) && !readySent)
			{
				readySent = true;
				OnlineLobby.Instance.SendMenuEvent();
			}
		}
		else if (gameManager.isEnding)
		{
			if (!endHandled)
			{
				// The end is handled once; spectators only send the menu event, while players send
				// their final stats.
				endHandled = true;
				stopSendingUpdates = true;
				if (OnlineLobby.Instance.IsSpectator)
				{
					OnlineLobby.Instance.SendMenuEvent();
					return;
				}
				playerUpdate.Stats = ScoreTracker.Players[OnlineLobby.Instance.LocalPeerIndex];
				playerUpdate.PlayerNumberInternal = (byte)OnlineLobby.Instance.LocalPeerIndex;
				OnlineLobby.Instance.Send(playerUpdate, DeliveryMode.ReliableOrdered, 0);
			}
		}
		else if (!stopSendingUpdates && !OnlineLobby.Instance.IsSpectator)
		{
			// The local state is written every frame but sent only on the interval or on an
			// important change. For example, a send at songTime 2.1 sets the next send to 4.1; an
			// important change at 3.0 sends at once and moves it to 5.0.
			localPlayer.WriteState(songStartPacket);
			if (gameManager.songTime >= nextUpdateTime || songStartPacket.HasImportantChange())
			{
				nextUpdateTime = gameManager.songTime + UpdateInterval;
				OnlineLobby.Instance.Send(songStartPacket, DeliveryMode.Sequenced, 0);
			}
		}
	}

	public void SendPlaybackStateOrdered(int state, bool flag = false, int primaryValue = 0, int secondaryValue = 0, float floatValue = 0f)
	{
		playbackStatePacket.State = (byte)state;
		playbackStatePacket.Flag = flag;
		playbackStatePacket.PrimaryValue = primaryValue;
		playbackStatePacket.SecondaryValue = secondaryValue;
		playbackStatePacket.FloatValue = floatValue;
		OnlineLobby.Instance.Send(playbackStatePacket, DeliveryMode.ReliableOrdered, 0);
	}

	public void NotifySongStopped()
	{
		// Sends the songStopPacket field as it currently stands; receivers use its PeerIndex to
		// pick which player stops.
		OnlineLobby.Instance.Send(songStopPacket, DeliveryMode.ReliableOrdered, 0);
	}

	private void OnPlayerUpdateReceived()
	{
		// Stats are replaced wholesale in ScoreTracker, and no peer index check happens here.
		GetReader().Read<PlayerUpdate>(playerUpdate);
		ScoreTracker.ReplacePlayerStats(playerUpdate);
	}

	public override void OnMenuEvent(MenuEventArgs args)
	{
	}

	public override void OnPlayerDisconnected(int playerIndex)
	{
		// The disconnected player's object is hidden, then removed from scoring. StandardVersus
		// deducts its score through ScoreManager, and any other mode removes it through
		// ScoreManager_Versus.
		if ((bool)gameManager)
		{
			if (gameManager.players != null && playerIndex < gameManager.players.Length)
			{
				gameManager.players[playerIndex].gameObject.SetActive(value: false);
				if (GlobalVariables.Instance.Mode == GameMode.StandardVersus)
				{
					gameManager.GetComponent<ScoreManager>().DeductPlayerScore(playerIndex);
				}
				else
				{
					gameManager.GetComponent<ScoreManager_Versus>().RemovePlayer(playerIndex);
				}
			}
		}
	}

	public override bool HandleMenuAction(MenuAction action)
	{
		// Updates stop before the action is matched and resume at the end only when no case
		// handled it.
		stopSendingUpdates = true;
		if (action == MenuAction.EndSong)
		{
			// The handler starts over so OnUpdate searches again in the next scene.
			Initialize();
			// Initialize has just cleared gameManager, so the GameManager is found again by type.
			UnityEngine.Object.FindObjectOfType<GameManager>().OnSongFinished();
			return true;
		}
		if (action == MenuAction.Play)
		{
			Initialize();
			FadeBehaviour.Instance.LoadScene("Gameplay", 0f);
			return true;
		}
		if (action == MenuAction.NextSong)
		{
			Initialize();
			// The index is advanced before the next song is read from the playlist.
			GlobalVariables.Instance.PlaylistIndex++;
			GlobalVariables.Instance.CurrentSong = SongLibrary.Playlist[GlobalVariables.Instance.PlaylistIndex];
			FadeBehaviour.Instance.LoadScene("Gameplay", 0f);
			return true;
		}
		if (action == MenuAction.Exit)
		{
			// Leaving gameplay resets the playlist and display settings and releases the loaded
			// song before returning to the main menu.
			Initialize();
			GlobalVariables.Instance.SongInfoVisible = true;
			GlobalVariables.Instance.ApplyFrameRate(true);
			GlobalVariables.Instance.ShowImageBackgrounds = false;
			GlobalVariables.Instance.PlaylistIndex = 0;
			SongLibrary.ResetPlaylist();
			BassAudioManager.Instance.ReleaseSong();
			FadeBehaviour.Instance.LoadScene("Main Menu", 0f);
			return true;
		}
		stopSendingUpdates = false;
		return false;
	}
}
