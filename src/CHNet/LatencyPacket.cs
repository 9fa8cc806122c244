using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The round trip time of each slot in milliseconds.
	/// </summary>
	public class LatencyPacket : NetworkMessage
	{
		public short[] PeerLatencies = new short[0];

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.Latency;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.PutArray(PeerLatencies);
		}

		public override void Deserialize(NetDataReader reader)
		{
			PeerLatencies = reader.GetShortArray();
		}
	}
}
