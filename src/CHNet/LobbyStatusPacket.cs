/*
 * Sends one int under the LobbyStatus message type: Serialize writes it and Deserialize reads it
 * back.
 */
using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The number of spectators in the lobby.
	/// </summary>
	public class LobbyStatusPacket : NetworkMessage
	{
		public int LobbyStatus;

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.LobbyStatus;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put(LobbyStatus);
		}

		public override void Deserialize(NetDataReader reader)
		{
			// Must mirror Serialize, reading one four-byte int in the same order it was written.
			LobbyStatus = reader.GetInt();
		}
	}
}
