using LiteNetLib.Utils;

/// <summary>
/// The reader of the message being handled: each call fills the given packet from it.
/// </summary>
public class SettingsStore
{
	private NetDataReader source;

	internal void SetSource(NetDataReader reader)
	{
		source = reader;
	}

	public void ReadInto<T>(T packet) where T : INetSerializable
	{
		packet.Deserialize(source);
	}

	public void Read<T>(T packet) where T : INetSerializable
	{
		ReadInto(packet);
	}

	public void RetrieveData<T>(T packet) where T : INetSerializable
	{
		ReadInto(packet);
	}

	public void ʿˀʸʵʾʻʺʵʳʵʺ<T>(T packet) where T : INetSerializable
	{
		ReadInto(packet);
	}
}
