using System.Collections.Generic;
using LiteNetLib.Utils;

/// <summary>
/// One page of the library's song hashes, in library order, uploaded while syncing.
/// </summary>
public class PageBatch : NetworkMessage
{
	public byte ʳˁʸʴʹʾʺʸʴʸʹ;

	public IList<SongHash> ʷʲʶʶˁˁˀʳʸʺʺ;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.PageBatch;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(ʳˁʸʴʹʾʺʸʴʸʹ);
		for (int i = 0; i < ʳˁʸʴʹʾʺʸʴʸʹ; i++)
		{
			HashRequest.PutHash(writer, ʷʲʶʶˁˁˀʳʸʺʺ[i]);
		}
	}

	public override void Deserialize(NetDataReader reader)
	{
		ʳˁʸʴʹʾʺʸʴʸʹ = reader.GetByte();
		SongHash[] page = new SongHash[ʳˁʸʴʹʾʺʸʴʸʹ];
		for (int i = 0; i < page.Length; i++)
		{
			page[i] = HashRequest.GetHash(reader);
		}
		ʷʲʶʶˁˁˀʳʸʺʺ = page;
	}
}
