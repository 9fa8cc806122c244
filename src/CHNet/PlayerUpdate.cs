using LiteNetLib.Utils;
using Newtonsoft.Json;

/// <summary>
/// A player's final stats at the end of a song, for the slot PlayerNumberInternal. The stats travel
/// as JSON of their public fields.
/// </summary>
public class PlayerUpdate : NetworkMessage
{
	public byte PlayerNumberInternal;

	public PlayerStats StrikeStatistics;

	public PlayerStats Stats
	{
		get
		{
			return StrikeStatistics;
		}
		set
		{
			StrikeStatistics = value;
		}
	}

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.PlayerUpdate;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(PlayerNumberInternal);
		writer.Put(JsonConvert.SerializeObject(StrikeStatistics, CHNet.ProfilePacket.JsonSettings));
	}

	public override void Deserialize(NetDataReader reader)
	{
		PlayerNumberInternal = reader.GetByte();
		StrikeStatistics = JsonConvert.DeserializeObject<PlayerStats>(reader.GetString(), CHNet.ProfilePacket.JsonSettings);
	}
}
