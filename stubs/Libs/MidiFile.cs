// Stand-in for DryWetMidi's standard MIDI file reader (Melanchall.DryWetMidi.Smf, before 5.0) and the timed events and
// notes of its Smf.Interaction namespace: hands on to the served NAudio.Midi package. Not the library; written from the
// game's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Melanchall.DryWetMidi.Smf
{
	public sealed class MidiFile
	{
		readonly NAudio.Midi.MidiFile file;

		MidiFile(NAudio.Midi.MidiFile file)
		{
			this.file = file;
		}

		/// <summary>Parses the file; throws when it is missing or is not a standard MIDI file.</summary>
		public static MidiFile Read(string filePath)
		{
			return new MidiFile(new NAudio.Midi.MidiFile(filePath, false));
		}

		public static MidiFile Read(Stream stream)
		{
			return new MidiFile(new NAudio.Midi.MidiFile(stream, false));
		}

		public TimeDivision TimeDivision => new TicksPerQuarterNoteTimeDivision((short)file.DeltaTicksPerQuarterNote);

		public IEnumerable<MidiChunk> Chunks => Enumerable.Range(0, file.Tracks).Select(i => new TrackChunk(file.Events[i]));
	}

	public abstract class TimeDivision
	{
	}

	public sealed class TicksPerQuarterNoteTimeDivision : TimeDivision
	{
		public TicksPerQuarterNoteTimeDivision(short ticksPerQuarterNote)
		{
			TicksPerQuarterNote = ticksPerQuarterNote;
		}

		public short TicksPerQuarterNote { get; }
	}

	public abstract class MidiChunk
	{
	}

	public sealed class TrackChunk : MidiChunk
	{
		internal readonly IList<NAudio.Midi.MidiEvent> Source;

		internal TrackChunk(IList<NAudio.Midi.MidiEvent> source)
		{
			Source = source;
		}
	}

	public abstract class MidiEvent
	{
	}

	public abstract class BaseTextEvent : MidiEvent
	{
		public string Text { get; internal set; }
	}

	public sealed class SequenceTrackNameEvent : BaseTextEvent
	{
	}

	public sealed class TextEvent : BaseTextEvent
	{
	}

	public sealed class LyricEvent : BaseTextEvent
	{
	}

	public sealed class SetTempoEvent : MidiEvent
	{
		public long MicrosecondsPerQuarterNote { get; internal set; }
	}

	/// <summary>The denominator is the beat unit itself (4 for a quarter note).</summary>
	public sealed class TimeSignatureEvent : MidiEvent
	{
		public byte Numerator { get; internal set; }

		public byte Denominator { get; internal set; }
	}
}

namespace Melanchall.DryWetMidi.Smf.Interaction
{
	public sealed class TimedEvent
	{
		public MidiEvent Event { get; internal set; }

		public long Time { get; internal set; }
	}

	public sealed class Note
	{
		public byte NoteNumber { get; internal set; }

		public long Time { get; internal set; }

		public long Length { get; internal set; }
	}

	public static class TimedEventsManagingUtilities
	{
		/// <summary>The track names, texts, lyrics, tempos and time signatures of the track, in time order.</summary>
		public static IEnumerable<TimedEvent> GetTimedEvents(this TrackChunk trackChunk)
		{
			foreach (NAudio.Midi.MidiEvent midiEvent in trackChunk.Source)
			{
				MidiEvent converted = midiEvent switch
				{
					NAudio.Midi.TextEvent text when text.MetaEventType == NAudio.Midi.MetaEventType.SequenceTrackName => new SequenceTrackNameEvent { Text = text.Text },
					NAudio.Midi.TextEvent text when text.MetaEventType == NAudio.Midi.MetaEventType.TextEvent => new TextEvent { Text = text.Text },
					NAudio.Midi.TextEvent text when text.MetaEventType == NAudio.Midi.MetaEventType.Lyric => new LyricEvent { Text = text.Text },
					NAudio.Midi.TempoEvent tempo => new SetTempoEvent { MicrosecondsPerQuarterNote = tempo.MicrosecondsPerQuarterNote },
					NAudio.Midi.TimeSignatureEvent signature => new TimeSignatureEvent { Numerator = (byte)signature.Numerator, Denominator = (byte)(1 << signature.Denominator) },
					_ => null
				};
				if (converted != null)
				{
					yield return new TimedEvent { Event = converted, Time = midiEvent.AbsoluteTime };
				}
			}
		}
	}

	public static class NotesManagingUtilities
	{
		/// <summary>The notes with a note off, in the order they start.</summary>
		public static IEnumerable<Note> GetNotes(this TrackChunk trackChunk)
		{
			return trackChunk.Source.OfType<NAudio.Midi.NoteOnEvent>().Where(on => on.OffEvent != null)
				.Select(on => new Note { NoteNumber = (byte)on.NoteNumber, Time = on.AbsoluteTime, Length = on.NoteLength });
		}
	}
}
