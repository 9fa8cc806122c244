/*
 * Sends the lobby's GameMode as a single byte, so Serialize and Deserialize must both keep to that
 * one-byte layout.
 */
using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The lobby's game mode.
	/// </summary>
	public class GameModePacket : NetworkMessage
	{
		public GameMode Mode;

		public override NetMessageType MessageType
		{
			get
			{
				return NetMessageType.GameModeChanged;
			}
		}

		public override void Serialize(NetDataWriter writer)
		{
			writer.Put((byte)Mode);
		}

		public override void Deserialize(NetDataReader reader)
		{
			// A byte outside the enum's five values still casts without error and yields an
			// undefined GameMode.
			Mode = (GameMode)reader.GetByte();
		}
	}
}
