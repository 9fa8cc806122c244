/*
 * Rewrites a chart's note list in place, mostly by remapping each Note's ButtonMask bit pattern,
 * setting its Style, or inserting and deleting notes. Each public method walks the whole list in
 * order, and most take the instrument so they can pick a per-instrument bit layout through
 * GetOpenNoteMask or their own switch. The deleting methods unlink a note from its
 * PreviousNote/NextNote neighbours and null its slot, then compact the list once with RemoveAll,
 * so indices stay stable during the walk. GenerateRandomChords reseeds Unity's shared Random from
 * the current song's checksum, so the same song and notes give the same chords.
 * ApplyExtendedSustain runs ShiftFlagsDown before its own remap.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using StrikeCore;
using Random = UnityEngine.Random;

public static class ChartProcessor
{
	/// <summary>
	/// Returns the bit or bits that count as the open lane: bit 6 for the pro and real families,
	/// bits 7 and 8 together (0x180) for ELITEDRUMS and VOCALS, and 0 for anything else, so for
	/// those instruments an "is open" test never matches.
	/// </summary>
	private static ushort GetOpenNoteMask(Instrument instrument)
	{
		switch (instrument)
		{
		case Instrument.PROGUITAR:
		case Instrument.PROBASS:
			return 1 << 6;
		case Instrument.REALDRUMS:
		case Instrument.REALDRUMSPS:
		case Instrument.REALGUITAR:
		case Instrument.REALBASS:
		case Instrument.REALKEYSANIM:
			return 1 << 6;
		case Instrument.ELITEDRUMS:
		case Instrument.VOCALS:
			return 1 << 7 | 1 << 8;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only notes whose IsHopo is true become Tap; the others keep their Style. ELITEDRUMS and
	/// VOCALS lists are returned untouched, as in the three setters below.
	/// </summary>
	public static void ApplyTapTechnique(List<Note> notes, Instrument instrument)
	{
		if (instrument == Instrument.ELITEDRUMS || instrument == Instrument.VOCALS)
		{
			return;
		}
		foreach (Note note in notes)
		{
			if (note.IsHopo)
			{
				note.Style = NoteTechnique.Technique.Tap;
			}
		}
	}

	/// <summary>
	/// Overwrites the Style of every note, with no per-note condition.
	/// </summary>
	public static void ApplyStrumTechnique(List<Note> notes, Instrument instrument)
	{
		if (instrument == Instrument.ELITEDRUMS || instrument == Instrument.VOCALS)
		{
			return;
		}
		foreach (Note note in notes)
		{
			note.Style = NoteTechnique.Technique.Strum;
		}
	}

	public static void ApplyHopoTechnique(List<Note> notes, Instrument instrument)
	{
		if (instrument == Instrument.ELITEDRUMS || instrument == Instrument.VOCALS)
		{
			return;
		}
		foreach (Note note in notes)
		{
			note.Style = NoteTechnique.Technique.Hopo;
		}
	}

	public static void ApplyDefaultTap(List<Note> notes, Instrument instrument)
	{
		if (instrument == Instrument.ELITEDRUMS || instrument == Instrument.VOCALS)
		{
			return;
		}
		foreach (Note note in notes)
		{
			note.Style = NoteTechnique.Technique.Tap;
		}
	}

	/// <summary>
	/// A note with any of bits 4..6 set is shifted right by three, moving bit 4 to 1, 5 to 2 and 6
	/// to 3. Lower bits in the same mask drop off: bits 6, 4 and 0 (81) become bits 3 and 1 (10).
	/// </summary>
	public static void ShiftFlagsDown(List<Note> notes, Instrument instrument)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			if ((notes[i].ButtonMask & (1 << 4 | 1 << 5 | 1 << 6)) != 0)
			{
				notes[i].ButtonMask >>= 3;
			}
		}
	}

	public static void ClearNoteFlags(List<Note> notes, Instrument instrument)
	{
		// Clears only bits 14 and 15 of each note's Flags and keeps all the others.
		Note.NoteFlags mask = ~(Note.NoteFlags)0xC000;
		for (int i = 0; i < notes.Count; i++)
		{
			notes[i].Flags &= mask;
		}
	}

	/// <summary>
	/// Only the single-lane masks 1&lt;&lt;1 and 1&lt;&lt;5 change, and the ChordMask picks the
	/// target. For example, mask 2 with ChordMask bit 2 set becomes 1; without bit 2 or bit 5 it
	/// becomes 4.
	/// </summary>
	public static void ResolveNoteStates(List<Note> notes, Instrument instrument)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			switch (notes[i].ButtonMask)
			{
			case 1 << 1:
				if ((notes[i].ChordMask & (1 << 2 | 1 << 5)) != 0)
				{
					notes[i].ButtonMask = 1 << 0;
				}
				else
				{
					notes[i].ButtonMask = 1 << 2;
				}
				break;
			case 1 << 5:
				if ((notes[i].ChordMask & (1 << 3 | 1 << 6)) != 0)
				{
					notes[i].ButtonMask = 1 << 4;
				}
				else
				{
					notes[i].ButtonMask = 1 << 6;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Does nothing unless force is set or some note's mask is exactly 1&lt;&lt;9. A 1&lt;&lt;9
	/// mask has no bit in 4..6, so ShiftFlagsDown leaves it as is and the switch below resolves it
	/// to lane 2 or 3.
	/// </summary>
	public static void ApplyExtendedSustain(List<Note> notes, Instrument instrument, bool force = false)
	{
		bool hasExtended = force;
		foreach (Note note in notes)
		{
			if (note.ButtonMask == 1 << 9)
			{
				hasExtended = true;
				break;
			}
		}
		if (!hasExtended)
		{
			return;
		}
		// Runs first, so the cases below see shifted masks; for example, an original 1<<4 becomes
		// 1<<1 and is then mapped to 1<<4 again.
		ShiftFlagsDown(notes, instrument);
		for (int i = 0; i < notes.Count; i++)
		{
			ushort buttons = notes[i].ButtonMask;
			switch (buttons)
			{
			case 1 << 0 | 1 << 1:
				continue;
			case 1 << 3:
				notes[i].ButtonMask = 1 << 6;
				continue;
			case 1 << 2:
				notes[i].ButtonMask = 1 << 2;
				continue;
			case 1 << 1:
				notes[i].ButtonMask = 1 << 4;
				continue;
			// Leaves the switch for the assignment after it, which writes 1<<0 again.
			case 1 << 0:
				break;
			default:
				// Every other mask, including chords, is left as the shift made it.
				if (buttons != 1 << 9)
				{
					continue;
				}
				if ((notes[i].ChordMask & (1 << 3 | 1 << 6)) != 0)
				{
					notes[i].ButtonMask = 1 << 2;
				}
				else
				{
					notes[i].ButtonMask = 1 << 3;
				}
				continue;
			}
			notes[i].ButtonMask = 1 << 0;
		}
	}

	/// <summary>
	/// Only notes flagged DRUMS_DISCO are changed: lane 0 goes to 4, and lanes 1 or 4 go to 0. Each
	/// note is visited once, so a 0 turned into 4 is not turned back.
	/// </summary>
	public static void ApplyDiscoDrums(List<Note> notes)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			if ((notes[i].Flags & Note.NoteFlags.DRUMS_DISCO) == 0)
			{
				continue;
			}
			switch (notes[i].ButtonMask)
			{
			case 1 << 0:
				notes[i].ButtonMask = 1 << 4;
				break;
			case 1 << 1:
			case 1 << 4:
				notes[i].ButtonMask = 1 << 0;
				break;
			}
		}
	}

	/// <summary>
	/// For each qualifying flam note, inserts a copy straight after it in the list on a
	/// neighbouring lane and links the copy as the original's PreviousNote. Any drum roll whose
	/// Info was the original is repointed at the copy.
	/// </summary>
	public static void SplitFlamNotes(List<Note> notes, List<NetPlayerState> drumRolls)
	{
		// Records the indices of inserted copies so they are never split again. 500 is only the
		// initial capacity.
		Dictionary<int, bool> inserted = new Dictionary<int, bool>(500);
		int rollIndex = 0;
		for (int i = 0; i < notes.Count; i++)
		{
			// Skips copies, notes without DRUMS_FLAM, notes with bit 7 or 8 in their mask, and
			// disjoint notes whose chord has more than two notes or no bit 7 or 8.
			if (inserted.ContainsKey(i) || (notes[i].Flags & Note.NoteFlags.DRUMS_FLAM) == 0 || (notes[i].ButtonMask & 3 << 7) != 0 || notes[i].IsDisjoint && (notes[i].ChordCount > 2 || (notes[i].ChordMask & 3 << 7) == 0))
			{
				continue;
			}
			// These flags are set on the original before the copy is built from it.
			notes[i].Flags |= Note.NoteFlags.CHORD | Note.NoteFlags.DISJOINT | Note.NoteFlags.EXTENDED_SUSTAIN;
			Note copy = new Note(notes[i]);
			// Clears bit 3 (0x8) of the copy's flags only.
			copy.Flags &= ~(Note.NoteFlags)0x8;
			// Activation moves from the original to the copy, and the roll that ended on the
			// original now ends on the copy.
			if ((notes[i].Flags & Note.NoteFlags.DRUM_ACTIVATION) != 0)
			{
				notes[i].Flags &= ~Note.NoteFlags.DRUM_ACTIVATION;
				copy.Flags |= Note.NoteFlags.DRUM_ACTIVATION;
				// A result of -1 leaves the roll list unchanged. rollIndex is reassigned on each
				// activation note and is not read between them.
				rollIndex = drumRolls.FindIndex(roll => roll.Info == notes[i]);
				if (rollIndex != -1)
				{
					drumRolls[rollIndex].Info = copy;
				}
			}
			// Pairs the lanes: 0 gets copy 1, 1 gets copy 2, 2 splits to 1 and 3, 3 to 2 and 3, 4
			// gets copy 5, 5 gets copy 6, and 6 splits to 5 and 6. For any other mask the flag
			// changes above stay on the original and no copy is inserted.
			switch (notes[i].ButtonMask)
			{
			case 1 << 0:
				copy.ButtonMask = 1 << 1;
				break;
			case 1 << 1:
				copy.ButtonMask = 1 << 2;
				break;
			case 1 << 2:
				notes[i].ButtonMask = 1 << 1;
				copy.ButtonMask = 1 << 3;
				break;
			case 1 << 3:
				notes[i].ButtonMask = 1 << 2;
				copy.ButtonMask = 1 << 3;
				break;
			case 1 << 4:
				copy.ButtonMask = 1 << 5;
				break;
			case 1 << 5:
				copy.ButtonMask = 1 << 6;
				break;
			case 1 << 6:
				notes[i].ButtonMask = 1 << 5;
				copy.ButtonMask = 1 << 6;
				break;
			default:
				continue;
			}
			notes[i].PreviousNote = copy;
			copy.NextNote = notes[i];
			notes.Insert(i + 1, copy);
			inserted[i + 1] = true;
			// Steps over the copy just placed at i + 1.
			i++;
		}
	}

	public static void RemoveLinkedNotes(List<Note> notes, Instrument instrument)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			// Lane 8 notes are unlinked from both neighbours, so the chain closes over the gap
			// before the note is dropped.
			if (notes[i].ButtonMask == 1 << 8)
			{
				if (notes[i].NextNote != null)
				{
					notes[i].NextNote.PreviousNote = notes[i].PreviousNote;
				}
				if (notes[i].PreviousNote != null)
				{
					notes[i].PreviousNote.NextNote = notes[i].NextNote;
				}
				notes[i] = null;
			}
		}
		// Compacts once after the loop; removing inside it would shift the indices being walked.
		notes.RemoveAll(note => note == null);
	}

	public static void RemoveSkippedNotes(List<Note> notes, Instrument instrument)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			// Turns lane 8 into lane 7, the mask RemoveMarkedNotes deletes.
			if (notes[i].ButtonMask == 1 << 8)
			{
				notes[i].ButtonMask = 1 << 7;
			}
		}
		notes.RemoveAll(note => note == null);
	}

	public static void RemoveMarkedNotes(List<Note> notes, Instrument instrument)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			Note note = notes[i];
			if (note.ButtonMask == 1 << 7)
			{
				if (note.NextNote != null)
				{
					note.NextNote.PreviousNote = note.PreviousNote;
				}
				if (note.PreviousNote != null)
				{
					note.PreviousNote.NextNote = note.NextNote;
				}
				notes[i] = null;
			}
		}
		notes.RemoveAll(note => note == null);
	}

	/// <summary>
	/// Removes duplicated events at the same position
	/// </summary>
	public static void RemoveDuplicateTimeNotes(List<Note> notes, Instrument instrument)
	{
		// Keeps the first note of each run of equal ticks; lastTick is updated only for kept
		// notes, so ticks 0, 0, 480, 480, 960 keep 0, 480 and 960. The i != 0 test keeps a first
		// note at tick 0.
		uint lastTick = 0u;
		for (int i = 0; i < notes.Count; i++)
		{
			if (lastTick == notes[i].Tick && i != 0)
			{
				notes[i] = null;
				continue;
			}
			lastTick = notes[i].Tick;
			// Every kept note ends on lane 7 with both links cleared.
			if (notes[i].ButtonMask != 1 << 7)
			{
				notes[i].ButtonMask = 1 << 7;
			}
			if (notes[i].PreviousNote != null)
			{
				notes[i].PreviousNote = null;
			}
			if (notes[i].NextNote != null)
			{
				notes[i].NextNote = null;
			}
		}
		notes.RemoveAll(note => note == null);
	}

	public static void ResetToStrum(List<Note> notes, Instrument instrument)
	{
		// Every note gets the same open mask, which is 0 for instruments without an open lane.
		ushort openMask = GetOpenNoteMask(instrument);
		foreach (Note note in notes)
		{
			note.ButtonMask = openMask;
			note.Style = NoteTechnique.Technique.Strum;
		}
	}

	public static void GenerateRandomChords(List<Note> notes, Instrument instrument)
	{
		int seed = 0;
		string checksumString = GlobalVariables.Instance.CurrentSong.checksumString;
		// The seed is the sum of character codes, so "AB" gives 65 + 66 = 131, and strings holding
		// the same characters in any order give the same seed.
		for (int i = 0; i < checksumString.Length; i++)
		{
			seed += checksumString[i];
		}
		ushort previousChord = 0;
		ushort currentChordMask = 0;
		ushort previousChordMask = 0;
		uint lastTick = 0u;
		ushort currentChord = 0;
		Random.InitState(seed);
		// VOCALS and ELITEDRUMS build chords tick by tick; the other instruments treat each note
		// on its own.
		bool isSpecial = instrument == Instrument.VOCALS || instrument == Instrument.ELITEDRUMS;
		BitRange bitRange = new BitRange
		{
			range = 0
		};
		// range is how many low bits a random mask may use. Unlisted instruments keep 0. fullMask
		// covers every lane, so range 6 gives 0x3F.
		switch (instrument)
		{
		case Instrument.PROGUITAR:
		case Instrument.PROBASS:
			bitRange.range = 6;
			break;
		case Instrument.REALDRUMS:
		case Instrument.REALDRUMSPS:
		case Instrument.REALGUITAR:
		case Instrument.REALBASS:
		case Instrument.REALKEYSANIM:
			bitRange.range = 5;
			break;
		case Instrument.VOCALS:
			bitRange.range = 7;
			break;
		case Instrument.ELITEDRUMS:
			bitRange.range = 4;
			break;
		}
		ushort fullMask = (ushort)((1 << bitRange.range) - 1);
		ushort openMask = GetOpenNoteMask(instrument);
		foreach (Note note in notes)
		{
			// Open notes are never rerolled; for the other instruments, notes with extended
			// sustain or covering every lane are also kept.
			if ((note.ButtonMask & openMask) != 0 || !isSpecial && (note.HasExtendedSustain || note.ButtonMask == fullMask))
			{
				continue;
			}
			// The new mask has as many lanes as the old one.
			int bitCount = BitOps.CountBits(note.ButtonMask);
			ushort newMask = 0;
			ushort chordMask = (ushort)(note.ChordMask & 0x7F);
			// If this tick's chord shape matches the previous tick's, the note takes the lane at
			// the same position in the previous chord: its index among chordMask's set bits picks
			// the bit that BitOps.GetBitAt gives from previousChord. With no match, newMask stays
			// 0.
			if (isSpecial && previousChordMask != 0 && previousChordMask == chordMask)
			{
				int bitIndex = 0;
				BitOps.MaskEnumerable bits = BitOps.GetSetBits(chordMask).Enumerate();
				while (bits.MoveNext())
				{
					if (bits.Current == note.ButtonMask)
					{
						newMask = BitOps.GetBitAt(previousChord, bitIndex);
						break;
					}
					bitIndex++;
				}
			}
			else
			{
				// Redraws until the mask differs from the previous note's, or, for the special
				// instruments, shares no normalized lane with lanes already chosen at this tick.
				do
				{
					newMask = GetRandomMask(bitCount, ref bitRange);
				}
				while (!isSpecial && previousChord == newMask || isSpecial && lastTick == note.Tick && ((newMask & NormalizeFlags(currentChord)) != 0 || (newMask & NormalizeFlags(currentChord)) != 0));
			}
			// Notes at the same tick add to currentChord; a new tick moves the current chord and
			// shape into the previous slots.
			if (isSpecial)
			{
				if (lastTick == note.Tick)
				{
					currentChord |= newMask;
				}
				else
				{
					previousChord = currentChord;
					currentChord = newMask;
					previousChordMask = currentChordMask;
					currentChordMask = chordMask;
				}
			}
			else
			{
				previousChord = newMask;
			}
			note.ButtonMask = newMask;
			lastTick = note.Tick;
		}
	}

	public static void RemapNoteFlags(List<Note> notes, Instrument instrument)
	{
		switch (instrument)
		{
		case Instrument.PROGUITAR:
		case Instrument.PROBASS:
		{
			foreach (Note note in notes)
			{
				ushort buttons = note.ButtonMask;
				// Pro layout: bits 0 and 2 swap, as do 3 and 5, while 1, 4 and 6 stay; higher bits
				// drop. Bits 0 and 3 (0b001001) become bits 2 and 5 (0b100100). A mask holding all
				// six lanes is kept.
				if (buttons == (1 << 0 | 1 << 1 | 1 << 2 | 1 << 3 | 1 << 4 | 1 << 5))
				{
					continue;
				}
				ushort remapped = 0;
				if ((buttons & 1 << 3) != 0)
				{
					remapped |= 1 << 5;
				}
				if ((buttons & 1 << 4) != 0)
				{
					remapped |= 1 << 4;
				}
				if ((buttons & 1 << 5) != 0)
				{
					remapped |= 1 << 3;
				}
				if ((buttons & 1 << 0) != 0)
				{
					remapped |= 1 << 2;
				}
				if ((buttons & 1 << 1) != 0)
				{
					remapped |= 1 << 1;
				}
				if ((buttons & 1 << 2) != 0)
				{
					remapped |= 1 << 0;
				}
				if ((buttons & 1 << 6) != 0)
				{
					remapped |= 1 << 6;
				}
				note.ButtonMask = remapped;
			}
			break;
		}
		case Instrument.REALDRUMS:
		case Instrument.REALDRUMSPS:
		case Instrument.REALGUITAR:
		case Instrument.REALBASS:
		case Instrument.REALKEYSANIM:
		{
			foreach (Note note in notes)
			{
				ushort buttons = note.ButtonMask;
				// Real layout: bits 0 and 4 swap, as do 1 and 3; bits 2 and 6 stay, and bit 5 and
				// higher drop. 0b00011 becomes 0b11000.
				if (buttons == (1 << 0 | 1 << 1 | 1 << 2 | 1 << 3 | 1 << 4))
				{
					continue;
				}
				ushort remapped = 0;
				if ((buttons & 1 << 0) != 0)
				{
					remapped |= 1 << 4;
				}
				if ((buttons & 1 << 1) != 0)
				{
					remapped |= 1 << 3;
				}
				if ((buttons & 1 << 2) != 0)
				{
					remapped |= 1 << 2;
				}
				if ((buttons & 1 << 3) != 0)
				{
					remapped |= 1 << 1;
				}
				if ((buttons & 1 << 4) != 0)
				{
					remapped |= 1 << 0;
				}
				if ((buttons & 1 << 6) != 0)
				{
					remapped |= 1 << 6;
				}
				note.ButtonMask = remapped;
			}
			break;
		}
		case Instrument.VOCALS:
		case Instrument.ELITEDRUMS:
		{
			foreach (Note note in notes)
			{
				ushort buttons = note.ButtonMask;
				// Each matching test overwrites the whole mask, so the highest set bit of 0..3
				// wins, mirrored: 0b0011 ends as 1<<2. Masks with none of bits 0..3 keep their
				// value.
				if (buttons != (1 << 0 | 1 << 1 | 1 << 2 | 1 << 3))
				{
					if ((buttons & 1 << 0) != 0)
					{
						note.ButtonMask = 1 << 3;
					}
					if ((buttons & 1 << 1) != 0)
					{
						note.ButtonMask = 1 << 2;
					}
					if ((buttons & 1 << 2) != 0)
					{
						note.ButtonMask = 1 << 1;
					}
					if ((buttons & 1 << 3) != 0)
					{
						note.ButtonMask = 1 << 0;
					}
				}
			}
			foreach (Note note in notes)
			{
				ushort buttons = note.ButtonMask;
				// others holds the ChordMask bits that differ from this note's mask, and the lane
				// beside it decides the new value. When two tests match, the later one wins.
				ushort others = (ushort)(note.ChordMask ^ buttons);
				if (buttons == (1 << 0 | 1 << 1 | 1 << 2 | 1 << 3))
				{
					continue;
				}
				if ((buttons & 1 << 4) != 0 && (others & 1 << 3) == 0)
				{
					note.ButtonMask = 1 << 6;
				}
				if ((buttons & 1 << 4) != 0 && (others & 1 << 3) != 0)
				{
					note.ButtonMask = 1 << 5;
				}
				if ((buttons & 1 << 5) != 0 && (others & 1 << 2) == 0)
				{
					note.ButtonMask = 1 << 5;
				}
				if ((buttons & 1 << 5) != 0 && (others & 1 << 2) != 0)
				{
					note.ButtonMask = 1 << 4;
				}
				if ((buttons & 1 << 6) != 0 && (others & 1 << 1) == 0)
				{
					note.ButtonMask = 1 << 4;
				}
				if ((buttons & 1 << 6) != 0 && (others & 1 << 1) != 0)
				{
					note.ButtonMask = 1 << 5;
				}
			}
			break;
		}
		case Instrument.LIGHTSHOW:
			break;
		}
	}

	/// <summary>
	/// For the first note at each tick whose chord has one or two lanes and is not open, adds one
	/// more lane to make a chord. The extra lane is walked to from one end of the chord and must
	/// not be held by a sustain, already be in the chord, or rebuild the last chord. SortKey gets
	/// every note's lane count before any lane is added.
	/// </summary>
	public static void AssignChordFrets(List<Note> notes, ControllerType controllerType)
	{
		int sustainStart = 0;
		uint lastTick = 0u;
		ushort lastChordMask = 0;
		ushort lastAddedLane = 0;
		ushort lastAssignedChord = 0;
		ushort openMask = 0;
		if (controllerType == ControllerType.GUITAR)
		{
			openMask = 1 << 6;
		}
		else
		{
			openMask = 1 << 6;
		}
		for (int i = 0; i < notes.Count; i++)
		{
			Note note = notes[i];
			note.SortKey = BitOps.CountBits(note.ButtonMask);
			// Only the first note at a new tick enters; lastTick starts at 0, so notes at tick 0
			// never do.
			if (note.Tick != lastTick)
			{
				lastTick = note.Tick;
				int chordSize = BitOps.CountBits(note.ChordMask);
				if (chordSize >= 3 || note.ButtonMask == openMask)
				{
					continue;
				}
				// sustainStart keeps the index of the last non-sustained note, where the search
				// for sustained lanes begins.
				if (!note.HasExtendedSustain)
				{
					sustainStart = i;
				}
				Note target = note;
				ushort heldLanes = note.ChordMask;
				// For a sustained chord, the shortest chord note becomes the target if the chord
				// is disjoint, and lanes held by sustains or overlapping notes are excluded.
				if (note.HasExtendedSustain && chordSize <= 2)
				{
					if (note.IsDisjoint)
					{
						Note.ChordEnumerator chordNotes = note.Chord.Enumerate();
						while (chordNotes.MoveNext())
						{
							Note chordNote = chordNotes.Current;
							if (target.Duration > chordNote.Duration)
							{
								target = chordNote;
							}
						}
					}
					heldLanes |= ChartQueries.GetSustainedLanes(notes, target.Tick, sustainStart);
					int searchStart = 0;
					// Walks back from i to the nearest index whose tick differs from the target's,
					// so the overlap search starts there.
					int j = i;
					while (i > 0)
					{
						if (notes[j].Tick != target.Tick)
						{
							searchStart = j;
							break;
						}
						j--;
					}
					if (target.Index > 0)
					{
						foreach (Note heldNote in ChartQueries.GetOverlappingNotes<Note>(notes, target.Tick, (uint)target.Index, searchStart))
						{
							heldLanes |= heldNote.ButtonMask;
						}
					}
				}
				ushort topLane;
				if (controllerType == ControllerType.GUITAR)
				{
					topLane = 1 << 5;
				}
				else
				{
					topLane = 1 << 4;
				}
				ushort lane = 0;
				ushort chordMask = target.ChordMask;
				bool movingDown;
				// A target using the top lane starts at BitOps.GetBitAt(chordMask, 0) and walks
				// down; otherwise it starts at the last index and walks up.
				if ((target.ButtonMask & topLane) != 0)
				{
					lane = BitOps.GetBitAt(chordMask, 0);
					movingDown = true;
				}
				else
				{
					int bitCount = BitOps.CountBits(chordMask);
					lane = BitOps.GetBitAt(chordMask, bitCount - 1);
					movingDown = false;
				}
				// A repeated chord shape without sustain reuses the lane added last time.
				if (lastChordMask == chordMask && !target.HasExtendedSustain)
				{
					target.ButtonMask |= lastAddedLane;
					if (BitOps.CountBits(lastAssignedChord) > 1)
					{
						target.Flags |= Note.NoteFlags.CHORD;
					}
				}
				else
				{
					// The lane bounces between 1 and topLane, turning at each end, for up to 12
					// steps. Guitar from 1<<3 upward tries 1<<4, then 1<<5, then turns to 1<<4.
					int attempts = 0;
					do
					{
						if (movingDown)
						{
							if (lane == 1)
							{
								movingDown = false;
								lane <<= 1;
							}
							else
							{
								lane >>= 1;
							}
						}
						else if (lane == topLane)
						{
							movingDown = true;
							lane >>= 1;
						}
						else
						{
							lane <<= 1;
						}
						attempts++;
						if ((heldLanes & lane) == 0 && (chordMask & lane) == 0 && (lastChordMask == chordMask || lastAssignedChord != (chordMask | lane)))
						{
							break;
						}
					}
					while (attempts < 12);
					// Updated even when no free lane was found in 12 steps; then the mask and
					// flags stay unchanged.
					lastChordMask = target.ChordMask;
					if (attempts < 12)
					{
						target.ButtonMask |= lane;
						target.Flags |= Note.NoteFlags.CHORD;
						lastAddedLane = lane;
					}
					lastAssignedChord = target.ChordMask;
				}
			}
		}
	}

	/// <summary>
	/// Bit 6 alone wins over every other bit. Otherwise the two halves swap: bits 0..2 go to 3..5
	/// and 3..5 go to 0..2, so bits 0, 1 and 3 (0b001011) become bits 3, 4 and 0 (0b011001). Higher
	/// bits drop.
	/// </summary>
	public static void RemapSustainFlags(List<Note> notes)
	{
		foreach (Note note in notes)
		{
			ushort buttons = note.ButtonMask;
			ushort remapped = 0;
			if ((buttons & 1 << 6) != 0)
			{
				remapped = 1 << 6;
			}
			else
			{
				if ((buttons & 1 << 3) != 0)
				{
					remapped |= 1 << 0;
				}
				if ((buttons & 1 << 4) != 0)
				{
					remapped |= 1 << 1;
				}
				if ((buttons & 1 << 5) != 0)
				{
					remapped |= 1 << 2;
				}
				if ((buttons & 1 << 0) != 0)
				{
					remapped |= 1 << 3;
				}
				if ((buttons & 1 << 1) != 0)
				{
					remapped |= 1 << 4;
				}
				if ((buttons & 1 << 2) != 0)
				{
					remapped |= 1 << 5;
				}
			}
			note.ButtonMask = remapped;
		}
	}

	/// <summary>
	/// Draws bit indices in [0, range) and redraws repeats until count distinct bits are set, so
	/// count must not exceed range or the loop never ends.
	/// </summary>
	private static ushort GetRandomMask(int count, ref BitRange bitRange)
	{
		ushort mask = 0;
		int found = 0;
		while (found < count)
		{
			ushort bit = (ushort)(1 << Random.Range(0, bitRange.range));
			if ((mask & bit) == 0)
			{
				mask |= bit;
				found++;
			}
		}
		return mask;
	}

	/// <summary>
	/// Copies bits 1..3 up into 4..6 and keeps the original bits: 0b0011 becomes 0b10011. Bit 0
	/// moves to bit 3, which the 0x70 mask clears.
	/// </summary>
	internal static ushort ToExtendedFlags(ushort flags)
	{
		return (ushort)(flags | (flags << 3) & 0x70);
	}

	/// <summary>
	/// Keeps bits 0..3 and folds bits 4..6 down to 1..3; bit 6 (0b1000000) becomes 0b1000.
	/// </summary>
	internal static ushort ToBaseFlags(ushort flags)
	{
		return (ushort)((flags & 0xF) | ((flags & 0x70) >> 3));
	}

	/// <summary>
	/// Folds and then spreads, so a lane in either 1..3 or 4..6 ends up in both: bit 5 becomes
	/// 0b100100, while bit 0 stays alone.
	/// </summary>
	internal static ushort NormalizeFlags(ushort flags)
	{
		return ToExtendedFlags(ToBaseFlags(flags));
	}

	/// <summary>
	/// Passed by ref to GetRandomMask; range is the number of low bits a random mask may use.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	private struct BitRange
	{
		public int range;
	}
}
