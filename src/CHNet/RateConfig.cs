using LiteNetLib.Utils;

/// <summary>
/// What the server tells a client that has joined: its slot, the host's slot, the game mode and the
/// server's tick rate in ticks per second.
/// </summary>
public class RateConfig : NetworkMessage
{
	public byte SlotIndex;

	public byte HostIndex;

	public GameMode Mode;

	public ushort TickRate;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.Connected;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(SlotIndex);
		writer.Put(HostIndex);
		writer.Put((byte)Mode);
		writer.Put(TickRate);
	}

	public override void Deserialize(NetDataReader reader)
	{
		SlotIndex = reader.GetByte();
		HostIndex = reader.GetByte();
		Mode = (GameMode)reader.GetByte();
		TickRate = reader.GetUShort();
	}
}
