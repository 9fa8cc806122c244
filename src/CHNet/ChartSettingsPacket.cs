using LiteNetLib.Utils;

namespace CHNet
{
	/// <summary>
	/// The host's song.ini settings for the song about to be played: the song metadata itself, sent
	/// field by field.
	/// </summary>
	public class ChartSettingsPacket : ArchivedSongMetaData, INetMessage
	{
		public bool EighthnoteHopo
		{
			get
			{
				return EighthNoteHopo;
			}
			set
			{
				EighthNoteHopo = value;
			}
		}

		public NetMessageType MessageType
		{
			get
			{
				return NetMessageType.ChartSettings;
			}
		}

		public void Serialize(NetDataWriter writer)
		{
			writer.Put(EighthNoteHopo);
			writer.Put(MultiplierNote);
			writer.Put(HopoFrequency);
			writer.Put(Delay);
			writer.Put(VideoStartTime);
			writer.Put(Speed);
			writer.Put(EndEvents);
		}

		public void Deserialize(NetDataReader reader)
		{
			Get(reader, ref EighthNoteHopo);
			Get(reader, ref MultiplierNote);
			Get(reader, ref HopoFrequency);
			Get(reader, ref Delay);
			Get(reader, ref VideoStartTime);
			Get(reader, ref Speed);
			Get(reader, ref EndEvents);
		}

		// One reader per field type, so each field is read back as the type it was written as.
		private static void Get(NetDataReader reader, ref bool value)
		{
			value = reader.GetBool();
		}

		private static void Get(NetDataReader reader, ref byte value)
		{
			value = reader.GetByte();
		}

		private static void Get(NetDataReader reader, ref ushort value)
		{
			value = reader.GetUShort();
		}

		private static void Get(NetDataReader reader, ref int value)
		{
			value = reader.GetInt();
		}

		private static void Get(NetDataReader reader, ref double value)
		{
			value = reader.GetDouble();
		}
	}
}
