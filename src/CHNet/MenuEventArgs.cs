using LiteNetLib.Utils;

/// <summary>
/// A player's ready/continue signal in the current menu; the server fills in the sender.
/// </summary>
public class MenuEventArgs : NetworkMessage
{
	public byte PlayerIndex;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.MenuEvent;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(PlayerIndex);
	}

	public override void Deserialize(NetDataReader reader)
	{
		PlayerIndex = reader.GetByte();
	}
}
