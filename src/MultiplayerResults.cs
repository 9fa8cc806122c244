using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results screen: shows ready, quit and selection states on each player's stats box.
/// </summary>
internal class MultiplayerResults : OnlineSettingsBase {
    private PlayerStatsBox[] PlayerStatsBoxesMultiplayer;

    // A message that comes before OnUpdate has filled the box array (or after leaving cleared it)
    // looks the boxes up itself.
    private PlayerStatsBox[] Boxes => PlayerStatsBoxesMultiplayer ?? FindObjectsOfType<PlayerStatsBox>();

    public override void OnUpdate() {
        // Boxes are looked up lazily on the first update that finds any; the lookup frame does
        // nothing else.
        if (PlayerStatsBoxesMultiplayer == null || PlayerStatsBoxesMultiplayer.Length == 0) {
            PlayerStatsBoxesMultiplayer = FindObjectsOfType<PlayerStatsBox>();
            return;
        }
        // Spectators send the menu event once per visit; the flag is reset in OnExit so the
        // next visit sends it again.
        if (OnlineLobby.Instance.IsSpectator && !readySent) {
            readySent = true;
            OnlineLobby.Instance.SendMenuEvent();
        }
    }

    public override void OnExit() {
        readySent = false;
        // The boxes belong to this visit's results scene; the next visit looks them up again.
        PlayerStatsBoxesMultiplayer = null;
    }

    protected override void RegisterHandlers() {
        NetworkHub.RegHandler(NetMessageType.PlayerSelection, OnPlayerSelection);
    }

    public override void OnPlayerReady(MenuEventArgs args) {
        foreach (var box in Boxes) {
            if (box.TestedPlayerNum == args.PlayerIndex) {
                box.SetStatus("Ready");
            }
        }
    }

    private PlayerSelectionPacket selectionPacket = new PlayerSelectionPacket();

    public override void OnPlayerQuit(int playerIndex) {
        foreach (var box in Boxes) {
            if (box.TestedPlayerNum == playerIndex) {
                box.SetStatus("netQuit");
            }
        }
    }

    private bool readySent = false;

    public override bool HandleAction(MenuAction action) {
        if(action == MenuAction.RetryCancel) {
            FindObjectOfType<EndOfSong>().ReturnToSongSelect();
            SongLibrary.ResetSetlist();
            GlobalVariables.Instance.SongInfoVisible = false;
            GlobalVariables.Instance.ShowFps = true;
            return true;
        }
        if(action == MenuAction.EndShow) {
            FindObjectOfType<EndOfSong>().ReturnToSongSelect();
            SongLibrary.ResetSetlist();
            // Clearing the array forces a fresh lookup on the next OnUpdate after leaving the
            // results.
            PlayerStatsBoxesMultiplayer = null;
            return true;
        }
        if(action == MenuAction.ExitLobby) {
            FindObjectOfType<EndOfSong>().LeaveLobby();
            PlayerStatsBoxesMultiplayer = null;
            return true;
        }
        return false;
    }

    public override void OnLeave() {
    }

    private void OnPlayerSelection() {
        // Reuses one packet instance; its fields hold the latest selection only.
        GetPacket().RetrieveData<PlayerSelectionPacket>(selectionPacket);
        foreach (var box in Boxes) {
            if (box.TestedPlayerNum == selectionPacket.PlayerNumber) {
                box.SetSelection(selectionPacket.Selection);
            }
        }
    }
}
