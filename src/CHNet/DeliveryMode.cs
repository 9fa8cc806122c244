/// <summary>
/// Send guarantees that callers choose from; LobbyNetwork.ToMethod turns Reliable into LiteNetLib's
/// ReliableUnordered and maps the others by name.
/// </summary>
public enum DeliveryMode
{
	ReliableOrdered,
	ReliableUnordered,
	ReliableSequenced,
	Sequenced,
	Reliable
}
