using LiteNetLib.Utils;

/// <summary>
/// A player's choice on the selection screens (instrument and difficulty while picking, the option
/// on the results); the server fills in the sender.
/// </summary>
public class PlayerSelectionPacket : NetworkMessage
{
	public byte PeerIndex;

	public byte Team;

	public int Selection;

	public byte PlayerNumber
	{
		get
		{
			return PeerIndex;
		}
		set
		{
			PeerIndex = value;
		}
	}

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.PlayerSelection;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(PeerIndex);
		writer.Put(Team);
		writer.Put(Selection);
	}

	public override void Deserialize(NetDataReader reader)
	{
		PeerIndex = reader.GetByte();
		Team = reader.GetByte();
		Selection = reader.GetInt();
	}
}
