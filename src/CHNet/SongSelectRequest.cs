using LiteNetLib.Utils;

/// <summary>
/// A song picked by this client, by its index in the library it uploaded, and the speed in percent.
/// </summary>
public class SongSelectRequest : NetworkMessage
{
	public int SongIndex;

	public ushort SongSpeed;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.SongSelect;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(SongIndex);
		writer.Put(SongSpeed);
	}

	public override void Deserialize(NetDataReader reader)
	{
		SongIndex = reader.GetInt();
		SongSpeed = reader.GetUShort();
	}
}
