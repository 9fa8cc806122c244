using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// A chat line; the server fills in the sender's slot.
	/// </summary>
	public class ChatPacket : NetworkMessage
	{
		public byte SlotIndex;

		public string Message;

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.ChatMessage;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put(SlotIndex);
			writer.Put(Message ?? string.Empty);
		}

		public override void Deserialize(NetDataReader reader)
		{
			SlotIndex = reader.GetByte();
			Message = reader.GetString();
		}
	}
}
