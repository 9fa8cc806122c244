using System;
using System.Collections.Generic;

/// <summary>
/// Searches over lists sorted by a tick key.
/// </summary>
public static class ListSearch
{
	/// <summary>
	/// The last item whose key is at or before the tick. When every item comes later the first is
	/// returned, and an empty list gives the default.
	/// </summary>
	public static T FindLastAtOrBefore<T, TList>(TList items, uint tick, Func<T, uint> key) where TList : IList<T>
	{
		if (items.Count == 0)
		{
			return default(T);
		}
		int low = 0;
		int high = items.Count - 1;
		while (low < high)
		{
			int mid = (low + high + 1) / 2;
			if (key(items[mid]) <= tick)
			{
				low = mid;
			}
			else
			{
				high = mid - 1;
			}
		}
		return items[low];
	}
}
