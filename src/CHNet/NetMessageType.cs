/// <summary>
/// The first byte of every message.
/// </summary>
public enum NetMessageType : byte
{
	/// <summary>
	/// Values count up from 0 in declaration order, so inserting or reordering a member changes the
	/// byte of every later type, and a peer that uses the old order misreads them.
	/// </summary>
	Connected,
	Leave,
	ProfileUpdate,
	SongAvailability,
	SyncStart,
	MenuEvent,
	PeerDisconnected,
	GameModeChanged,
	ChatMessage,
	Latency,
	LobbyStatus,
	ChartSettings,
	HostChanged,
	PlayerSelection,
	SongStart,
	PlayerUpdate,
	PlaybackState,
	SongStop,
	SongRequest,
	PlayerReady,
	HashRequest,
	PageBatch,
	SongSelect,
	Request,
	Heartbeat,
	ServerMessage
}
