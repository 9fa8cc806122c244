// Stand-in for Unity's Unity.Collections (NativeArray): a fixed-length array over a managed buffer.
// Not the engine; written from the game's calls.
using System;

namespace Unity.Collections
{
	public struct NativeArray<T> : IDisposable where T : struct
	{
		T[] buffer;

		/// <summary>An array that writes into the given buffer itself (a texture's raw data, for the engine stand-in).</summary>
		internal static NativeArray<T> View(T[] array)
		{
			return new NativeArray<T> { buffer = array };
		}

		public T this[int index]
		{
			set => Created()[index] = value;
		}

		public void Dispose()
		{
			Created();
			buffer = null;
		}

		T[] Created()
		{
			if (buffer == null)
			{
				throw new ObjectDisposedException("NativeArray", "The NativeArray has been disposed or was never created.");
			}
			return buffer;
		}
	}
}
