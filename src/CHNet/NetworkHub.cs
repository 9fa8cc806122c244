/*
 * Keeps at most one parameterless handler per message type. Registering a type again replaces the
 * earlier handler, and Dispatch runs the registered one and returns false when a type has none.
 */
using System.Collections.Generic;

/// <summary>
/// The table of packet handlers by message type.
/// </summary>
public class NetworkHub
{
	private readonly Dictionary<NetMessageType, PacketHandler> handlers = new Dictionary<NetMessageType, PacketHandler>();

	public void RegisterHandler(NetMessageType type, PacketHandler handler)
	{
		handlers[type] = handler;
	}

	/// <summary>
	/// Same as RegisterHandler under a shorter name.
	/// </summary>
	public void RegHandler(NetMessageType type, PacketHandler handler)
	{
		RegisterHandler(type, handler);
	}

	public bool Dispatch(NetMessageType type)
	{
		PacketHandler handler;
		if (!handlers.TryGetValue(type, out handler))
		{
			return false;
		}
		handler();
		return true;
	}
}
