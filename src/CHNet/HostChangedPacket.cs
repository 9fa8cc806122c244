using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The slot of the lobby's new host.
	/// </summary>
	public class HostChangedPacket : NetworkMessage
	{
		public byte HostIndex;

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.HostChanged;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put(HostIndex);
		}

		public override void Deserialize(NetDataReader reader)
		{
			HostIndex = reader.GetByte();
		}
	}
}
