using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The slot of a player who left the lobby.
	/// </summary>
	public class PeerDisconnectedPacket : NetworkMessage
	{
		public byte SlotIndex;

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.PeerDisconnected;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put(SlotIndex);
		}

		public override void Deserialize(NetDataReader reader)
		{
			SlotIndex = reader.GetByte();
		}
	}
}
