/*
 * Represents one chart note with timing, a button mask, a technique Style and a Flags bit set, and
 * links notes through PreviousNote and NextNote. The notes reachable along those links from a note
 * form its chord: ChordEnumerator walks them, and ChordMask and ChordCount fold over that walk.
 * Each flag helper property tests one NoteFlags bit. The links are set from outside, since neither
 * constructor assigns them.
 */
using System;
using System.Runtime.CompilerServices;

public class Note : ChartItem
{
	/// <summary>
	/// These bit values combine with OR in ButtonMask; HasFretButtons checks only the low four
	/// bits, B1 through W1.
	/// </summary>
	[Flags]
	public enum FretButtons : ushort
	{
		None = 0x0,
		B1 = 0x1,
		B2 = 0x2,
		B3 = 0x4,
		W1 = 0x8,
		W2 = 0x10,
		W3 = 0x20,
		Open = 0x40
	}

	[Flags]
	public enum LaneFlags
	{
		Lane1 = 0x1,
		Lane2 = 0x2,
		Lane3 = 0x4,
		OpenLane = 0x8
	}

	[Flags]
	public enum DrumPads : ushort
	{
		None = 0x0,
		TomRed = 0x1,
		TomYellow = 0x2,
		TomBlue = 0x4,
		TomGreen = 0x8,
		CymbalYellow = 0x10,
		CymbalBlue = 0x20,
		CymbalGreen = 0x40,
		KickOrange = 0x80,
		DoubleKickOrange = 0x100,
		FiveLaneGreen = 0x200
	}

	[Flags]
	public enum NoteFlags : uint
	{
		NONE = 0x0u,
		CHORD = 0x1u,
		DISJOINT = 0x2u,
		SLAVE = 0x4u,
		EXTENDED_SUSTAIN = 0x8u,
		STAR_POWER = 0x10u,
		STAR_POWER_END = 0x20u,
		SOLO_BEGIN = 0x40u,
		SOLO_END = 0x80u,
		DRUM_ACTIVATION = 0x100u,
		DRUMS_DISCO = 0x200u,
		DRUMS_LANE = 0x400u,
		DRUMS_LANE_DOUBLE = 0x800u,
		DRUMS_LANE_END = 0x1000u,
		DRUMS_FLAM = 0x2000u,
		DRUMS_GHOST = 0x4000u,
		DRUMS_ACCENT = 0x8000u,
		DRUMS_CYMBAL = 0x10000u,
		DRUMS_TOM = 0x20000u,
		DRUMS_SNARE = 0x40000u,
		PENDING_SYNC = 0x80000u
	}

	/// <summary>
	/// Yields every note reachable backward through PreviousNote (nearest first), then every note
	/// reachable forward through NextNote, and the origin last. For A&lt;-&gt;B&lt;-&gt;C started
	/// at B, the order is A, C, B.
	/// </summary>
	public struct ChordEnumerator
	{
		private readonly Note origin;

		private Note current;

		/// <summary>
		/// Phase flags: the backward walk is finished, the forward walk is finished, and the origin
		/// has already been yielded.
		/// </summary>
		private bool previousDone;

		private bool nextDone;

		private bool originDone;

		public Note Current => current;

		/// <summary>
		/// Returns a copy of the struct so that foreach can use it; advancing the copy leaves this
		/// value unchanged.
		/// </summary>
		public ChordEnumerator GetEnumerator()
		{
			return this;
		}

		[SpecialName]
		public Note GetCurrent()
		{
			return current;
		}

		/// <summary>
		/// The same walk as MoveNext (and Rewind): true while a chord note is found.
		/// </summary>
		public bool Advance()
		{
			if (!previousDone && !nextDone && !originDone)
			{
				current = current.PreviousNote;
				if (current != null)
				{
					return true;
				}
				previousDone = true;
				current = origin;
			}
			if (!nextDone && previousDone && !nextDone)
			{
				current = current.NextNote;
				if (current != null)
				{
					return true;
				}
				nextDone = true;
				current = origin;
			}
			if (previousDone && nextDone && !originDone && current != null)
			{
				return originDone = true;
			}
			return false;
		}

		/// <summary>
		/// The note must be non-null, because the first MoveNext reads its PreviousNote.
		/// </summary>
		public ChordEnumerator(Note note)
		{
			origin = note;
			current = origin;
			previousDone = (nextDone = (originDone = false));
		}

		[SpecialName]
		public Note GetCurrentNote()
		{
			return current;
		}

		public ChordEnumerator Enumerate()
		{
			return this;
		}

		public ChordEnumerator AsEnumerator()
		{
			return this;
		}

		public bool Rewind()
		{
			if (!previousDone && !nextDone && !originDone)
			{
				current = current.PreviousNote;
				if (current != null)
				{
					return true;
				}
				previousDone = true;
				current = origin;
			}
			if (!nextDone && previousDone && !nextDone)
			{
				current = current.NextNote;
				if (current != null)
				{
					return true;
				}
				nextDone = true;
				current = origin;
			}
			if (previousDone && nextDone && !originDone && current != null)
			{
				return originDone = true;
			}
			return false;
		}

		public bool MoveNext()
		{
			// Backward phase: each call steps one note back. On reaching null it resets to the
			// origin and falls through to the forward phase in the same call.
			if (!previousDone && !nextDone && !originDone)
			{
				current = current.PreviousNote;
				if (current != null)
				{
					return true;
				}
				previousDone = true;
				current = origin;
			}
			// The forward phase starts from the origin because the backward phase reset current
			// there.
			if (!nextDone && previousDone && !nextDone)
			{
				current = current.NextNote;
				if (current != null)
				{
					return true;
				}
				nextDone = true;
				current = origin;
			}
			// With both walks done, the origin itself is yielded exactly once.
			if (previousDone && nextDone && !originDone && current != null)
			{
				return originDone = true;
			}
			// Once originDone is set, every later call returns false.
			return false;
		}
	}

	private float start;

	private float duration;

	public float Start
	{
		get
		{
			return start;
		}
		set
		{
			start = value;
		}
	}

	public float Duration
	{
		get
		{
			return duration;
		}
		set
		{
			duration = value;
		}
	}

	public Note NextNote;

	public Note PreviousNote;

	public bool ForceHopo;

	public ushort ButtonMask { get; set; }

	public bool ForceTap;

	public bool IsOpenNote;

	public bool IsPlayed;

	public bool IsHeld;

	public NoteTechnique.Technique Style;

	public uint Tick { get; set; }

	public int Index { get; set; }

	public bool IsSoloEnd => (Flags & NoteFlags.SOLO_END) != NoteFlags.NONE;

	public bool IsTap => Style == NoteTechnique.Technique.Tap;

	public bool IsForced => ForceHopo || ForceTap;

	public bool IsStrum => Style == NoteTechnique.Technique.Strum;

	/// <summary>
	/// Example: Start 1.5 and Duration 0.25 give 1.75.
	/// </summary>
	public float EndTime => Start + Duration;

	public bool IsSoloBegin => (Flags & NoteFlags.SOLO_BEGIN) != NoteFlags.NONE;

	/// <summary>
	/// Creates a new enumerator on each access, so every read starts a fresh walk.
	/// </summary>
	public Note.ChordEnumerator Chord => new Note.ChordEnumerator(this);

	public bool IsHopo => Style == NoteTechnique.Technique.Hopo;

	public NoteFlags Flags;

	public bool IsDrumActivation => (Flags & NoteFlags.DRUM_ACTIVATION) != NoteFlags.NONE;

	public bool IsHopoOrTap => IsHopo || IsTap;

	[SpecialName]
	public bool HasOtherFlags()
	{
		// Clears SLAVE, EXTENDED_SUSTAIN, STAR_POWER and SOLO_END, then compares the rest with
		// CHORD, so this is true only if some bit above CHORD remains. CHORD|STAR_POWER leaves 0x1
		// and gives false; DISJOINT leaves 0x2 and gives true.
		return (Flags & ~(NoteFlags.SLAVE | NoteFlags.EXTENDED_SUSTAIN | NoteFlags.STAR_POWER | NoteFlags.SOLO_END)) > NoteFlags.CHORD;
	}

	public bool IsDrumGhost => (Flags & NoteFlags.DRUMS_GHOST) != NoteFlags.NONE;

	public bool HasFretButtons => (ButtonMask & 0xF) != 0;

	public bool IsSelected { get; set; }

	public bool IsDisjoint => (Flags & NoteFlags.DISJOINT) != NoteFlags.NONE;

	public bool IsDrumTom => (Flags & NoteFlags.DRUMS_TOM) != NoteFlags.NONE;

	public bool HasExtendedSustain => (Flags & NoteFlags.EXTENDED_SUSTAIN) != NoteFlags.NONE;

	[SpecialName]
	public bool IsTapOnly()
	{
		// Gives the same result as IsTapNotHopo: tap style and not hopo.
		return !IsHopo && IsTap;
	}

	[SpecialName]
	public bool IsTapNotHopo()
	{
		if (IsHopo || !IsTap)
		{
			return false;
		}
		return true;
	}

	public bool IsDrumSnare => (Flags & NoteFlags.DRUMS_SNARE) != NoteFlags.NONE;

	public bool HasStarPower => (Flags & NoteFlags.STAR_POWER) != NoteFlags.NONE;

	public bool IsSlave => (Flags & NoteFlags.SLAVE) != NoteFlags.NONE;

	public ushort ChordMask
	{
		get
		{
			ushort mask = 0;
			// ORs the masks of every chord note, this one included; masks 0x1, 0x2 and 0x4 give
			// 0x7.
			ChordEnumerator enumerator = Chord.Enumerate();
			while (enumerator.MoveNext())
			{
				Note note = enumerator.Current;
				mask = (ushort)(mask | note.ButtonMask);
			}
			return mask;
		}
	}

	[SpecialName]
	public ChordEnumerator GetEnumerator()
	{
		return new ChordEnumerator(this);
	}

	public int ChordCount
	{
		get
		{
			int count = 0;
			// Counts the notes in the walk, so an unlinked note gives 1.
			ChordEnumerator enumerator = Chord.Enumerate();
			while (enumerator.MoveNext())
			{
				_ = enumerator.Current;
				count++;
			}
			return count;
		}
	}

	public bool IsStarPowerEnd => (Flags & NoteFlags.STAR_POWER_END) != NoteFlags.NONE;

	public bool IsDrumCymbal => (Flags & NoteFlags.DRUMS_CYMBAL) != NoteFlags.NONE;

	public bool IsChord => (Flags & NoteFlags.CHORD) != NoteFlags.NONE;

	public bool IsDrumAccent => (Flags & NoteFlags.DRUMS_ACCENT) != NoteFlags.NONE;

	/// <summary>
	/// Stays -1 unless set from outside, because neither constructor assigns it.
	/// </summary>
	public int SortKey = -1;

	/// <summary>
	/// Copies only timing, mask, style, flags, tick and index. The links, force, selection and
	/// play-state fields keep their defaults, and SortKey stays -1.
	/// </summary>
	public Note(Note other)
	{
		Start = other.Start;
		Duration = other.Duration;
		ButtonMask = other.ButtonMask;
		Style = other.Style;
		Flags = other.Flags;
		Tick = other.Tick;
		Index = other.Index;
	}

	public Note(float startTime, float duration, ushort buttonMask, NoteTechnique.Technique Style, NoteFlags Flags, uint tick, int index)
	{
		Start = startTime;
		Duration = duration;
		ButtonMask = buttonMask;
		this.Style = Style;
		this.Flags = Flags;
		Tick = tick;
		Index = index;
	}
}
