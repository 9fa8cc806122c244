/*
 * Drives the song-select screen during an online session. Each update continues the lobby's song
 * availability sync, and registered handlers react to song requests and ready messages from the
 * network. Local ready state and song choices are sent with ReliableOrdered delivery. Incoming and
 * outgoing ready messages share one PlayerReadyMessage instance, so a received message overwrites
 * the flag that SetReady last stored.
 */
using System;
using StrikeCore;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using YamlDotNet.Serialization;

public class MultiplayerSongSelect : OnlineSettingsBase {
    public override void OnUpdate() {
        OnlineLobby.Instance.SongAvailability.ContinueSync();
    }

    public override void OnExit() {
    }

    protected override void RegisterHandlers() {
        NetworkHub.RegHandler(NetMessageType.SongRequest, OnSongRequest);
        NetworkHub.RegHandler(NetMessageType.PlayerReady, OnReadyMessage);
    }
    public override void OnPlayerReady(MenuEventArgs args) {
    }

    /// <summary>
    /// Predicate for SongLibrary.Songs.Find; reads the field receivedRequest, so it only matches
    /// after OnSongRequest has filled it.
    /// </summary>
    private bool IsRequestedSong(SongEntry song) {
	return song.checksum.Equals(receivedRequest.songHash);
    }

    /// <summary>
    /// Looks up the requested song by checksum and labels it with a local player's name or "Host".
    /// It then appends it to the scene's SetlistMenu with the requested speed. A hash with no
    /// matching song is logged and dropped.
    /// </summary>
    void OnSongRequest() {
	// Packet contents are copied into the reused request instance, so each request overwrites the
	// previous one.
	GetPacket().RetrieveData<SongRequestMessage>(receivedRequest);
        SongEntry songEntry = SongLibrary.Songs.Find(IsRequestedSong);
        string name = "";

        // For example, with two local players, a playerOnHost of 1 takes the name of Players[1],
        // while 2 falls back to "Host".
        if (receivedRequest.playerOnHost < GlobalVariables.Instance.Players.Count)
            name = GlobalVariables.Instance.Players[(int)receivedRequest.playerOnHost].Entity.playerName.CurrentValueDisplay;
        else
            name = "Host";

        if (songEntry == null)
        {
            Debug.LogError("Server tried adding a song that doesn't exist!");
            return;
        }

        FindObjectOfType<SetlistMenu>().AddSong(songEntry, receivedRequest.SongSpeed, name);
    }

    public override void OnPlayerQuit(int playerIndex) {
        PlayerProfileMenu.Show(playerIndex, string.Empty);
    }

    public override void OnLeave() {
    }

    /// <summary>
    /// Returns true only for RetryCancel and Back, each forwarded to the scene's SongSelect; any
    /// other action returns false so the caller can handle it.
    /// </summary>
    public override bool HandleAction(MenuAction action) {
        if(action == MenuAction.RetryCancel) {
            FindObjectOfType<SongSelect>().SelectCurrent();
            return true;
        }
        else if(action == MenuAction.Back) {
            FindObjectOfType<SongSelect>().GoBack();
            return true;
        }
        return false;
    }

    public void SetReady(bool isReady) {
        ready.IsReady = isReady;
        OnlineLobby.Instance.Send(ready, DeliveryMode.ReliableOrdered, 0);
    }

    public void SelectSong(SongEntry song) {
        // Outgoing choices identify the song by its library index, while incoming requests
        // identify it by checksum.
        songRequest.SongIndex = SongLibrary.IndexOf(song);
        songRequest.SongSpeed = (ushort)((NumericGameSetting<int>)GlobalVariables.Instance.SongSpeed).CurrentValue;
	OnlineLobby.Instance.Send(songRequest, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// The received flag decides between clearing the setlist and RemoveLastSongPercent, and it
    /// replaces whatever SetReady last wrote into the shared instance.
    /// </summary>
    private void OnReadyMessage() {
        GetPacket().RetrieveData<PlayerReadyMessage>(ready);
        SetlistMenu setlist = FindObjectOfType<SetlistMenu>();
        if (ready.IsReady) {
            setlist.ClearSetlist(false);
            return;
        }
        setlist.RemoveLastSongPercent();
    }

    private SongRequestMessage receivedRequest = new SongRequestMessage();
    private PlayerReadyMessage ready = new PlayerReadyMessage();
    private SongSelectRequest songRequest = new SongSelectRequest();
}
