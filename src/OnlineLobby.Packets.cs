using CHNet;

/// <summary>
/// The packets the lobby reads and sends, each reused for every message of its type.
/// </summary>
public partial class OnlineLobby
{
	private ProfilePacket profilePacket = new ProfilePacket();

	private HostChangedPacket hostPacket = new HostChangedPacket();

	private LatencyPacket latencyPacket = new LatencyPacket();

	private ChartSettingsPacket chartSettingsPacket = new ChartSettingsPacket();

	private RateConfig connectedPacket = new RateConfig();

	private PeerDisconnectedPacket peerDisconnectedPacket = new PeerDisconnectedPacket();

	private LobbyStatusPacket statusPacket = new LobbyStatusPacket();

	private ChatPacket chatPacket = new ChatPacket();

	private MenuEventArgs menuEventPacket = new MenuEventArgs();

	private GameModePacket gameModePacket = new GameModePacket();

	/// <summary>
	/// The local slot a spectator gave up while joining; ResetSession gives it back there.
	/// </summary>
	private int spectatorSlotIndex;
}
