/*
 * Loads a rhythm-game chart from either the bracketed-section text format or a standard MIDI file,
 * and exposes its metadata, tempo map, time signatures, sections, lyric events and one note track
 * per instrument and difficulty. The constructors first run the parameterless constructor, which
 * seeds a 120 BPM tempo and a 4/4 signature at tick 0. They then pass the bytes to LoadFromBytes,
 * which picks ParseMidi or Parse from the file header. A load error is logged and clears IsValid
 * rather than escaping the constructor. Tick/second conversion depends on Bpms being in tick
 * order, with each entry's Scale already filled in by AddBpm.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using Melanchall.DryWetMidi.Smf.Interaction;
using Midi = Melanchall.DryWetMidi.Smf;

public class Chart
{
    
	/// <summary>
	/// Values 0 to 3 are used directly as the low part of the tracks index, so their order and
	/// count fix the array layout.
	/// </summary>
	public enum Difficulty2 : int
	{
	 	 Expert = 0,
	 	 Hard = 1,
	 	 Medium = 2,
	 	 Easy = 3
	}
	
	/// <summary>
	/// The 13 names give 13 × 4 = 52 tracks. Vocals, Crowd and None also get tracks, although
	/// ParseTrackSection skips their sections.
	/// </summary>
	public enum Instrument2 : int
	{
	 	 Guitar = 0,
	 	 GuitarCoop,
	 	 Bass, 
	 	 Keys,
	 	 Drums,
	 	 GHLGuitar,
	 	 GHLBass,
	 	 Vocals,
	 	 Crowd,
	 	 None,
	 	 Rhythm,
	 	 ProDrums,
	 	 Song
	}
	
	
	#region Internal Declarations
	/// <summary>
	/// Each Throw helper only throws. Callers follow the call with a return or break only so the
	/// compiler sees a way out. NoInlining keeps the throwing code out of the callers' bodies.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowEventsParseException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new ParseException(BuildParseError(chart, text, offset, "while parsing the events track", details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowSyncTrackLexException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new LexException(BuildLexError(chart, text, offset, "while lexing the sync track", details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowSyncTrackParseException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new ParseException(BuildParseError(chart, text, offset, "while parsing the sync track", details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowHeaderLexException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new LexException(BuildLexError(chart, text, offset, "while lexing the header section", details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowEventsLexException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new LexException(BuildLexError(chart, text, offset, "while lexing the events track", details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowTrackLexException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new LexException(BuildLexError(chart, text, offset, "while lexing a track section", details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowTrackParseException(Chart chart, System.String text, System.Int32 offset, System.String details = null)
{
  throw new ParseException(BuildParseError(chart, text, offset, "while parsing a track section", details));
}

/// <summary>
/// With context and details left null, the message carries only the stage, chart name and line.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowLexErrorAt(Chart chart, System.String text, System.Int32 offset, System.String context = null, System.String details = null)
{
  throw new LexException(BuildLexError(chart, text, offset, context, details));
}

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ThrowUnexpectedTokenException()
{
  throw new LexException();
}
#endregion

/// <summary>
/// Song metadata defaults. Keys found in a [Song] section overwrite them.
/// </summary>
public string Name = String.Empty;
public string Artist = String.Empty;
public string Charter = String.Empty;
public string Player2 = "Bass";
/// <summary>
/// Ticks per beat after scaling by the song-speed percent. ResolutionInt keeps the unscaled value
/// read from the file.
/// </summary>
public float Resolution = 192.0f;
public float ResolutionInt = 192f;
public string Genre = "rock";
public string MediaType = "cd";
public string Year = String.Empty;
/// <summary>
/// Set to false when Parse or ParseMidi catches any exception.
/// </summary>
public bool IsValid = true;

/// <summary>
/// Initialized from this chart by both loading constructors unless skipRegistry is true.
/// </summary>
private Highway registry = new(); 
  /// <summary>
  /// Accepted Player2 values, matched case-insensitively in ParseSongSection.
  /// </summary>
  public readonly string[] Player2Options = new string[] { "Bass", "Rhythm" };
  private List<LyricEvent> textEvents = new();
  

public List<Section> Sections
{
    get { 
    	return sections;
    }
    private set { 
    	sections = value;
    }
}
private List<Section> sections;

/// <summary>
/// Tempo map. Each entry's Timeout holds thousandths of a BPM (120000 is 120 BPM), and its Scale
/// holds the seconds at its tick. Entries stay in tick order with at most one per tick.
/// </summary>
public List<TimedPacket> Bpms
{
    get { 
    	return bpms;
    }
    private set { 
    	bpms = value;
    }
}
private List<TimedPacket> bpms;

/// <summary>
/// Kept in tick order with at most one per tick. Each entry's Scale is the seconds at its tick,
/// computed from Bpms when it is added.
/// </summary>
public List<TimeSignatureEvent> TimeSignatures
{
    get { 
    	return timeSignatures;
    }
    private set { 
    	timeSignatures = value;
    }
}
private List<TimeSignatureEvent> timeSignatures;

/// <summary>
/// Write-only; the constructor assigns it an empty list.
/// </summary>
private List<float> Timestamps
{
	set {
		timestamps = value;
	}
}
private List<float> timestamps;

/// <summary>
/// Flat array of InstrumentCount × DifficultyCount tracks, indexed as instrument * DifficultyCount
/// + difficulty.
/// </summary>
private ChartTrack[] tracks;

private static readonly int DifficultyCount = Enum.GetNames(typeof(Difficulty2)).Length;
private static readonly int InstrumentCount = Enum.GetNames(typeof(Instrument2)).Length;

public Highway Registry {
    get { 
    	return registry;
    }
}

/// <summary>
/// Only the first "end" event is kept; SetEndEvent ignores later ones.
/// </summary>
public TextPacket EndEvent
{
    get { 
    	return endEvent;
    }
    private set { 
    	endEvent = value;
    }
}
private TextPacket endEvent;

public List<LyricEvent> TextEvents
{
    get { 
    	return textEvents;
    }
    private set { 
    	textEvents = value;
    }
}

/// <summary>
/// Becomes true only through MarkDirty; nothing here clears it.
/// </summary>
public bool IsDirty
{
    get { 
    	return isDirty;
    }
    private set { 
    	isDirty = value;
    }
}
private bool isDirty;

public bool HasNotes(Instrument2 instrument, Difficulty2 difficulty)
{
    return GetTrack(instrument, difficulty).Notes.Count > 0;
}

/// <summary>
/// Example: Bass (2) on Hard (1) reads tracks[2 * 4 + 1] = tracks[9].
/// </summary>
public ChartTrack GetTrack(Instrument2 instrument, Difficulty2 difficulty)
{
    return tracks[(int)instrument * DifficultyCount + (int)difficulty];
}

public int DifficultyRank;
	
public float Offset;
public float PreviewStart;
public float PreviewEnd;

/// <summary>
/// The seeded entries guarantee Bpms[0] and TimeSignatures[0] exist, which the conversion and
/// lookup methods read unconditionally. A loaded tempo or signature at tick 0 replaces its seed,
/// because the add methods replace a last entry that has the same tick.
/// </summary>
public Chart()
{
	Sections = new List<Section>();
	Bpms = new List<TimedPacket>();
	TimeSignatures = new List<TimeSignatureEvent>();
	Timestamps = new List<Single>();

	EndEvent = null;
	
	// With Bpms empty and tick 0, AddBpm gives this entry Scale 0.
	AddBpm(new TimedPacket(0, 120000));
	// Must come after the first BPM, since AddTimeSignature calls TickToSeconds, which needs a
	// tempo entry.
	AddTimeSignature(new TimeSignatureEvent(0, 4, 4));

	tracks = new ChartTrack[InstrumentCount * DifficultyCount];

	for(int i = 0; i < InstrumentCount; i++)
	{
		for(int j = 0; j < DifficultyCount; j++)
		{
			// Every slot gets a track, so GetTrack never returns null for a valid enum pair.
			tracks[i * DifficultyCount + j] = new ChartTrack(this, (Instrument2)i, (Difficulty2)j);
		}
	}
}

	
	#region Constructors
	
	/// <summary>
	/// Takes a folder, not a file. folderPath is reassigned to the chosen chart file path before
	/// the checks below.
	/// </summary>
	public Chart(string folderPath, bool skipRegistry=false) : this()
	{
		
		// The chart file is "notes.chart" inside the given folder, else "notes.mid".
		string chartPath = Path.Combine(folderPath, "notes.chart");
		folderPath = File.Exists(chartPath) ? chartPath : Path.Combine(folderPath, "notes.mid");
		
		TextEvents = new List<LyricEvent>();
		
		if (!File.Exists(folderPath))
		{
			throw new FileNotFoundException("The chart file was not found", folderPath);
		}
		
		if (Path.GetExtension(folderPath) != ".chart" && Path.GetExtension(folderPath) != ".mid")
		{
			throw new Exception("Bad file type");
		}
		
		var data = FileReader.ReadAllBytes(folderPath);

		this.LoadFromBytes(data);
		
		// Runs after loading so that Offset from the [Song] section is available.
		this.ApplyProfileOffset();
    if (!skipRegistry)
    {
      this.Registry.Initialize(this);
    }
	}
	
	/// <summary>
	/// Null or empty data is rejected here. Any other bytes go to LoadFromBytes, which may still
	/// mark the chart invalid.
	/// </summary>
	public Chart(byte[] data, bool skipRegistry=false) : this()
	{
		
		if (data == null || data.Length == 0)
		{
			throw new Exception("Tried to load chart with no data!");
		}
		
		TextEvents = new List<LyricEvent>();

		this.LoadFromBytes(data);
		
		this.ApplyProfileOffset();
    if (!skipRegistry)
    {
      this.Registry.Initialize(this);
    }
	}
	
	
	#endregion //

	#region Metadata
	
	private const String NameKey = "Name";
	private const String ArtistKey = "Artist";
	private const String CharterKey = "Charter";

	private const String OffsetKey = "Offset";
	private const String ResolutionKey = "Resolution";
	private const String Player2Key = "Player2";
	private const String DifficultyKey = "Difficulty";
	private const String LengthKey = "Length";

	private const String PreviewStartKey = "PreviewStart";
	private const String PreviewEndKey = "PreviewEnd";
	private const String GenreKey = "Genre";
	private const String YearKey = "Year";
	private const String AlbumKey = "Album";
	private const String MediaTypeKey = "MediaType";
    private const String MusicStreamKey = "MusicStream";
    private const String GuitarStreamKey = "GuitarStream";
    private const String BassStreamKey = "BassStream";
    private const String RhythmStreamKey = "RhythmStream";
    private const String DrumStreamKey = "DrumStream";
	
    private const String KeyGroup = "key";
    private const String StringGroup = "string";
    private const String IntGroup = "int";
    private const String FloatGroup = "float";
    private const String EnumGroup = "enum";
	
    /// <summary>
    /// Optional leading whitespace, then a key of 1 to 64 word characters.
    /// </summary>
    private const String KeyPattern = @"\s*(?<" + KeyGroup + ">" + @"\w{1," + "64" + "})";
    /// <summary>
    /// Optional quotes around up to 512 characters that are neither a quote nor a newline. It can
    /// match an empty value.
    /// </summary>
    private const String StringPattern = @"""?(?<" + StringGroup + ">[^" + "\"" + @"\n]{0," + "512" + "})" + @"""?";
    /// <summary>
    /// The lookahead requires whitespace after the digits. "0.5" therefore does not match as the
    /// integer 0 and falls through to FloatPattern.
    /// </summary>
    private const String IntPattern = @"(?<" + IntGroup + @">[-]?\d{1," + "20" + "}(?=" + @"\s" + "))";
    private const String ExponentPattern = @"(e\d{1,3})?";
    /// <summary>
    /// Either an optional integer part with a required fraction, or a required integer part with an
    /// optional fraction. Both take an optional "e" exponent of 1 to 3 digits.
    /// </summary>
    private const String FloatPattern = @"(?<" + FloatGroup + ">" + @"[+-]?" + @"\d{0," + "14" + "}(\\.\\d{0," + "20" + "})" + ExponentPattern + "|" + @"[+-]?" + @"\d{1," + "14" + "}(\\.\\d{0," + "20" + "})?" + ExponentPattern + @")";
    private const String EnumPattern = @"(?<" + EnumGroup + ">" + @"\w{1," + "64" + "}" + ")";
	
    /// <summary>
    /// \G anchors each match at the offset given to Match, so a line must start exactly where
    /// scanning stopped. Alternatives are tried in the order int, float, enum, string. For example,
    /// "Resolution = 192" yields int 192, and a quoted "Name" value fails the first three and lands
    /// in the string group. An unquoted "Name = My Song" matches only "My" as an enum, and the
    /// leftover "Song" then fails as a new line and raises a header lex error.
    /// </summary>
    private static readonly Regex SongRegex = new Regex(
        @"\G" + KeyPattern + @" = (" +
        IntPattern + @"|" +
        FloatPattern + @"|" +
        EnumPattern + @"|" +
        StringPattern + @")", 
        RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

	

	/// <summary>
	/// Math.Min lets inputs shorter than four bytes reach the text parser instead of throwing.
	/// </summary>
	private void LoadFromBytes(byte[] data)
	{
		// A standard MIDI file (notes.mid) starts with "MThd".
		if (System.Text.Encoding.ASCII.GetString(data, 0, Math.Min(4, data.Length)) == "MThd")
		{
			this.ParseMidi(data);
			return;
		}
        using(var stream = new MemoryStream(data))
		{
            // StreamReader decodes the bytes as UTF-8 unless a byte-order mark says otherwise.
            using(var reader = new StreamReader(stream))
			{
		    	this.Parse(reader);
			}
		}
	}

	/// <summary>
	/// Offset is in seconds and Delay in milliseconds: 0.25 becomes 250, truncated toward zero. A
	/// non-zero Delay already in the profile is left alone.
	/// </summary>
	private void ApplyProfileOffset()
	{
		if (GlobalVariables.Instance.Profile.Delay == 0)
		{
			GlobalVariables.Instance.Profile.Delay = (int)(Offset * 1000f);
		}
	}

	/// <summary>
	/// Top-level scanner. Whitespace is skipped, "[name]" is read, whitespace and "{" are required,
	/// and ParseSection consumes the body and returns the offset just past its "}". Any other
	/// character raises a lex error. Text that ends inside a scan loop throws an index exception.
	/// Every exception lands in the catch below, which logs it and clears IsValid.
	/// </summary>
	private void Parse(StreamReader reader)
	{

		try
		{
            var text = reader.ReadToEnd();

			String sectionName = null;

			int sectionStart = -1;

			int sectionLength = -1;

			int i = 0;

			while (i < text.Length)
			{
				char c = text[i];
				switch (c)
				{
					case '\n':
					case '\r':
					case ' ':
					case '\t':
						i += 1;
						continue;
					case '[':
						i += 1;
						sectionStart = i;
						sectionLength = 0;
						break;
					default:
						ThrowLexErrorAt(this, text, i);
						return;
				}
				// The section name is everything up to the first "]"; no characters are rejected.
				while (text[i] != ']')
				{
					i += 1;
					sectionLength += 1;
				}
				sectionName = text.Substring(sectionStart, sectionLength);
				i += 1;

				//Skip whitespace (including new lines)
				while (text[i] == ' ' || text[i] == '\n' || text[i] == '\t' || text[i] == '\r')
				{
					i += 1;
				}
				if (text[i] != '{')
				{
					ThrowLexErrorAt(this, text, i);
					return;
				}

				i += 1;

				//Skip whitespace (including new lines)
				while (text[i] == ' ' || text[i] == '\n' || text[i] == '\t' || text[i] == '\r')
				{
					i += 1;
				}
				i = ParseSection(sectionName, text, i);
			}

            // Reached only when every section parsed, so a failed load gets no default sections.
            this.AddDefaultSections();
		}
		catch (Exception exception)
		{
			UnityEngine.Debug.LogException(exception);
			IsValid = false;
		}
        finally
        {
		}
	}

	/// <summary>
	/// Only MIDI tracks with exactly these names contribute notes. Other named chunks add only
	/// tempo, signature and, for EVENTS, text events.
	/// </summary>
	private static readonly Dictionary<string, Instrument2> MidiTracks = new Dictionary<string, Instrument2>
	{
		{ "PART GUITAR", Instrument2.Guitar },
		{ "PART BASS", Instrument2.Bass },
		{ "PART DRUMS", Instrument2.Drums },
		{ "PART GUITAR GHL", Instrument2.GHLGuitar },
		{ "PART BASS GHL", Instrument2.GHLBass }
	};

	/// <summary>
	/// Reads a notes.mid: the tempo map and time signatures, the text events of the EVENTS track
	/// as the .chart events are read (without their brackets) and its lyrics, and the notes of
	/// the instrument tracks in MidiTracks for every difficulty. Like Parse, an unreadable file is
	/// logged and sets IsValid to false.
	/// </summary>
	private void ParseMidi(byte[] data)
	{
		try
		{
			Midi.MidiFile midi = Midi.MidiFile.Read(new MemoryStream(data));
			// The cast assumes a ticks-per-quarter-note division. Any other division throws, and
			// the catch below marks the chart invalid.
			ResolutionInt = ((Midi.TicksPerQuarterNoteTimeDivision)midi.TimeDivision).TicksPerQuarterNote;
			// Resolution is set before any tempo event is added, so AddBpm computes each Scale
			// with the file's own resolution.
			Resolution = ResolutionInt * GlobalVariables.Instance.SongSpeed.GetFloatPercent;
			foreach (Midi.TrackChunk chunk in midi.Chunks.OfType<Midi.TrackChunk>())
			{
				string trackName = null;
				foreach (TimedEvent timed in chunk.GetTimedEvents())
				{
					uint tick = (uint)timed.Time;
					switch (timed.Event)
					{
						case Midi.SequenceTrackNameEvent name:
							// Keeps the first name event of the chunk. Events seen before it see a
							// null name, so EVENTS-only cases do not apply to them.
							trackName = trackName ?? name.Text;
							break;
						case Midi.SetTempoEvent tempo:
							// Microseconds a beat to thousandths of a BPM: 500000 gives 120000.
							this.AddBpm(new TimedPacket(tick, (uint)Math.Round(60000000000d / tempo.MicrosecondsPerQuarterNote)));
							break;
						case Midi.TimeSignatureEvent signature:
							this.AddTimeSignature(new TimeSignatureEvent(tick, signature.Numerator, signature.Denominator));
							break;
						case Midi.LyricEvent lyric when trackName == "EVENTS":
							this.AddEventText(tick, "lyric " + lyric.Text);
							break;
						case Midi.TextEvent text when trackName == "EVENTS":
							this.AddEventText(tick, text.Text.Trim('[', ']'));
							break;
					}
				}
				Instrument2 instrument;
				if (trackName != null && MidiTracks.TryGetValue(trackName, out instrument))
				{
					// Each note becomes a (tick, note number, length) tuple. The same list is
					// handed to the track of every difficulty of that instrument.
					var notes = chunk.GetNotes().Select(note => ((uint)note.Time, (int)note.NoteNumber, (uint)note.Length)).ToList();
					for (int i = 0; i < DifficultyCount; i++)
					{
						GetTrack(instrument, (Difficulty2)i).ReadMidi(notes);
					}
				}
			}
			this.AddDefaultSections();
		}
		catch (Exception exception)
		{
			UnityEngine.Debug.LogException(exception);
			IsValid = false;
		}
	}

	/// <summary>
	/// Every branch returns the offset just past the section's closing "}". Any name other than the
	/// three fixed ones is treated as a note track.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int ParseSection(String sectionName, String text, int offset)
	{
		switch(sectionName)
		{
			case "Song":
				return ParseSongSection(text, offset);
			case "SyncTrack":
				return ParseSyncTrack(text, offset);
			case "Events":
    	    	return ParseEvents(text, offset);
			default:
  				return ParseTrackSection(text, offset, sectionName);
		}
	}

	/// <summary>
	/// Collects key/value pairs until "}". A repeated key keeps its last value. Only then are the
	/// known keys copied to fields, each only if ConfigReader yields the expected type. An integer
	/// too large for int makes int.Parse throw, and Parse catches it.
	/// </summary>
	private int ParseSongSection(String text, int offset)
	{
		var values = new Dictionary<string, object>();

		while (true)
		{
			char c = text[offset];
			if (c == '}')
			{
				break;
			}
			// "{" is skipped as whitespace here, so the opening brace may still be present if the
			// caller left it.
			if (c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '{')
			{
				offset += 1;
				continue;
			}

			var match = SongRegex.Match(text, offset);
			if (!match.Success)
			{
				ThrowHeaderLexException(this, text, offset);
				return 0;
			}

			string key = match.Groups[KeyGroup].Value;
			object value;
			if (match.Groups[StringGroup].Success)
			{
				value = match.Groups[StringGroup].Value;
			}
			else if (match.Groups[IntGroup].Success)
			{
				value = int.Parse(match.Groups[IntGroup].Value, CultureInfo.InvariantCulture);
			}
			else if (match.Groups[FloatGroup].Success)
			{
				value = float.Parse(match.Groups[FloatGroup].Value, CultureInfo.InvariantCulture);
			}
			else if (match.Groups[EnumGroup].Success)
			{
				value = match.Groups[EnumGroup].Value;
			}
			else
			{
				ThrowHeaderLexException(this, text, offset);
				return 0;
			}
			values[key] = value;
			offset += match.Length;
		}

		string name;
		if (ConfigReader.TryGetValue<string>(values, NameKey, out name))
		{
			Name = name;
		}
		string artist;
		if (ConfigReader.TryGetValue<string>(values, ArtistKey, out artist))
		{
			Artist = artist;
		}
		string charter;
		if (ConfigReader.TryGetValue<string>(values, CharterKey, out charter))
		{
			Charter = charter;
		}
		float offsetValue;
		if (ConfigReader.TryGetValue<float>(values, OffsetKey, out offsetValue))
		{
			Offset = offsetValue;
		}
		int resolution;
		if (ConfigReader.TryGetValue<int>(values, ResolutionKey, out resolution))
		{
			// The file value is stored unscaled in ResolutionInt. If GetFloatPercent returned 1.5,
			// a resolution of 192 would give Resolution 288.
			Resolution = resolution * GlobalVariables.Instance.SongSpeed.GetFloatPercent;
			ResolutionInt = resolution;
		}
		string player;
		if (ConfigReader.TryGetValue<string>(values, Player2Key, out player))
		{
			// "rhythm" is stored as "Rhythm". A value not in Player2Options leaves Player2
			// unchanged.
			string option = Array.Find(Player2Options, candidate => string.Equals(candidate, player, StringComparison.InvariantCultureIgnoreCase));
			if (option != null)
			{
				Player2 = option;
			}
		}
		int difficulty;
		if (ConfigReader.TryGetValue<int>(values, DifficultyKey, out difficulty))
		{
			DifficultyRank = difficulty;
		}
		float previewStart;
		if (ConfigReader.TryGetValue<float>(values, PreviewStartKey, out previewStart))
		{
			PreviewStart = previewStart;
		}
		float previewEnd;
		if (ConfigReader.TryGetValue<float>(values, PreviewEndKey, out previewEnd))
		{
			PreviewEnd = previewEnd;
		}
		string genre;
		if (ConfigReader.TryGetValue<string>(values, GenreKey, out genre))
		{
			Genre = genre;
		}
		string mediaType;
		if (ConfigReader.TryGetValue<string>(values, MediaTypeKey, out mediaType))
		{
			MediaType = mediaType;
		}
		string year;
		if (ConfigReader.TryGetValue<string>(values, YearKey, out year))
		{
			// If the year contains a comma followed by digits, only those digits are kept: ",
			// 2005" and "Live, 1999" give "2005" and "1999", while "2005" stays as written.
			Match yearMatch = Regex.Match(year, @"\s*,\s*(\d+)");
			Year = yearMatch.Success ? yearMatch.Groups[1].Value : year;
		}
		// offset is at the "}" that ended the loop.
		return offset + 1;
	}

	/// <summary>
	/// Sections whose name ParseTrackName rejects are skipped with a warning. Vocals, Crowd and
	/// None sections are skipped silently, and so is a second section for a track that already has
	/// events, notes or special events. Otherwise ChartTrack.Parse reads the body and returns the
	/// next offset.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private int ParseTrackSection(String text, int offset, String trackName)
	{
		Difficulty2 difficulty;
		Instrument2 instrument;
		try
		{
			(difficulty, instrument) = ParseTrackName(trackName);
		}
		catch (ParseException)
		{
			UnityEngine.Debug.LogWarning("Found unexpected track name \"" + trackName + "\"");
			return SkipSection(text, offset);
		}

		if (instrument == Instrument2.Vocals || instrument == Instrument2.Crowd || instrument == Instrument2.None)
		{
			return SkipSection(text, offset);
		}

		ChartTrack track = GetTrack(instrument, difficulty);
		if (track.Events.Any() || track.Notes.Any() || track.SpecialEvents.Any())
		{
			UnityEngine.Debug.LogWarning("Found duplicate instrument type for \"" + trackName + "\"");
			return SkipSection(text, offset);
		}
		return track.Parse(text, offset, instrument);
	}

	/// <summary>
	/// Scans to the first "}" with no nesting, so the skipped body must not contain that character.
	/// </summary>
	private int SkipSection(String text, int offset)
	{
		while (text[offset] != '}')
		{
			offset += 1;
		}
		return offset + 1;
	}

	/// <summary>
	/// Reads a difficulty prefix and then an instrument word by checking single characters at fixed
	/// positions. Examples: "ExpertSingle" gives index 6 and 'S', and with a length of 12 ≤ 6 + 6
	/// it is Expert Guitar. "HardDoubleBass" gives index 4, 'D', 'o', and trackName[10] = 'B', so
	/// it is Hard Bass. "MediumGHLGuitar" gives index 6 and trackName[9] = 'G', so it is Medium
	/// GHLGuitar.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static (Difficulty2, Instrument2) ParseTrackName(String trackName)
	{
		int index;
		Difficulty2 difficulty;
		Instrument2 instrument;

		switch (trackName[0])
		{
			case 'E':
				switch (trackName[1])
				{
					case 'a':
						index = "Easy".Length;
						difficulty = Difficulty2.Easy;
						break;
					case 'x':
						index = "Expert".Length;
						difficulty = Difficulty2.Expert;
						break;
					default:
						ThrowUnexpectedTokenException();
						return default;
				}
				break;
			case 'M':
				index = "Medium".Length;
				difficulty = Difficulty2.Medium;
				break;
			case 'H':
				index = "Hard".Length;
				difficulty = Difficulty2.Hard;
				break;
			case 'P':
				// A "PART" prefix, with or without one following space, always maps to Expert. For
				// example, "PART VOCALS" gives Expert Vocals.
				index = "PART".Length + (trackName["PART".Length] == ' ' ? 1 : 0);
				difficulty = Difficulty2.Expert;
				break;
			default:
				ThrowUnexpectedTokenException();
				return default;
		}

		switch (trackName[index])
		{
			case 'N':
				instrument = Instrument2.None;
				break;
			case 'C':
				instrument = Instrument2.Crowd;
				break;
			case 'V':
				instrument = Instrument2.Vocals;
				break;
			case 'S':
				// "Single" and "Keyboard" must end the name; any extra characters are rejected.
				if (trackName.Length > index + "Single".Length)
				{
					ThrowUnexpectedTokenException();
					return default;
				}
				instrument = Instrument2.Guitar;
				break;
			case 'K':
				if (trackName.Length > index + "Keyboard".Length)
				{
					ThrowUnexpectedTokenException();
					return default;
				}
				instrument = Instrument2.Keys;
				break;
			case 'D':
				switch (trackName[index + 1])
				{
					case 'o':
						// The character right after the six letters of "Double" selects the
						// instrument: G, B or R.
						switch (trackName[index + "Double".Length])
						{
							case 'G':
								instrument = Instrument2.GuitarCoop;
								break;
							case 'B':
								instrument = Instrument2.Bass;
								break;
							case 'R':
								instrument = Instrument2.Rhythm;
								break;
							default:
								ThrowUnexpectedTokenException();
								return default;
						}
						break;
					case 'r':
						instrument = Instrument2.Drums;
						break;
					default:
						ThrowUnexpectedTokenException();
						return default;
				}
				break;
			case 'G':
				switch (trackName[index + "GHL".Length])
				{
					case 'B':
						instrument = Instrument2.GHLBass;
						break;
					case 'G':
						instrument = Instrument2.GHLGuitar;
						break;
					default:
						ThrowUnexpectedTokenException();
						return default;
				}
				break;
			default:
				ThrowUnexpectedTokenException();
				return default;
		}

		return (difficulty, instrument);
	}

  private const String EventGroup = "event";
  private const char EventTypeChar = 'E';
  private static string EventTypePattern = PatternBuilder.NamedLiteral(EventTypeChar, "eventtype");
  /// <summary>
  /// A quoted value that runs to the last quote on the line, which may be followed only by spaces,
  /// tabs or form feeds and then a newline. An event on the file's final line with no newline after
  /// it therefore does not match.
  /// </summary>
  private const String EventValuePattern = 
    @"(" 
    + @"""(?<" + EventGroup + ">" + @"[^\n]*" + @")""" 
    + @"(?="
    + @"[\t\f ]*\r?\n" 
    + @")" 
    + @")";
  /// <summary>
  /// Matches lines such as 768 = E "section Intro", with 768 in the offset group and section Intro
  /// in the event group.
  /// </summary>
  private static readonly Regex EventsRegex = new Regex(
    @"\G" + @"\s*(?<offset>\d+) = (" 
    + EventTypePattern + @"\s+" 
    + EventValuePattern 
    + @")", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

  /// <summary>
  /// Reads events until "}", returning the offset past it. Ticks may repeat but must not decrease.
  /// A line the regex cannot match raises an events lex error.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  private int ParseEvents(String text, int offset ) 
  {

    uint lastTick = 0;
    
    while (true) 
    {

      //Skip whitespace (but doesn't eat the stopping bracket)
      for(; 
        text[offset] == ' ' 
        || text[offset] == '\t' 
        || text[offset] == '\n' 
        || text[offset] == '\r' 
        || text[offset] == '{'
        ; offset++){}

      //At the end
      if (text[offset] == '}') 
      {
        return offset + 1;
      }

      //Get the declaration
      var match = EventsRegex.Match(text, offset);
      if (!match.Success) 
      {
        break;
      }

      uint tick = UInt32.Parse(match.Groups["offset"].Value);
      if (tick < lastTick)
      {
        ThrowEventsParseException(this, text, offset, String.Format("The event track event occuring at offset {0} is out of order. It comes after the event at {1} which is illegal.", tick, lastTick));
      }
      lastTick = tick;

      this.AddEventText(tick, match.Groups[EventGroup].Value);

      offset += match.Length;

    }
    ThrowEventsLexException(this, text, offset);
    return 0;
  }

  /// <summary>
  /// Reads one text event of the events track: a section, a lyric phrase marker, a lyric or the end.
  /// </summary>
  private void AddEventText(uint tick, String eventText)
  {
      if (eventText.StartsWith("section "))
      {
        String sectionName = eventText.Substring("section ".Length);
        this.AddSection(new Section(sectionName, tick));
      }
      else if (eventText.StartsWith("phrase_start"))
            {
        this.TextEvents.Add(new LyricEvent(LyricEvent.PhraseMarkerKind.PhraseStart, tick, String.Empty));
            }
      else if (eventText.StartsWith("phrase_end"))
            {
        this.TextEvents.Add(new LyricEvent(LyricEvent.PhraseMarkerKind.PhraseEnd, tick, String.Empty));
            }
      else if (eventText.StartsWith("lyric "))
            {
        String lyric = eventText.Substring("lyric ".Length);
        this.TextEvents.Add(new LyricEvent(LyricEvent.PhraseMarkerKind.LyricText, tick, lyric));
      }
      else if (eventText == "end")
            {
        this.SetEndEvent(tick);
            }
  }

  /// <summary>
  /// Named-group and event-type tokens for the sync-track regex.
  /// </summary>
  private const String AnchorGroup = "ayaya";
  private const String BpmGroup = "bpm";
  private const String TsNumeratorGroup = "ts_num";
  private const String TsDenominatorGroup = "ts_den";
  private const String TimeSignatureEventType = "TS";
  private const char BpmEventType = 'B';
  private const char AnchorEventType = 'A';
  private static readonly object[] SyncEventTypes = new object[] { TimeSignatureEventType, BpmEventType, AnchorEventType };
  private static readonly string TimeSignaturePattern = PatternBuilder.NamedLiteral(TimeSignatureEventType, "eventtype");
  private static readonly string BpmPattern = PatternBuilder.NamedLiteral(BpmEventType, "eventtype");
  private static readonly string AnchorPattern = PatternBuilder.NamedLiteral(AnchorEventType, "eventtype");
  /// <summary>
  /// Matches "768 = TS 6 3", "0 = B 120000" or "0 = A 500000". The time-signature denominator is a
  /// single digit, read as a power of two.
  /// </summary>
  private static readonly Regex SyncTrackRegex = new Regex(
    @"\G" + @"\s*(?<offset>\d+) = ("
    + TimeSignaturePattern + @" (?<" + TsNumeratorGroup + @">\d+)( (?<" + TsDenominatorGroup + @">\d))?" + @"|" 
    + BpmPattern + @" (?<" + BpmGroup + @">\d+)" + @"|" 
    + AnchorPattern + @" (?<" + AnchorGroup + @">\d+)" 
    + @")", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  private int ParseSyncTrack(String text, int offset) 
  {

    uint lastTick = 0;

    while (true) 
    {

      //Skip whitespace (but doesn't eat the stopping bracket)
      while (text[offset] == ' ' 
        || text[offset] == '\t' 
        || text[offset] == '\n' 
        || text[offset] == '\r' 
        || text[offset] == '{'
      )
      {
        offset += 1;
      }

      //At the end
      if (text[offset] == '}') 
      {
        return offset + 1;
      }

      //Get the declaration
      var match = SyncTrackRegex.Match(text, offset);
      if (!match.Success) 
      {
        break;
      }

      uint tick = UInt32.Parse(match.Groups["offset"].Value);
      if (tick < lastTick)
      {
        ThrowSyncTrackParseException(this, text, offset, String.Format("The sync event occuring at offset {0} is out of order. It comes after the sync event at {1} which is illegal.", tick, lastTick));
      }
      lastTick = tick;

      // Only the first character is switched on, so "TS" arrives as 'T'.
      var eventType = match.Groups["eventtype"].Value[0];

      offset += match.Length;
      
      switch (eventType) 
      {
        case BpmEventType:
        {
          UInt32 bpm = UInt32.Parse(match.Groups[BpmGroup].Value);

          this.AddBpm(new TimedPacket(tick, bpm));
        }
          break;

        // Anchor lines are matched so they do not stop the loop, but they add nothing.
        case AnchorEventType:
          break;
        case 'T':
        {
          UInt32 numerator = UInt32.Parse(match.Groups[TsNumeratorGroup].Value);
          Group denominatorMatch = match.Groups[TsDenominatorGroup];
          UInt32 denominator;
          if (denominatorMatch.Success) 
          {
            // The digit is an exponent: 3 gives 1 << 3 = 8, so "TS 6 3" is 6/8. Without the digit,
            // the denominator is 4.
            denominator = 1u << Byte.Parse(denominatorMatch.Value);
          } 
          else 
          {
            denominator = 4;
          }

          this.AddTimeSignature(new TimeSignatureEvent(tick, numerator, denominator));
        }
          break;
        default:
          ThrowSyncTrackLexException(this, text, offset);
          return 0;
      }

    }
    ThrowSyncTrackLexException(this, text, offset);
    return 0;
  }

  /// <summary>
  /// The largest last tick over all 52 tracks, plus one beat. With a last note at 3840 and
  /// Resolution 192, this returns 4032. Resolution is truncated to uint first.
  /// </summary>
  public uint GetLastTick()
  {
    uint lastTick = 0;
    foreach (ChartTrack track in this.tracks)
    {
      uint trackLastTick = track.GetLastTick();
              
      if (trackLastTick > lastTick)
      {
        lastTick = trackLastTick;
      }
          
    }
    return lastTick + (uint)this.Resolution;
  }

  /// <summary>
  /// False when no end event was read.
  /// </summary>
  public bool HasEndBeforeLastTick()
  {
    return EndEvent != null && EndEvent.Tick < GetLastTick();
  }

  public void SetEndEvent(uint tick)
  {
    if (EndEvent == null)
    {
      EndEvent = new TextPacket("end", tick);
      EndEvent.Owner = this;
    }
  }

  public void AddSection(Section section)
  {
    section.Owner = this;
    Sections.Add(section);
  }

  /// <summary>
  /// Runs only when the chart has no sections. It adds ten labels at tenths of GetLastTick. With a
  /// last tick of 4032, "30% - 40%" starts at (uint)(0.3 × 4032) = 1209.
  /// </summary>
  public void AddDefaultSections()
  {
    if (Sections.Count > 0)
    {
      return;
    }
    uint lastTick = GetLastTick();
    AddSection(new Section("0% - 10%", 0));
    for (int i = 1; i < 10; i++)
    {
      AddSection(new Section(String.Format("{0}0% - {1}0%", i, i + 1), (uint)(i / 10f * lastTick)));
    }
  }

  /// <summary>
  /// ticks = seconds × beats per second × ticks per beat, rounded. One second at 120 BPM with
  /// resolution 192 gives 384.
  /// </summary>
  public static uint SecondsDeltaToTicks(float fromSeconds, float toSeconds, float resolution, float bpm)
  {
    return (uint)System.Math.Round((toSeconds - fromSeconds) * bpm / 60 * resolution);
  }

  /// <summary>
  /// The inverse of SecondsDeltaToTicks: 384 ticks at resolution 192 and 120 BPM give 384 / 192 ×
  /// 60 / 120 = 1.0 second.
  /// </summary>
  public static float TickDeltaToSeconds(uint fromTick, uint toTick, float resolution, float bpm)
  {
    return (toTick - fromTick) / resolution * 60 / bpm;
  }

  /// <summary>
  /// Negative times clamp to 0. The scan keeps the last tempo whose Scale is below seconds, or
  /// Bpms[0] if none is. With 120 BPM at tick 0 and 60 BPM at tick 768 (Scale 2.0), at resolution
  /// 192, 3 seconds gives 768 + round(1 × 60 / 60 × 192) = 960.
  /// </summary>
  public uint SecondsToTick(float seconds, bool round = true)
  {

    if (seconds < 0){
      seconds = 0;
    }

    TimedPacket previous = this.Bpms[0];

    foreach(TimedPacket bpm in this.Bpms)
    {
      if (bpm.Scale >= seconds)
      {
        break;
      }

      previous = bpm;
    }

    return previous.Tick + SecondsDeltaToTicks(previous.Scale, seconds, Resolution, previous.Timeout / 1000f);
  }
  
  /// <summary>
  /// Computes exactly as SecondsToTick does.
  /// </summary>
  public uint SecondsToTickMinBpm(float seconds, bool round = true)
  {

    if (seconds < 0) {
      seconds = 0;
    }

    TimedPacket previous = this.Bpms[0];

    foreach(TimedPacket bpm in this.Bpms)
    {
      if (bpm.Scale >= seconds)
      {
        break;
      }

      previous = bpm;
    }

    return previous.Tick + SecondsDeltaToTicks(previous.Scale, seconds, Resolution, previous.Timeout / 1000f);
  }

  /// <summary>
  /// Takes the tempo entry ListSearch.FindLastAtOrBefore returns for this tick, keyed on each
  /// packet's Tick, and adds the time elapsed since that entry. With the tempo map in the
  /// SecondsToTick example, tick 960 gives 2.0 + 192 / 192 × 60 / 60 = 3.0.
  /// </summary>
  public float TickToSeconds(uint tick)
  {
    TimedPacket bpm = ListSearch.FindLastAtOrBefore<TimedPacket, List<TimedPacket>>(this.Bpms, tick, packet => packet.Tick);
    return bpm.Scale + TickDeltaToSeconds(bpm.Tick, tick, Resolution, bpm.Timeout / 1000f);
  }
  
  public void MarkDirty()
  {
    IsDirty = true;
  }
  
  internal static string BuildErrorMessage(Chart chart, string text, int offset, string stage, string context = null, string details = null)
  {
    string contextText = context != null ? " " + context : "";
    string detailsText = details != null ? " " + details : "";
    return String.Format("{0} Exception Encountered in \"{1}\" on line {2}{3}.{4}", stage, chart.Name ?? "<unknown>", LineNumbers.GetLineNumber(text, offset), contextText, detailsText);
  }

  internal static string BuildParseError(Chart chart, string text, int offset, string context = null, string details = null)
  {
    return BuildErrorMessage(chart, text, offset, "Parsing", context, details);
  }

  internal static string BuildLexError(Chart chart, string text, int offset, string context = null, string details = null)
  {
    return BuildErrorMessage(chart, text, offset, "Lexing", context, details);
  }
	
	#endregion //
	
	#region Notes Track

	/// <summary>
	/// Scale is the last entry's Scale plus the time from its tick at its tempo, so tempos must
	/// arrive in tick order. From 120 BPM at tick 0, a tempo at tick 768 with Resolution 192 gets
	/// Scale 2.0. Scales use Resolution as it is at this call and are not recomputed later. This is
	/// why a [Song] section that sets Resolution must precede [SyncTrack].
	/// </summary>
	public void AddBpm(TimedPacket bpm)
	{

		bpm.Owner = this;

		int count = this.Bpms.Count;

		float seconds;

		if (count == 0 && bpm.Tick == 0)
		{
			seconds = 0;
		}
		else
		{
			TimedPacket last = this.Bpms[count-1];
			seconds = last.Scale + TickDeltaToSeconds(last.Tick, bpm.Tick, this.Resolution, last.Timeout / 1000f);
		}

		bpm.Scale = seconds;

    // A tempo at the same tick as the last entry replaces it. Its Scale equals the replaced
    // entry's Scale because the tick delta is 0. This is how a file's tick-0 tempo replaces the
    // seeded 120 BPM.
    if (count > 0 && this.Bpms[count - 1].Tick == bpm.Tick)
    {
      this.Bpms[count-1] = bpm;
      return;
    }

    this.Bpms.Add(bpm);

	}

  /// <summary>
  /// The difference of two absolute times, so it spans any tempo changes between the ticks.
  /// </summary>
  public float GetSecondsBetweenTicks(uint fromTick, uint toTick)
  {
    if (fromTick != toTick)
    {
      return TickToSeconds(toTick) - TickToSeconds(fromTick);
    }
    else
    {
      return 0;
    }
  }
  
  #endregion
  	

	#region Sync Track
	
	/// <summary>
	/// Scale comes from TickToSeconds, so the tempo entries up to this tick must already be in
	/// Bpms. A signature at the same tick as the last entry replaces it, as with the seeded 4/4.
	/// </summary>
	public void AddTimeSignature(TimeSignatureEvent timeSignature)
	{
		timeSignature.Owner = this;

		timeSignature.Scale = this.TickToSeconds(timeSignature.Tick);

    if (this.TimeSignatures.Count > 0 && this.TimeSignatures[this.TimeSignatures.Count-1].Tick == timeSignature.Tick)
    {
      this.TimeSignatures[this.TimeSignatures.Count-1] = timeSignature;
      return;
    }

    this.TimeSignatures.Add(timeSignature);
	}
	
	/// <summary>
	/// Uses the index BinarySearch.FindClosest returns. If that entry lies after the tick, it steps
	/// back one. When no index is found, or the closest is the first entry and lies after the tick,
	/// it falls back to TimeSignatures[0], which the constructor guarantees exists.
	/// </summary>
	public TimeSignatureEvent GetTimeSignatureAt(uint tick)
	{

    var index = BinarySearch.FindClosest<TimeSignatureEvent>(tick, this.TimeSignatures);

		if (index != -1)
		{
			if (this.TimeSignatures[index].Tick <= tick)
			{
				return TimeSignatures[index];
			}
			else if (index > 0)
			{
				return TimeSignatures[index-1];
			}
		}
		
		return TimeSignatures[0];
		
	}
	#endregion

}
