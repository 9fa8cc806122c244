using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The menu the lobby moves to, or the action the current menu takes: sent by the host, relayed by the server to every client.
	/// </summary>
	public class MenuStatePacket : NetworkMessage
	{
		public MenuAction Action;

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.Leave;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put((byte)Action);
		}

		public override void Deserialize(NetDataReader reader)
		{
			Action = (MenuAction)reader.GetByte();
		}
	}
}
