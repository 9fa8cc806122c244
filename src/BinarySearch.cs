using System.Collections.Generic;

/// <summary>
/// The tick-positioned base under the name the packets use (one thing with Envelope), and the
/// searches over tick-sorted lists.
/// </summary>
public class BinarySearch : Envelope
{
	public BinarySearch(uint tick) : base(tick)
	{
	}

	/// <summary>
	/// Index of the item whose tick is nearest to the given tick (the earlier one on a tie), or -1
	/// for an empty list. The list must be sorted by tick.
	/// </summary>
	public static int FindClosest<T>(uint tick, List<T> items) where T : Envelope
	{
		if (items == null || items.Count == 0)
		{
			return -1;
		}
		int low = 0;
		int high = items.Count - 1;
		while (low < high)
		{
			int mid = (low + high) / 2;
			if (items[mid].Tick < tick)
			{
				low = mid + 1;
			}
			else
			{
				high = mid;
			}
		}
		// low is the first item at or after the tick (or the last item); the one before it may be
		// nearer.
		if (low > 0 && tick - items[low - 1].Tick <= DistanceTo(items[low].Tick, tick))
		{
			return low - 1;
		}
		return low;
	}

	/// <summary>
	/// The index range (start inclusive, end exclusive) of the notes whose ticks lie between from
	/// and toInclusive.
	/// </summary>
	public static (int, int) FindRange(List<NoteTechnique> notes, uint from, uint toInclusive)
	{
		int start = LowerBound(notes, from);
		int end = toInclusive == uint.MaxValue ? notes.Count : LowerBound(notes, toInclusive + 1);
		return (start, end < start ? start : end);
	}

	private static int LowerBound(List<NoteTechnique> notes, uint tick)
	{
		int low = 0;
		int high = notes.Count;
		while (low < high)
		{
			int mid = (low + high) / 2;
			if (notes[mid].Tick < tick)
			{
				low = mid + 1;
			}
			else
			{
				high = mid;
			}
		}
		return low;
	}

	private static uint DistanceTo(uint a, uint b)
	{
		return a > b ? a - b : b - a;
	}
}
