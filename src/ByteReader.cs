using System;

/// <summary>
/// Little-endian reads from a byte buffer at a moving offset.
/// </summary>
public static class ByteReader
{
	public static void ReadBytes(byte[] data, ref int offset, byte[] destination, uint count)
	{
		Buffer.BlockCopy(data, offset, destination, 0, (int)count);
		offset += (int)count;
	}

	public static byte ReadByte(byte[] data, ref int offset)
	{
		return data[offset++];
	}

	/// <summary>
	/// Swaps the byte order of a 64-bit value.
	/// </summary>
	public static ulong ConvertEndian(ulong value)
	{
		return System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(value);
	}

	public static uint ReadUInt32(byte[] data, ref int offset)
	{
		uint value = BitConverter.ToUInt32(data, offset);
		offset += 4;
		return value;
	}

	public static int ReadInt32(byte[] data, ref int offset)
	{
		int value = BitConverter.ToInt32(data, offset);
		offset += 4;
		return value;
	}

	public static long ReadInt64(byte[] data, ref int offset)
	{
		long value = BitConverter.ToInt64(data, offset);
		offset += 8;
		return value;
	}

	/// <summary>
	/// A 32-bit flag set.
	/// </summary>
	public static int ReadFlags(byte[] data, ref int offset)
	{
		return ReadInt32(data, ref offset);
	}

	public static void ReadArray(byte[] data, ref int offset, ulong[] destination, uint count)
	{
		for (uint i = 0; i < count; i++)
		{
			destination[i] = BitConverter.ToUInt64(data, offset);
			offset += 8;
		}
	}
}
