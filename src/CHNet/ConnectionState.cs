/// <summary>
/// The network manager's state; terminated (idle) is the state it starts in.
/// </summary>
public enum ConnectionState
{
	terminated,
	connecting,
	connected,
	hosting,
	in_state
}
