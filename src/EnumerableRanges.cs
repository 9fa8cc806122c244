using System.Collections.Generic;

public static class EnumerableRanges
{
	/// <summary>
	/// The items from index start to index end, both included. end is cut to the last item, so int.MaxValue reads
	/// to the end of the list; a start past the end yields nothing.
	/// </summary>
	public static IEnumerable<T> EnumerateRange<T>(this IList<T> list, int start, int end)
	{
		if (start < 0)
		{
			start = 0;
		}
		if (end > list.Count - 1)
		{
			end = list.Count - 1;
		}
		for (int i = start; i <= end; i++)
		{
			yield return list[i];
		}
	}
}
