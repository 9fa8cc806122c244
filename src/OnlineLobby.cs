/*
 * Holds the rest of the lobby client: the profile and host-change handlers, menu-handler
 * registration, outgoing team and menu-state packets, and a constructor that publishes the static
 * Instance. OnProfileUpdate patches an existing remote player, seats a new peer (raising
 * ChartIndex and calling OnPeerJoined), or renames an existing peer's menu. SetLocalState records
 * the action that OnLeave checks later.
 */
using System.Net.Sockets;
using CHNet;
using CHNet.Server;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class OnlineLobby : IConnectionClient
{
    public SongAvailabilityManager SongAvailability
    {
        get
        {
            return this.songAvailability;
        }
        private set
        {
            this.songAvailability = value;
        }
    }

    /// <summary>
    /// Ignores packets for the local slot and for out-of-range slots. An update packet is applied
    /// to the existing entity; otherwise a fresh entity is built from the full profile.
    /// </summary>
    public void OnProfileUpdate()
    {
        base.GetPacketProcessor().ReadInto<ProfilePacket>(profilePacket);
        if (profilePacket.SlotIndex == LocalPeerIndex)
        {
            Debug.Log("Received profile update for own peer");
            return;
        }
        if (!IsValidSlot((int)profilePacket.SlotIndex))
        {
            Debug.LogWarning("Received profile update for unknown slot " + profilePacket.SlotIndex);
            return;
        }
        PlayerSlot playerSlot = GlobalVariables.Instance.Players[(int)profilePacket.SlotIndex];
        if (profilePacket.IsUpdate)
        {
            profilePacket.ApplyTo(playerSlot.Entity);
            return;
        }
        // Captured before the entity is replaced, so a slot that was not remote-controlled counts
        // as a new peer.
        bool isNewPeer = !playerSlot.IsRemoteControlled;
        playerSlot.Entity = GlobalVariables.Instance.Analytics.CreatePlayerEntity(false, true);
        // ForceRemoteRighty is passed through to the profile reader.
        profilePacket.ReadProfile(playerSlot.Entity, (bool)GlobalVariables.Instance.ForceRemoteRighty);
        playerSlot.SlotIndex = profilePacket.SlotIndex;
        // This check only logs; execution continues below.
        if (playerSlot.Entity == null)
        {
            Debug.LogError("Profile update contains no profile!");
            Debug.LogError(profilePacket.Data.Length + " profile size");
        }
        if (isNewPeer)
        {
            GlobalVariables.Instance.ChartIndex++;
            this.OnPeerJoined(playerSlot);
            SongAvailability.ResetScan();
            return;
        }
        // For an existing peer, only the name on the matching menu changes, and no chat message is
        // posted.
        PlayerProfileMenu[] menus = Object.FindObjectsOfType<PlayerProfileMenu>();
        if (menus == null)
        {
            return;
        }
        for (int i = 0; i < menus.Length; i++)
        {
            if (menus[i].SlotIndex == playerSlot.SlotIndex)
            {
                menus[i].nameText.text = (string)playerSlot.Entity.playerName;
                return;
            }
        }
    }

    public void SetTeam(byte team)
    {
        this.playerSelectionPacket.Team = team;
        this.SendPacket(this.playerSelectionPacket, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Registers one screen handler for each of five menu actions.
    /// </summary>
    protected override void RegisterSerializers()
    {
        this.menuHandlers.Add(MenuAction.OnlineMenu, new OnlineMenuScreen());
        this.menuHandlers.Add(MenuAction.SongSelect, new MultiplayerSongSelect());
        this.menuHandlers.Add(MenuAction.PlayerSelection, new PlayerSelectionScreen());
        this.menuHandlers.Add(MenuAction.Gameplay, new GameplayController());
        this.menuHandlers.Add(MenuAction.Results, new MultiplayerResults());
    }

    /// <summary>
    /// When this client becomes host, the current handler's OnLeave runs before the announcement.
    /// </summary>
    private void OnHostChanged()
    {
        base.GetPacketProcessor().ReadInto<HostChangedPacket>(hostPacket);
        this.HostPeerIndex = hostPacket.HostIndex;
        if (this.IsHost)
        {
            this.GetCurrentHandler().OnLeave();
            CHNetChatBox.AppendChatMessage("onbecomehost", "8EDC4F", true);
        }
    }

    public override void OnServerMessage(string message)
    {
        CHNetChatBox.AppendChatMessage(message, "8EDC4F", true);
    }

    /// <summary>
    /// Returns the packet's own array, which each latency read refreshes.
    /// </summary>
    public short[] PeerLatencies
    {
        get
        {
            return this.latencyPacket.PeerLatencies;
        }
    }

    public int LobbyStatus
    {
        get
        {
            return this.lobbyStatus;
        }
        private set
        {
            this.lobbyStatus = value;
        }
    }

    /// <summary>
    /// Announces the connection only when there is no primary client.
    /// </summary>
    public override void OnConnectSuccess(NetConnection connection)
    {
        if (!CHNetManager.Instance.HasPrimaryClient)
        {
            CHNetChatBox.AppendChatMessage("connectsuccess", "8EDC4F", true);
        }
    }

    /// <summary>
    /// The most recently constructed lobby becomes Instance.
    /// </summary>
    public OnlineLobby(ConnectionSettings settings)
    {
        OnlineLobby.Instance = this;
        this.connectionSettings = settings;
    }

    /// <summary>
    /// Stores the action in menuStatePacket, which OnLeave checks later.
    /// </summary>
    public void SetLocalState(MenuAction action)
    {
        this.menuStatePacket.Action = action;
        this.SendPacket(this.menuStatePacket, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// Loads the received chart settings into the local profile.
    /// </summary>
    private void OnChartSettings()
    {
        base.GetPacketProcessor().ReadInto<ChartSettingsPacket>(chartSettingsPacket);
        GlobalVariables.Instance.Profile.LoadData(chartSettingsPacket);
    }

    private PlayerSelectionPacket playerSelectionPacket = new PlayerSelectionPacket();

    public static OnlineLobby Instance;

    private ConnectionSettings connectionSettings;
}
