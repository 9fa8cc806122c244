using LiteNetLib.Utils;

/// <summary>
/// The library's hash and song count, sent after joining; the server answers with a sync start when
/// it needs the song list.
/// </summary>
public class HashRequest : NetworkMessage
{
	public const int HashSize = 16;

	public SongHash ʷʺʻʷʻʹʴʷʵʾʴ;

	public int ʿʳʶʹʴʼʿʿˁʾʷ;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.HashRequest;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		PutHash(writer, ʷʺʻʷʻʹʴʷʵʾʴ);
		writer.Put(ʿʳʶʹʴʼʿʿˁʾʷ);
	}

	public override void Deserialize(NetDataReader reader)
	{
		ʷʺʻʷʻʹʴʷʵʾʴ = GetHash(reader);
		ʿʳʶʹʴʼʿʿˁʾʷ = reader.GetInt();
	}

	/// <summary>
	/// A song hash on the wire: always 16 bytes.
	/// </summary>
	public static void PutHash(NetDataWriter writer, SongHash hash)
	{
		writer.Put(hash.ToArray());
	}

	public static SongHash GetHash(NetDataReader reader)
	{
		byte[] data = new byte[HashSize];
		reader.GetBytes(data, HashSize);
		SongHash hash = new SongHash();
		hash.SetData(data);
		return hash;
	}
}
