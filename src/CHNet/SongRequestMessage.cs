using LiteNetLib.Utils;

/// <summary>
/// A song the server adds to every setlist: its hash, the slot of the player who asked for it and the
/// speed in percent.
/// </summary>
public class SongRequestMessage : NetworkMessage
{
	public SongHash songHash;

	public byte playerOnHost;

	public ushort SongSpeed;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.SongRequest;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		HashRequest.PutHash(writer, songHash);
		writer.Put(playerOnHost);
		writer.Put(SongSpeed);
	}

	public override void Deserialize(NetDataReader reader)
	{
		songHash = HashRequest.GetHash(reader);
		playerOnHost = reader.GetByte();
		SongSpeed = reader.GetUShort();
	}
}
