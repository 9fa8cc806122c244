/*
 * Walks a list of song entries in foreach and skips entries marked filtered unless told to include
 * them. GetEnumerator returns a copy of the struct, so separate loops do not share a position. The
 * end index is fixed when the enumerator is built.
 */
using System.Collections.Generic;

public struct SongEntryEnumerator
{
	private int index;

	private readonly List<SongEntry> entries;

	private readonly int lastIndex;

	private readonly bool includeFiltered;

	public SongEntry Current
	{
		get
		{
			return entries[index];
		}
	}

	public SongEntryEnumerator(List<SongEntry> entries, bool includeFiltered)
	{
		this.entries = entries;
		index = -1;
		lastIndex = entries.Count - 1;
		this.includeFiltered = includeFiltered;
	}

	public bool MoveNext()
	{
		index++;
		while (!includeFiltered && index <= lastIndex && entries[index].filtered)
		{
			index++;
		}
		
		if (index <= lastIndex)
		{
			return true;
		}
		return false;
	}

	public SongEntryEnumerator GetEnumerator()
	{
		return this;
	}
}
