/*
 * Holds one instrument's best result for a song and reads or writes it in a fixed binary layout. A
 * second reader handles an older layout, where difficulty uses another enum and modifiers take one
 * byte. An Instrument of -1 marks an empty record. MergeBest combines two records by taking the
 * best of each stat, and the fields tied to the higher score come from that record.
 */
using System.IO;
using StrikeCore;

public struct ScoreRecord
{
	public Instrument Instrument;

	public Difficulty Difficulty;

	public int Score;

	public bool IsFullCombo;

	public short Accuracy;

	public byte Streak;

	public uint Modifiers;

	public byte Stars;

	public ScoreRecord(Instrument instrument, Difficulty difficulty, byte stars, bool isFullCombo, byte streak, Modifier modifiers, int score, short accuracy)
	{
		Instrument = instrument;
		Difficulty = difficulty;
		Stars = stars;
		IsFullCombo = isFullCombo;
		Streak = streak;
		Modifiers = (uint)modifiers;
		Score = score;
		Accuracy = accuracy;
	}

	public static ScoreRecord ReadFrom(BinaryReader reader, bool isCurrentFormat = true)
	{
		ScoreRecord record = default(ScoreRecord);
		if (isCurrentFormat)
		{
			record.ReadFields(reader);
		}
		else
		{
			record.ReadLegacy(reader);
		}
		return record;
	}

	/// <summary>
	/// The field order must match WriteBinary exactly. Instrument is written as a ushort and read
	/// back as an Int16, so -1 survives the round trip.
	/// </summary>
	public void ReadFields(BinaryReader reader)
	{
		Instrument = (Instrument)reader.ReadInt16();
		Difficulty = (Difficulty)reader.ReadByte();
		Stars = reader.ReadByte();
		IsFullCombo = reader.ReadBoolean();
		Accuracy = reader.ReadInt16();
		Streak = reader.ReadByte();
		Modifiers = reader.ReadUInt32();
		Score = reader.ReadInt32();
	}

	public void WriteBinary(BinaryWriter writer)
	{
		writer.Write((ushort)Instrument);
		writer.Write((byte)Difficulty);
		writer.Write(Stars);
		writer.Write(IsFullCombo);
		writer.Write(Accuracy);
		writer.Write(Streak);
		writer.Write(Modifiers);
		writer.Write(Score);
	}

	public bool HasInstrument
	{
		get
		{
			return Instrument != (Instrument)(-1);
		}
	}

	public void ReadLegacy(BinaryReader reader)
	{
		Instrument = (Instrument)reader.ReadInt16();
		Difficulty = ChartConverter.ToStrikeDifficulty((Chart.Difficulty2)reader.ReadByte());
		Stars = reader.ReadByte();
		IsFullCombo = reader.ReadBoolean();
		Accuracy = reader.ReadInt16();
		Streak = reader.ReadByte();
		// The older layout holds only 8 modifier bits, which are widened to uint here.
		Modifiers = reader.ReadByte();
		Score = reader.ReadInt32();
	}

	/// <summary>
	/// An empty side returns the other record unchanged. Ties go to second: with equal scores,
	/// difficulty, modifiers and accuracy come from second. Stars, streak and full combo are each
	/// taken best-of, so they may come from different runs.
	/// </summary>
	public static ScoreRecord MergeBest(ScoreRecord first, ScoreRecord second)
	{
		if (first.Instrument == (Instrument)(-1))
		{
			return second;
		}
		if (second.Instrument == (Instrument)(-1))
		{
			return first;
		}
		ScoreRecord result;
		result.Instrument = first.Instrument;
		result.Stars = System.Math.Max(first.Stars, second.Stars);
		result.IsFullCombo = first.IsFullCombo || second.IsFullCombo;
		result.Streak = System.Math.Max(first.Streak, second.Streak);
		result.Score = System.Math.Max(first.Score, second.Score);
		result.Difficulty = ((first.Score <= second.Score) ? second.Difficulty : first.Difficulty);
		result.Modifiers = ((first.Score <= second.Score) ? second.Modifiers : first.Modifiers);
		result.Accuracy = ((first.Score <= second.Score) ? second.Accuracy : first.Accuracy);
		return result;
	}

	public bool IsPresent()
	{
		return Instrument == (Instrument)(-1);
	}
}
