/// <summary>
/// Runs for one received message; the handler reads the packet through the lobby's reader.
/// </summary>
public delegate void PacketHandler();
