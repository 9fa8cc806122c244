using LiteNetLib.Utils;

/// <summary>
/// Base of the network packets; a bare one is a request without fields.
/// </summary>
public class NetworkMessage : INetMessage
{
	public virtual NetMessageType MessageType
	{
		get
		{
			return NetMessageType.Request;
		}
	}

	public virtual void Serialize(NetDataWriter writer)
	{
	}

	public virtual void Deserialize(NetDataReader reader)
	{
	}
}
