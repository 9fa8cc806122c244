using System.Collections.Generic;

/// <summary>
/// Searches over a tick-sorted list of playable notes. Each one starts at the given index, so a
/// caller walking forward through the song can carry its last position along.
/// </summary>
public static class ChartQueries
{
	/// <summary>
	/// The index of the note nearest to the tick (the earlier one on a tie), or -1 when no note lies
	/// at or after start.
	/// </summary>
	public static int FindClosestIndex(List<Note> notes, uint tick, int start)
	{
		if (start < 0)
		{
			start = 0;
		}
		int best = -1;
		uint bestDistance = uint.MaxValue;
		for (int i = start; i < notes.Count; i++)
		{
			uint noteTick = notes[i].Tick;
			uint distance = noteTick > tick ? noteTick - tick : tick - noteTick;
			if (distance < bestDistance)
			{
				best = i;
				bestDistance = distance;
			}
			else if (noteTick > tick)
			{
				break;
			}
		}
		return best;
	}

	/// <summary>
	/// The first note exactly on the tick, or null.
	/// </summary>
	public static Note FindNoteAtTick(List<Note> notes, uint tick, int start)
	{
		for (int i = start < 0 ? 0 : start; i < notes.Count; i++)
		{
			if (notes[i].Tick == tick)
			{
				return notes[i];
			}
			if (notes[i].Tick > tick)
			{
				break;
			}
		}
		return null;
	}

	/// <summary>
	/// The notes from the from tick up to (not including) the to tick, with their indices.
	/// </summary>
	public static IEnumerable<(int, Note)> EnumerateRange(List<Note> notes, uint from, uint to, int start)
	{
		for (int i = start < 0 ? 0 : start; i < notes.Count; i++)
		{
			Note note = notes[i];
			if (note.Tick >= to)
			{
				yield break;
			}
			if (note.Tick >= from)
			{
				yield return (i, note);
			}
		}
	}

	/// <summary>
	/// The index of the first note after the tick that uses a lane of the mask, or -1.
	/// </summary>
	public static int FindNextIndexWithMask(List<Note> notes, long tick, int mask, int start)
	{
		for (int i = start < 0 ? 0 : start; i < notes.Count; i++)
		{
			if (notes[i].Tick > tick && (notes[i].ButtonMask & mask) != 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The index of the last note before the tick, or -1 when no note from start on reaches the
	/// tick (every note left lies before it).
	/// </summary>
	public static int FindLastIndexBefore(List<Note> notes, uint tick, int start)
	{
		for (int i = start < 0 ? 0 : start; i < notes.Count; i++)
		{
			if (notes[i].Tick >= tick)
			{
				return i - 1;
			}
		}
		return -1;
	}

	/// <summary>
	/// The lanes of the notes from start on that began before the tick and whose sustain still
	/// runs at it.
	/// </summary>
	public static ushort GetSustainedLanes(List<Note> notes, uint tick, int start)
	{
		ushort lanes = 0;
		for (int i = start < 0 ? 0 : start; i < notes.Count; i++)
		{
			Note note = notes[i];
			if (note.Tick >= tick)
			{
				break;
			}
			if (note.Index > 0 && note.Tick + (uint)note.Index > tick)
			{
				lanes |= note.ButtonMask;
			}
		}
		return lanes;
	}

	/// <summary>
	/// The notes from start on, other than those on the tick itself, whose span meets the span of
	/// the given length from the tick.
	/// </summary>
	public static IEnumerable<T> GetOverlappingNotes<T>(List<T> notes, uint tick, uint length, int start) where T : Note
	{
		uint end = tick + length;
		for (int i = start < 0 ? 0 : start; i < notes.Count; i++)
		{
			T note = notes[i];
			if (note.Tick >= end)
			{
				yield break;
			}
			if (note.Tick != tick && note.Tick + (uint)note.Index > tick)
			{
				yield return note;
			}
		}
	}
}
