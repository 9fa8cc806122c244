using LiteNetLib.Utils;

/// <summary>
/// The setlist is ready to play (true) or its last request was taken back (false).
/// </summary>
public class PlayerReadyMessage : NetworkMessage
{
	public bool IsReady;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.PlayerReady;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(IsReady);
	}

	public override void Deserialize(NetDataReader reader)
	{
		IsReady = reader.GetBool();
	}
}
