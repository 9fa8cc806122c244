// Stand-in for Unity's Unity.Collections (NativeArray, Allocator): a fixed-length array over a managed buffer.
// Not the engine; written from the game's calls.
using System;

namespace Unity.Collections
{
	public enum Allocator
	{
		Temp = 2,
		TempJob = 3,
		Persistent = 4,
	}

	public struct NativeArray<T> : IDisposable where T : struct
	{
		T[] buffer;

		public NativeArray(int length, Allocator allocator)
		{
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(length));
			}
			buffer = new T[length];
		}

		public NativeArray(T[] array, Allocator allocator)
		{
			buffer = (T[])array.Clone();
		}

		/// <summary>An array that reads and writes the given buffer itself (a texture's raw data, for the engine stand-in).</summary>
		internal static NativeArray<T> View(T[] array)
		{
			return new NativeArray<T> { buffer = array };
		}

		public bool IsCreated => buffer != null;

		public int Length => buffer?.Length ?? 0;

		public T this[int index]
		{
			get => Created()[index];
			set => Created()[index] = value;
		}

		public void CopyFrom(T[] array)
		{
			if (array.Length != Length)
			{
				throw new ArgumentException("The source array and the NativeArray differ in length.");
			}
			Array.Copy(array, Created(), array.Length);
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
