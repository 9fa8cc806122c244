/*
 * Stores one song's best score for each instrument and reads or writes them after a header of
 * hash, record count, revision and format. AddScore merges a new result into the stored one and
 * bumps the revision. The three lookup methods each return a record with Instrument -1 when
 * nothing is stored.
 */
using System.Collections.Generic;
using System.IO;
using StrikeCore;

public class SongScores
{
	public SongHash Hash;

	public ushort Revision;

	public byte RecordCount;

	public byte Format;

	public bool IsValid;

	public Dictionary<Instrument, ScoreRecord> Scores = new Dictionary<Instrument, ScoreRecord>();

	public void WriteBinary(BinaryWriter writer)
	{
		// A song with no scores writes nothing, not even its header.
		if (Scores.Count == 0)
		{
			return;
		}
		byte[] hashBytes = Hash.ToArray();
		writer.Write(hashBytes, 0, hashBytes.Length);
		writer.Write(RecordCount);
		writer.Write(Revision);
		writer.Write(Format);
		foreach (ScoreRecord value in Scores.Values)
		{
			value.WriteBinary(writer);
		}
	}

	public ScoreRecord GetScore(Instrument instrument)
	{
		if (Scores != null && Scores.ContainsKey(instrument))
		{
			return Scores[instrument];
		}
		ScoreRecord result = default(ScoreRecord);
		result.Instrument = (Instrument)(-1);
		return result;
	}

	public bool HasScores => Scores.Count > 0;

	public SongScores()
	{
	}

	public ScoreRecord FindScore(Instrument instrument)
	{
		if (Scores != null && Scores.ContainsKey(instrument))
		{
			return Scores[instrument];
		}
		ScoreRecord result = default(ScoreRecord);
		result.Instrument = (Instrument)(-1);
		return result;
	}

	public byte ReadBinary(BinaryReader reader)
	{
		byte[] hashBytes = new byte[16];
		// This reader takes the hash as 16 raw bytes, while ReadLegacy reads it as a
		// length-prefixed string.
		reader.Read(hashBytes, 0, 16);
		Hash.SetData(hashBytes);
		RecordCount = reader.ReadByte();
		Revision = reader.ReadUInt16();
		Format = reader.ReadByte();
		for (int i = 0; i < RecordCount; i++)
		{
			ScoreRecord record = ScoreRecord.ReadFrom(reader);
			// Add throws on a repeated instrument, so input holding two records for one instrument
			// fails to load.
			Scores.Add(record.Instrument, record);
		}
		return RecordCount;
	}

	public byte ReadLegacy(BinaryReader reader)
	{
		long position = reader.BaseStream.Position;
		string hashText = reader.ReadString();
		// An empty hash marks an empty slot. The stream jumps a fixed distance from the entry
		// start and no records are read.
		if (hashText == string.Empty)
		{
			reader.BaseStream.Position = position + 50;
			return 0;
		}
		Hash.SetData(hashText);
		RecordCount = reader.ReadByte();
		Revision = reader.ReadUInt16();
		Format = reader.ReadByte();
		for (int i = 0; i < RecordCount; i++)
		{
			ScoreRecord record = ScoreRecord.ReadFrom(reader, false);
			Scores.Add(record.Instrument, record);
		}
		return RecordCount;
	}

	public void AddScore(ScoreRecord record)
	{
		ScoreRecord merged = ScoreRecord.MergeBest(GetScore(record.Instrument), record);
		// Revision stops at 65535 instead of wrapping to 0.
		if (Revision < ushort.MaxValue)
		{
			Revision++;
		}
		Scores[merged.Instrument] = merged;
		// RecordCount is kept equal to the dictionary size so the header written by WriteBinary
		// matches its records.
		RecordCount = (byte)Scores.Count;
	}

	public ScoreRecord LookupScore(Instrument instrument)
	{
		if (Scores != null && Scores.ContainsKey(instrument))
		{
			return Scores[instrument];
		}
		ScoreRecord result = default(ScoreRecord);
		result.Instrument = (Instrument)(-1);
		return result;
	}
}
