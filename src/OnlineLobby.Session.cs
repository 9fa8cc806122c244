/*
 * Drives the client side of an online lobby session: it connects to a server with a payload
 * describing the local player, then reacts to incoming packets by updating the shared player slots
 * in GlobalVariables, the profile menus and the chat box. Local choices go back to the server as
 * packets. TryStartHosting creates SongAvailability, sends the connect request and begins the
 * session. RegisterHandlers routes each message type to an On... method, and most of these first
 * read their data into a reused packet field. ResetSession undoes the session state, puts a
 * spectator's moved slot back and returns to the main menu; it runs when a connection fails and on
 * leaving when no menu handler fits.
 */
using CHNet;
using CHNet.Server;
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Net;
using System.Net.Sockets;
using UnityEngine.SceneManagement;
using LiteNetLib;

public partial class OnlineLobby : IConnectionClient
{
    /// <summary>
    /// Handles the server's welcome by taking the assigned slot, the host slot, the game mode and
    /// the tick rate. When the assigned slot differs from the one picked in ConnectToServer, it
    /// swaps the two player slots and the positions of their profile menus, so the local player's
    /// data follows the new index.
    /// </summary>
    private void OnConnected()
    {
        base.GetPacketProcessor().ReadInto<RateConfig>(connectedPacket);
        int oldPlayerID = this.LocalPeerIndex;
        this.LocalPeerIndex = connectedPacket.SlotIndex;
        this.HostPeerIndex = connectedPacket.HostIndex;
        GlobalVariables.Instance.Mode = connectedPacket.Mode;
        GameObject.Find("OnlineMenu").GetComponent<OnlineMenu>().RefreshGameMode();
        CHNetManager.Instance.HandleConnected(connectedPacket);
        // Sets the update interval in milliseconds from the server's tick rate; for example, a
        // tick rate of 20 gives 50.
        LobbyNetwork.UpdateTime = 1000 / connectedPacket.TickRate;
        SongAvailability.SendHashRequest();
        // Spectators skip the swap, because ConnectToServer has already replaced their slot with
        // an empty one.
        if (oldPlayerID != this.LocalPeerIndex && !this.IsSpectator && IsValidSlot(this.LocalPeerIndex))
        {
            // For example, if the local player was at 0 and is assigned 2, the data at 0 moves to
            // 2 and whatever was at 2 moves to 0. Only the new slot gets its SlotIndex rewritten.
            PlayerSlot previousSlot = GlobalVariables.Instance.Players[this.LocalPeerIndex];
            GlobalVariables.Instance.Players[this.LocalPeerIndex] = GlobalVariables.Instance.Players[oldPlayerID];
            GlobalVariables.Instance.Players[oldPlayerID] = previousSlot;
            GlobalVariables.Instance.Players[this.LocalPeerIndex].SlotIndex = this.LocalPeerIndex;
            PlayerProfileMenu oldMenu = null;
            PlayerProfileMenu newMenu = null;
            // Every menu except the old slot's has its name cleared and its colour set back to
            // white.
            foreach (PlayerProfileMenu playerProfileMenu in Object.FindObjectsOfType<PlayerProfileMenu>())
            {
                if (playerProfileMenu.SlotIndex == oldPlayerID)
                {
                    oldMenu = playerProfileMenu;
                }
                else
                {
                    if (playerProfileMenu.SlotIndex == this.LocalPeerIndex)
                    {
                        newMenu = playerProfileMenu;
                    }
                    playerProfileMenu.nameText.text = "";
                    playerProfileMenu.nameText.color = Color.white;
                }
            }
            // If either menu is not found, the slot data stays swapped but the menus keep their
            // positions and indices, and the highlight below is skipped.
            if (oldMenu == null || newMenu == null)
            {
                return;
            }
            // Exchanges the screen positions and slot indices, so the menu that shows the local
            // player sits where the new slot's menu was.
            Vector2 anchoredPosition = oldMenu.GetComponent<RectTransform>().anchoredPosition;
            oldMenu.GetComponent<RectTransform>().anchoredPosition = newMenu.GetComponent<RectTransform>().anchoredPosition;
            newMenu.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
            oldMenu.SlotIndex = this.LocalPeerIndex;
            newMenu.SlotIndex = oldPlayerID;
            return;
        }
        // Reached only when no swap happened; spectators pass -1.
        PlayerProfileMenu.HighlightLocalSlot(this.IsSpectator ? -1 : this.LocalPeerIndex);
    }

    public bool IsHost
    {
        get
        {
            return this.LocalPeerIndex == this.HostPeerIndex;
        }
    }

    /// <summary>
    /// Reads the latency packet even when the canvas is missing, so PeerLatencies stays current. It
    /// then lists each remote-controlled player among the first four slots as a name and a latency,
    /// such as "name [42]", one per line.
    /// </summary>
    private void OnLatencyUpdate()
    {
        GameObject gameObject = GameObject.Find("Main Canvas");
        base.GetPacketProcessor().ReadInto<LatencyPacket>(latencyPacket);
        if (gameObject)
        {
            Transform transform = gameObject.transform.Find("OnlineMenu");
            if (!transform)
            {
                return;
            }
            string text = "";
            for (int i = 0; i < 4; i++)
            {
                // The length check keeps a short latency array from being indexed past its end.
                if (GlobalVariables.Instance.Players[i].IsRemoteControlled && i < this.PeerLatencies.Length)
                {
                    text = text + GlobalVariables.Instance.Players[i].Entity.playerName.CurrentValueNoTags + string.Format(" [{0}]\n", this.PeerLatencies[i]);
                }
            }
            transform.GetComponent<OnlineMenu>().latencyText.text = text;
        }
    }

    public void SendMenuEvent()
    {
        this.SendPacket(this.menuEventPacket, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Handles a peer leaving. Unknown slots are logged and ignored; otherwise the name is
    /// announced, the slot's entity is cleared, and the current menu handler and song availability
    /// are told.
    /// </summary>
    private void OnPeerDisconnected()
    {
        base.GetPacketProcessor().ReadInto<PeerDisconnectedPacket>(peerDisconnectedPacket);
        if (!IsValidSlot((int)this.peerDisconnectedPacket.SlotIndex))
        {
            Debug.LogWarning("Received disconnect for unknown slot " + this.peerDisconnectedPacket.SlotIndex);
            return;
        }
        // The name is read here, before the entity is cleared below.
        string playerName = GlobalVariables.Instance.Players[(int)this.peerDisconnectedPacket.SlotIndex].Entity.playerName.CurrentValueNoTags;
        CHNetChatBox.AppendChatMessage(LocalizationManager.Instance.GetLanguageText("peerdisconnect") + " " + playerName, "8EDC4F", false);
        // This decrement pairs with the increment in OnProfileUpdate when a new peer arrives.
        GlobalVariables.Instance.ChartIndex--;
        GlobalVariables.Instance.Players[(int)this.peerDisconnectedPacket.SlotIndex].Entity = null;
        this.GetCurrentHandler().OnPlayerQuit((int)this.peerDisconnectedPacket.SlotIndex);
        SongAvailability.ResetScan();
    }

    public int LocalPeerIndex
    {
        get
        {
            return this.localPeerIndex;
        }
        private set
        {
            this.localPeerIndex = value;
        }
    }

    /// <summary>
    /// Tears the session down and fades back to the main menu. It drops remote players from the
    /// first four slots, puts back a spectator's own slot, and resets the song library, audio,
    /// connections and frame rate.
    /// </summary>
    public void ResetSession()
    {
        for (int i = 0; i < 4; i++)
        {
            // A slot is emptied only if it is remote-controlled and its entity is a remote player.
            // Each emptied slot lowers ChartIndex, as OnPeerDisconnected does.
            if (GlobalVariables.Instance.Players[i].IsRemoteControlled && GlobalVariables.Instance.Players[i].Entity.isRemotePlayer)
            {
                GlobalVariables.Instance.ChartIndex--;
                GlobalVariables.Instance.Players[i].Entity = null;
            }
            // A seat left without a player (dropped here or by a peer that left earlier) no longer
            // shows on the player selection.
            GlobalVariables.Instance.Players[i].IsActive &= GlobalVariables.Instance.Players[i].Entity != null;
        }
        // Puts back the slot that ConnectToServer moved to PrimaryPlayer, at the index saved in
        // spectatorSlotIndex.
        if (IsSpectator)
        {
            GlobalVariables.Instance.Players[this.spectatorSlotIndex] = GlobalVariables.Instance.PrimaryPlayer;
            GlobalVariables.Instance.PrimaryPlayer = null;
        }
        GlobalVariables.Instance.SongInfoVisible = false;
        GlobalVariables.Instance.PlaylistActive = false;
        GlobalVariables.Instance.ShowFps = true;
        SongLibrary.ClearOnlineSongs();
        SongLibrary.ResetSetlist();
        // Turns the local library back on after TryStartHosting turned it off.
        SongLibrary.SetLocalLibraryEnabled(true);
        BassAudioManager.Instance.ReleaseSong();
        CHNetManager.Instance.ResetConnections();
        GlobalVariables.Instance.ApplyFrameRate(true);
        CHNetChatBox.AppendChatMessage("netwelcome", "8EDC4F", true);
        SongLibrary.Refresh();
        FadeBehaviour.Instance.FadeToScene("Main Menu", 1f);
    }

    /// <summary>
    /// Makes the same comparison as IsHost.
    /// </summary>
    public bool CheckIsHost()
    {
        return this.LocalPeerIndex == this.HostPeerIndex;
    }

    /// <summary>
    /// Bounds check against the player list, used before indexing with slot numbers received from
    /// the server.
    /// </summary>
    private static bool IsValidSlot(int index)
    {
        return index >= 0 && index < GlobalVariables.Instance.Players.Count;
    }

    private void OnLobbyStatus()
    {
        base.GetPacketProcessor().ReadInto<LobbyStatusPacket>(statusPacket);
        this.LobbyStatus = statusPacket.LobbyStatus;
    }

    /// <summary>
    /// SongAvailability must exist before ConnectToServer and BeginSession, because RegisterHandlers
    /// binds its methods directly.
    /// </summary>
    public bool TryStartHosting()
    {
        if (!LobbyNetwork.Initialize())
        {
            return false;
        }
        // The status is cleared here; later values come from OnLobbyStatus.
        this.LobbyStatus = 0;
        SongAvailability = new SongAvailabilityManager(this.GetPacketProcessor());
        // The local library stays off while online, and ResetSession turns it back on.
        SongLibrary.SetLocalLibraryEnabled(false);
        // The connect request is sent before BeginSession starts the session.
        this.ConnectToServer();
        base.BeginSession();
        return true;
    }

    /// <summary>
    /// Messages are only recycled here; typed messages reach the On... methods through the
    /// registrations in RegisterHandlers.
    /// </summary>
    public override void OnPacketReceived(ReceivedMessage message)
    {
        message.Recycle();
    }

    /// <summary>
    /// Builds the connect payload and starts the connection. The first remote-controlled slot
    /// becomes the local index; if no slot is remote-controlled, LocalPeerIndex keeps its previous
    /// value.
    /// </summary>
    private void ConnectToServer()
    {
        for (int i = 0; i < GlobalVariables.Instance.Players.Count; i++)
        {
            if (GlobalVariables.Instance.Players[i].IsRemoteControlled)
            {
                this.LocalPeerIndex = i;
                break;
            }
        }
        // The connect payload order (version hash, password, spectator flag, then name or profile
        // bytes) is what the server reads, so it must not be rearranged.
        this.GetConnectWriter().Reset();
        this.GetConnectWriter().Put(CHNetManager.Instance.VersionHash);
        this.GetConnectWriter().Put(this.connectionSettings.GetPassword());
        CHNetChatBox.ClearLogAndShow();
        // A spectator's real slot is moved to PrimaryPlayer and replaced by an empty one;
        // ResetSession puts it back at the same index.
        if (this.IsSpectator)
        {
            this.spectatorSlotIndex = this.LocalPeerIndex;
            GlobalVariables.Instance.PrimaryPlayer = GlobalVariables.Instance.Players[this.LocalPeerIndex];
            GlobalVariables.Instance.Players[this.LocalPeerIndex] = new PlayerSlot();
            CHNetChatBox.AppendChatMessage("joinasspectator", "8EDC4F", true);
            this.GetConnectWriter().Put(true);
            this.GetConnectWriter().Put(GlobalVariables.Instance.PrimaryPlayer.Entity.playerName.CurrentValueNoTags);
        }
        else
        {
            this.GetConnectWriter().Put(false);
            profilePacket.WriteProfile(GlobalVariables.Instance.Players[this.LocalPeerIndex].Entity);
            this.GetConnectWriter().PutBytesWithLength(profilePacket.Data);
            CHNetChatBox.AppendChatMessage("joinasplayer", "8EDC4F", true);
        }
        // The any-address string is replaced with the loopback address before connecting.
        if (this.connectionSettings.GetAddress() == IPAddress.Any.ToString())
        {
            this.connectionSettings.SetAddress("127.0.0.1");
        }
        // A preset endpoint takes precedence over the address and port.
        if (this.connectionSettings.EndPoint != null)
        {
            LobbyNetwork.Connect(this.connectionSettings.EndPoint, this.GetConnectWriter());
        }
        else
        {
            LobbyNetwork.Connect(this.connectionSettings.GetAddress(), (int)this.connectionSettings.GetPort(), this.GetConnectWriter());
        }
        GlobalVariables.Instance.Profile.IsLoaded = false;
    }

    private void OnChatMessage()
    {
        base.GetPacketProcessor().ReadInto<ChatPacket>(chatPacket);
        CHNetChatBox.AppendPlayerMessage(chatPacket.SlotIndex, chatPacket.Message);
    }

    private void OnMenuEvent()
    {
        base.GetPacketProcessor().ReadInto<MenuEventArgs>(menuEventPacket);
        this.GetCurrentHandler().OnPlayerReady(menuEventPacket);
    }

    public override void OnConnectionRequest(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    /// <summary>
    /// Maps the failure reason to a localization key, shows it in red and always resets the
    /// session. For a rejection, the deny reason is the first byte of the additional data.
    /// </summary>
    public override void OnConnectionFailed(NetConnection connection, DisconnectInfo disconnectInfo)
    {
        string text = string.Empty;
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.ConnectionFailed:
                text = "connectionfailed";
                break;
            case DisconnectReason.ConnectionRejected:
                switch ((DenyReason)disconnectInfo.AdditionalData.GetByte())
                {
                    // Both server-full reasons share one message.
                    case DenyReason.ServerFull:
                    case DenyReason.ServerFull2:
                        text = "fullserver";
                        break;
                    case DenyReason.NoPlayersToSpectate:
                        text = "noplayerstospectate";
                        break;
                    case DenyReason.WrongServerVersion:
                        text = "wrongserverversion";
                        break;
                    case DenyReason.Closed:
                        text = "serverunjoinable";
                        break;
                    case DenyReason.WrongServerPassword:
                        text = "wrongserverpassword";
                        break;
                }
                break;
            case DisconnectReason.HostUnreachable:
                text = "serverunreachable";
                break;
            case DisconnectReason.RemoteConnectionClose:
                text = "connectionclosed";
                break;
            case DisconnectReason.Timeout:
                text = "connectiontimeout";
                break;
        }
        CHNetChatBox.AppendChatMessage(LocalizationManager.Instance.GetLanguageText(text), "FF0000", false);
        this.ResetSession();
    }

    public int HostPeerIndex
    {
        get
        {
            return this.hostPeerIndex;
        }
        private set
        {
            this.hostPeerIndex = value;
        }
    }

    /// <summary>
    /// Read from the connection settings on each access rather than stored.
    /// </summary>
    public bool IsSpectator
    {
        get
        {
            return this.connectionSettings.IsSpectating();
        }
    }

    private void OnGameModeChanged()
    {
        base.GetPacketProcessor().ReadInto<GameModePacket>(gameModePacket);
        GlobalVariables.Instance.Mode = gameModePacket.Mode;
        GameObject.Find("OnlineMenu").GetComponent<OnlineMenu>().RefreshGameMode();
    }

    /// <summary>
    /// Called from OnProfileUpdate for a slot that was not remote-controlled before. The join
    /// message is posted only if a profile menu with the slot's index exists.
    /// </summary>
    protected void OnPeerJoined(PlayerSlot playerSlot)
    {
        // The seat of a joined player shows on the player selection.
        playerSlot.IsActive = true;
        foreach (PlayerProfileMenu playerProfileMenu in Object.FindObjectsOfType<PlayerProfileMenu>())
        {
            if (playerProfileMenu.SlotIndex == playerSlot.SlotIndex)
            {
                playerProfileMenu.nameText.text = playerSlot.Entity.playerName.CurrentValueNoTags;
                playerProfileMenu.nameText.color = Color.green;
                CHNetChatBox.AppendChatMessage(LocalizationManager.Instance.GetLanguageText("peerjoined") + " " + playerProfileMenu.nameText.text, "8EDC4F", false);
                return;
            }
        }
        return;
    }

    /// <summary>
    /// Copies the settings into the reused packet, narrowing HopoFrequency to ushort and
    /// MultiplierNote to byte for sending.
    /// </summary>
    public void SendChartSettings(ChartSettings chartSettings)
    {
        this.chartSettingsPacket.HopoFrequency = (ushort)chartSettings.HopoFrequency;
        this.chartSettingsPacket.Speed = chartSettings.Speed;
        this.chartSettingsPacket.EighthnoteHopo = chartSettings.EighthnoteHopo;
        this.chartSettingsPacket.MultiplierNote = (byte)chartSettings.MultiplierNote;
        this.chartSettingsPacket.Delay = chartSettings.Delay;
        this.chartSettingsPacket.VideoStartTime = chartSettings.VideoStartTime;
        this.chartSettingsPacket.EndEvents = chartSettings.EndEvents;
        this.SendPacket(this.chartSettingsPacket, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// SendReady and RequestJoin both send an empty NetworkMessage and differ only in delivery
    /// mode.
    /// </summary>
    public void SendReady()
    {
        this.SendPacket(new NetworkMessage(), DeliveryMode.ReliableUnordered, 0);
    }

    public override void OnSystemMessage(string message, string color)
    {
        CHNetChatBox.AppendChatMessage(message, color, true);
    }

    /// <summary>
    /// SetPlayerProfile writes the full profile and UpdateProfile writes only the update form; both
    /// reuse profilePacket. OnProfileUpdate tells incoming packets apart by IsUpdate.
    /// </summary>
    public void SetPlayerProfile(PlayerEntity entity)
    {
        profilePacket.WriteProfile(entity);
        this.SendPacket(profilePacket, DeliveryMode.ReliableOrdered, 0);
    }

    public void SetGameMode(GameMode mode)
    {
        gameModePacket.Mode = mode;
        this.SendPacket(gameModePacket, DeliveryMode.ReliableOrdered, 0);
    }

    public void UpdateProfile(PlayerEntity entity)
    {
        profilePacket.WriteUpdate(entity);
        this.SendPacket(profilePacket, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendChatMessage(string message)
    {
        chatPacket.Message = message;
        this.SendPacket(chatPacket, DeliveryMode.ReliableOrdered, 0);
    }

    public void SendHeartbeat()
    {
        this.SendPacket(new HeartbeatPacket(), DeliveryMode.ReliableOrdered, 0);
    }

    protected override void RegisterHandlers()
    {
        // Each message type is mapped to exactly one handler.
        NetworkHub.RegisterHandler(NetMessageType.Connected, new PacketHandler(OnConnected));
        NetworkHub.RegisterHandler(NetMessageType.Leave, new PacketHandler(this.OnLeave));
        NetworkHub.RegisterHandler(NetMessageType.ProfileUpdate, new PacketHandler(OnProfileUpdate));
        // Passes the SongAvailability methods by value, so a manager created later is not wired in;
        // it must already be set when handlers are registered.
        NetworkHub.RegisterHandler(NetMessageType.SongAvailability, new PacketHandler(SongAvailability.UpdateAvailability));
        NetworkHub.RegisterHandler(NetMessageType.SyncStart, new PacketHandler(SongAvailability.BeginSync));
        NetworkHub.RegisterHandler(NetMessageType.MenuEvent, new PacketHandler(OnMenuEvent));
        NetworkHub.RegisterHandler(NetMessageType.PeerDisconnected, new PacketHandler(OnPeerDisconnected));
        NetworkHub.RegisterHandler(NetMessageType.GameModeChanged, new PacketHandler(OnGameModeChanged));
        NetworkHub.RegisterHandler(NetMessageType.ChatMessage, new PacketHandler(OnChatMessage));
        NetworkHub.RegisterHandler(NetMessageType.Latency, new PacketHandler(OnLatencyUpdate));
        NetworkHub.RegisterHandler(NetMessageType.LobbyStatus, new PacketHandler(OnLobbyStatus));
        NetworkHub.RegisterHandler(NetMessageType.ChartSettings, new PacketHandler(OnChartSettings));
        NetworkHub.RegisterHandler(NetMessageType.HostChanged, new PacketHandler(OnHostChanged));
    }

    /// <summary>
    /// After the base leave handling, the session is reset when HasHandler reports no handler for
    /// the action last sent by SetLocalState.
    /// </summary>
    protected override void OnLeave()
    {
        base.OnLeave();
        if (!this.HasHandler(this.menuStatePacket.Action))
        {
            this.ResetSession();
        }
    }

    public void RequestJoin()
    {
        this.SendPacket(new NetworkMessage(), DeliveryMode.ReliableOrdered, 0);
    }

    private SongAvailabilityManager songAvailability;

    private int localPeerIndex;

    private int hostPeerIndex;

    private int lobbyStatus;
}
