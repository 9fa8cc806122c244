using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The rows of one instrument and difficulty section of a .chart file:
/// "tick = N fret length" notes and note markers, "tick = S kind length" phrases and
/// "tick = E text" events. Rows must come in tick order.
/// </summary>
public class ChartTrack
{
	// Five-fret rows: 0-4 the frets, 5 flips the natural hammer-on, 6 makes a tap, 7 is the open note.
	private const int ForcedMarker = 5;
	private const int TapMarker = 6;
	private const int OpenNote = 7;

	// Six-fret rows: 0-2 white frets, 3-4 and 8 black frets, 7 open; 5 and 6 as above.
	private const int GhlBlack3 = 8;

	// Drum rows: 0 kick, 1-4 pads, 5 the fifth pad of five-lane kits, 32 the second kick; 66-68 turn
	// pads 2-4 into cymbals, 34-38 accent and 40-44 ghost pads 1-5, 109 makes a flam.
	private const int DoubleKick = 32;
	private const int AccentBase = 33;
	private const int GhostBase = 39;
	private const int CymbalBase = 64;
	private const int FlamMarker = 109;

	// Phrase rows: 2 star power, 64 a drum fill, 65 a one-pad drum lane, 66 a two-pad drum lane.
	private const int StarPowerPhrase = 2;
	private const int FillPhrase = 64;
	private const int SingleLanePhrase = 65;
	private const int DoubleLanePhrase = 66;

	// Rows that notes.mid's forced hammer-on and forced strum notes add to the notes they cover
	// (numbers no .chart row uses).
	private const int ForcedHopo = 101;
	private const int ForcedStrum = 102;

	// notes.mid: Expert's lanes start at note 96 (Hard 84, Medium 72, Easy 60; six-fret two lower,
	// from the open note), forced hammer-on and strum follow five lanes up; taps, solos and
	// star power cover every difficulty.
	private const int MidiExpertBase = 96;
	private const int MidiTap = 104;
	private const int MidiSolo = 103;
	private const int MidiStarPower = 116;
	private static readonly int[] MidiGhlLanes = { OpenNote, 0, 1, 2, 3, 4, GhlBlack3 };

	// Five-fret notes have no RawFret name of their own; their lanes are in ButtonMask.
	private const NoteTechnique.RawFret Fretted = (NoteTechnique.RawFret)(-1);

	private static readonly Regex RowRegex = new Regex(
		@"\G[ \t\r\n]*(?<tick>\d+)[ \t]*=[ \t]*(?:(?<kind>[NS])[ \t]+(?<value>\d+)[ \t]+(?<length>\d+)|E[ \t]+""?(?<text>[^""\r\n]*?)""?)[ \t]*(?=\r?\n|\})",
		RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

	public Chart Chart;

	public Chart.Instrument2 Instrument;

	public Chart.Difficulty2 Difficulty;

	public List<NoteTechnique> Notes = new List<NoteTechnique>();

	public List<SpecialEvent> SpecialEvents = new List<SpecialEvent>();

	public List<SpecialEvent> StarPowerPhrases = new List<SpecialEvent>();

	public List<NamedCommand> Commands = new List<NamedCommand>();

	public List<NoteTimingData> SoloSections = new List<NoteTimingData>();

	public List<IdPacket> Fills = new List<IdPacket>();

	public List<StatePacket> RollLanes = new List<StatePacket>();

	public List<CodedLabelPacket> MixEvents = new List<CodedLabelPacket>();

	public ChartTrack(Chart chart, Chart.Instrument2 instrument, Chart.Difficulty2 difficulty)
	{
		Chart = chart;
		Instrument = instrument;
		Difficulty = difficulty;
	}

	/// <summary>
	/// Every text event of the track, in tick order.
	/// </summary>
	public List<NamedCommand> Events => Commands;

	public List<SpecialEvent> PhraseList => StarPowerPhrases;

	/// <summary>
	/// The drum lanes as (start, end) in song seconds.
	/// </summary>
	public List<Vector2> LanePoints
	{
		get
		{
			List<Vector2> points = new List<Vector2>(RollLanes.Count);
			foreach (StatePacket lane in RollLanes)
			{
				points.Add(new Vector2(lane.Start, Chart.TickToSeconds(lane.Tick + lane.Id)));
			}
			return points;
		}
	}

	public uint GetLastTick()
	{
		uint last = 0;
		foreach (NoteTechnique note in Notes)
		{
			if (note.Tick + note.SustainLength > last)
			{
				last = note.Tick + note.SustainLength;
			}
		}
		return last;
	}

	/// <summary>
	/// Reads the rows from offset (just inside the opening brace) and returns the offset past the
	/// closing brace.
	/// </summary>
	public int Parse(string text, int offset, Chart.Instrument2 instrument)
	{
		List<(uint tick, int value, uint length)> rows = new List<(uint, int, uint)>();
		uint lastTick = 0;
		while (true)
		{
			while (text[offset] == ' ' || text[offset] == '\t' || text[offset] == '\n' || text[offset] == '\r')
			{
				offset++;
			}
			if (text[offset] == '}')
			{
				offset++;
				break;
			}
			Match match = RowRegex.Match(text, offset);
			if (!match.Success)
			{
				Chart.ThrowTrackLexException(Chart, text, offset);
				return 0;
			}
			uint tick = uint.Parse(match.Groups["tick"].Value, CultureInfo.InvariantCulture);
			if (tick < lastTick)
			{
				Chart.ThrowTrackParseException(Chart, text, offset, String.Format("The track event at tick {0} comes after the event at {1}.", tick, lastTick));
			}
			lastTick = tick;
			if (match.Groups["kind"].Success)
			{
				int value = int.Parse(match.Groups["value"].Value, CultureInfo.InvariantCulture);
				uint length = uint.Parse(match.Groups["length"].Value, CultureInfo.InvariantCulture);
				if (match.Groups["kind"].Value == "N")
				{
					rows.Add((tick, value, length));
				}
				else
				{
					AddPhrase(tick, value, length);
				}
			}
			else
			{
				AddEvent(tick, match.Groups["text"].Value.Trim());
			}
			offset += match.Length;
		}
		BuildNotes(rows, instrument);
		return offset;
	}

	/// <summary>
	/// Reads this difficulty's notes of a notes.mid instrument track (tick, note number and length
	/// of each note, in start order) into the rows of a .chart section.
	/// </summary>
	public void ReadMidi(List<(uint tick, int note, uint length)> midiNotes)
	{
		bool isGhl = Instrument == Chart.Instrument2.GHLGuitar || Instrument == Chart.Instrument2.GHLBass;
		int lowest = MidiExpertBase - 12 * (int)Difficulty - (isGhl ? 2 : 0);
		int lanes = isGhl ? MidiGhlLanes.Length : 5;
		List<(uint tick, int value, uint length)> frets = new List<(uint, int, uint)>();
		List<(uint tick, int value, uint length)> markers = new List<(uint, int, uint)>();
		foreach ((uint tick, int note, uint length) in midiNotes)
		{
			int lane = note - lowest;
			if (lane >= 0 && lane < lanes)
			{
				frets.Add((tick, isGhl ? MidiGhlLanes[lane] : lane, length));
			}
			else if (note == MidiStarPower)
			{
				AddPhrase(tick, StarPowerPhrase, length);
			}
			else if (note == MidiSolo)
			{
				AddEvent(tick, "solo");
				AddEvent(tick + length, "soloend");
			}
			else if (note == MidiTap || note == lowest + lanes || note == lowest + lanes + 1)
			{
				markers.Add((tick, note == MidiTap ? TapMarker : note == lowest + lanes ? ForcedHopo : ForcedStrum, length));
			}
		}
		List<(uint tick, int value, uint length)> rows = new List<(uint, int, uint)>();
		foreach ((uint tick, int value, uint length) fret in frets)
		{
			rows.Add(fret);
			foreach ((uint tick, int value, uint length) marker in markers)
			{
				if (marker.tick <= fret.tick && fret.tick < marker.tick + marker.length)
				{
					rows.Add((fret.tick, marker.value, 0));
				}
			}
		}
		BuildNotes(rows, Instrument);
	}

	private void AddPhrase(uint tick, int kind, uint length)
	{
		SpecialEvent phrase = new SpecialEvent(tick, length);
		phrase.Owner = Chart;
		SpecialEvents.Add(phrase);
		switch (kind)
		{
			case StarPowerPhrase:
				StarPowerPhrases.Add(phrase);
				break;
			case FillPhrase:
				Fills.Add(new IdPacket(tick, length) { Owner = Chart, Kind = this });
				break;
			case SingleLanePhrase:
			case DoubleLanePhrase:
				RollLanes.Add(new StatePacket(tick, length, kind == DoubleLanePhrase) { Owner = Chart, Kind = this });
				break;
		}
	}

	private void AddEvent(uint tick, string eventText)
	{
		Commands.Add(new NamedCommand(tick, eventText) { Owner = Chart, Kind = this });
		// "mix <difficulty> <label>" events set the drum mix of one difficulty (0 easy to 3 expert).
		if (eventText.StartsWith("mix "))
		{
			string[] parts = eventText.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			int code;
			if (parts.Length == 3 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
			{
				MixEvents.Add(new CodedLabelPacket(code, parts[2], tick) { Owner = Chart, Kind = this });
			}
		}
	}

	private void BuildNotes(List<(uint tick, int value, uint length)> rows, Chart.Instrument2 instrument)
	{
		bool isDrums = instrument == Chart.Instrument2.Drums || instrument == Chart.Instrument2.ProDrums;
		bool isGhl = instrument == Chart.Instrument2.GHLGuitar || instrument == Chart.Instrument2.GHLBass;
		uint hopoThreshold = GetHopoThreshold();
		int previousMask = 0;
		uint previousTick = 0;
		bool hasPrevious = false;
		int i = 0;
		while (i < rows.Count)
		{
			uint tick = rows[i].tick;
			int end = i;
			while (end < rows.Count && rows[end].tick == tick)
			{
				end++;
			}
			List<NoteTechnique> notes = isDrums ? ReadDrumRow(rows, i, end) : ReadFretRow(rows, i, end, isGhl);
			i = end;
			if (notes.Count == 0)
			{
				continue;
			}
			bool forced = false;
			bool tap = false;
			bool forcedHopo = false;
			bool forcedStrum = false;
			for (int j = end - 1; j >= 0 && rows[j].tick == tick; j--)
			{
				forced |= rows[j].value == ForcedMarker;
				tap |= rows[j].value == TapMarker;
				forcedHopo |= rows[j].value == ForcedHopo;
				forcedStrum |= rows[j].value == ForcedStrum;
			}
			int tickMask = 0;
			foreach (NoteTechnique note in notes)
			{
				tickMask |= note.ButtonMask;
			}
			NoteTechnique.Technique technique = NoteTechnique.Technique.Strum;
			if (!isDrums)
			{
				// A single note close after a different note is a natural hammer-on; the forced
				// marker flips that, and a tap marker wins over both.
				bool hopo = notes.Count == 1 && hasPrevious && tick - previousTick <= hopoThreshold && tickMask != previousMask;
				if (forced)
				{
					hopo = !hopo;
				}
				hopo = forcedHopo || hopo && !forcedStrum;
				technique = tap ? NoteTechnique.Technique.Tap : (hopo ? NoteTechnique.Technique.Hopo : NoteTechnique.Technique.Strum);
			}
			AddTickNotes(notes, technique, isDrums);
			previousMask = tickMask;
			previousTick = tick;
			hasPrevious = true;
		}
	}

	/// <summary>
	/// Groups the notes of one tick (drum pads each alone, fretted notes by sustain) and stores the
	/// groups one after another; with more than one group each note is disjoint.
	/// </summary>
	private void AddTickNotes(List<NoteTechnique> notes, NoteTechnique.Technique technique, bool isDrums)
	{
		List<List<NoteTechnique>> groups = new List<List<NoteTechnique>>();
		foreach (NoteTechnique note in notes)
		{
			List<NoteTechnique> group = null;
			if (!isDrums)
			{
				group = groups.Find(candidate => candidate[0].SustainLength == note.SustainLength);
			}
			if (group == null)
			{
				group = new List<NoteTechnique>();
				groups.Add(group);
			}
			group.Add(note);
		}
		NoteTechnique.TechniqueFlags shared = NoteTechnique.TechniqueFlags.NONE;
		if (notes.Count > 1)
		{
			shared |= NoteTechnique.TechniqueFlags.CHORD;
		}
		if (groups.Count > 1)
		{
			shared |= NoteTechnique.TechniqueFlags.DISJOINT;
		}
		foreach (List<NoteTechnique> group in groups)
		{
			int mask = 0;
			foreach (NoteTechnique note in group)
			{
				mask |= note.ButtonMask;
			}
			foreach (NoteTechnique note in group)
			{
				note.ChordRoot = group[0];
				note.ButtonMask = mask;
				note.NoteType = technique;
				note.Flags |= shared;
				note.Owner = Chart;
				Notes.Add(note);
			}
			group[0].ChordNotes = group;
		}
	}

	private List<NoteTechnique> ReadFretRow(List<(uint tick, int value, uint length)> rows, int start, int end, bool isGhl)
	{
		List<NoteTechnique> notes = new List<NoteTechnique>();
		for (int i = start; i < end; i++)
		{
			int value = rows[i].value;
			NoteTechnique.RawFret fret;
			int mask;
			if (value == OpenNote)
			{
				fret = NoteTechnique.RawFret.OPEN;
				mask = 0x20;
			}
			else if (isGhl && (value <= 4 || value == GhlBlack3))
			{
				fret = value == GhlBlack3 ? NoteTechnique.RawFret.B3 : (NoteTechnique.RawFret)((int)NoteTechnique.RawFret.W1 + value);
				mask = value == GhlBlack3 ? 0x40 : 1 << value;
			}
			else if (!isGhl && value <= 4)
			{
				fret = Fretted;
				mask = 1 << value;
			}
			else
			{
				continue;
			}
			notes.Add(new NoteTechnique(rows[i].tick, fret, mask, rows[i].length));
		}
		return notes;
	}

	private List<NoteTechnique> ReadDrumRow(List<(uint tick, int value, uint length)> rows, int start, int end)
	{
		List<NoteTechnique> notes = new List<NoteTechnique>();
		bool flam = false;
		for (int i = start; i < end; i++)
		{
			flam |= rows[i].value == FlamMarker;
		}
		for (int i = start; i < end; i++)
		{
			int value = rows[i].value;
			NoteTechnique.RawFret fret;
			switch (value)
			{
				case 0:
					fret = NoteTechnique.RawFret.KICK_ORANGE;
					break;
				case DoubleKick:
					fret = NoteTechnique.RawFret.DOUBLEKICK_ORANGE;
					break;
				case 1:
					fret = NoteTechnique.RawFret.TOM_RED;
					break;
				case 2:
					fret = HasMarker(rows, start, end, CymbalBase + 2) ? NoteTechnique.RawFret.CYM_YELLOW : NoteTechnique.RawFret.TOM_YELLOW;
					break;
				case 3:
					fret = HasMarker(rows, start, end, CymbalBase + 3) ? NoteTechnique.RawFret.CYM_BLUE : NoteTechnique.RawFret.TOM_BLUE;
					break;
				case 4:
					fret = HasMarker(rows, start, end, CymbalBase + 4) ? NoteTechnique.RawFret.CYM_GREEN : NoteTechnique.RawFret.TOM_GREEN;
					break;
				case 5:
					fret = NoteTechnique.RawFret.FIVELANE_DRUM_GREEN;
					break;
				default:
					continue;
			}
			NoteTechnique note = new NoteTechnique(rows[i].tick, fret, 1 << (value == DoubleKick ? 0 : value), rows[i].length);
			if (value >= 1 && value <= 5)
			{
				if (HasMarker(rows, start, end, AccentBase + value))
				{
					note.Flags |= NoteTechnique.TechniqueFlags.ACCENT;
				}
				else if (HasMarker(rows, start, end, GhostBase + value))
				{
					note.Flags |= NoteTechnique.TechniqueFlags.GHOST;
				}
			}
			if (flam)
			{
				note.Flags |= NoteTechnique.TechniqueFlags.FLAM;
			}
			notes.Add(note);
		}
		return notes;
	}

	private static bool HasMarker(List<(uint tick, int value, uint length)> rows, int start, int end, int marker)
	{
		for (int i = start; i < end; i++)
		{
			if (rows[i].value == marker)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The largest gap in ticks after which a note can still be a natural hammer-on: song.ini's
	/// hopo_frequency when set, an eighth note with eighthnote_hopo, else a third of a beat.
	/// </summary>
	private uint GetHopoThreshold()
	{
		uint resolution = (uint)Chart.ResolutionInt;
		ChartSettings profile = GlobalVariables.Instance != null ? GlobalVariables.Instance.Profile : null;
		if (profile != null && profile.HopoFrequency > 0)
		{
			return (uint)profile.HopoFrequency;
		}
		if (profile != null && profile.EighthnoteHopo)
		{
			return resolution / 2 + 1;
		}
		return resolution / 3 + 1;
	}
}
