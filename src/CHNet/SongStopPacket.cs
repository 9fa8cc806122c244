using LiteNetLib.Utils;

/// <summary>
/// A player's song stopped (failed or quit); the server fills in the sender.
/// </summary>
public class SongStopPacket : NetworkMessage
{
	public byte PeerIndex;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.SongStop;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(PeerIndex);
	}

	public override void Deserialize(NetDataReader reader)
	{
		PeerIndex = reader.GetByte();
	}
}
