using System;
using System.Globalization;

/// <summary>
/// The 16-byte hash that names a song (the MD5 of its chart file). Shown and stored in older
/// score files as 32 hex digits.
/// </summary>
public struct SongHash : IEquatable<SongHash>
{
	private ulong high;

	private ulong low;

	public byte[] ToArray()
	{
		byte[] data = new byte[16];
		for (int i = 0; i < 8; i++)
		{
			data[i] = (byte)(high >> (56 - i * 8));
			data[i + 8] = (byte)(low >> (56 - i * 8));
		}
		return data;
	}

	public void SetData(byte[] data)
	{
		high = 0;
		low = 0;
		for (int i = 0; i < 8; i++)
		{
			high = (high << 8) | (i < data.Length ? data[i] : (byte)0);
			low = (low << 8) | (i + 8 < data.Length ? data[i + 8] : (byte)0);
		}
	}

	/// <summary>
	/// Reads 32 hex digits; anything else leaves the hash empty.
	/// </summary>
	public void SetData(string text)
	{
		ulong parsedHigh;
		ulong parsedLow;
		if (text != null && text.Length == 32
			&& ulong.TryParse(text.Substring(0, 16), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out parsedHigh)
			&& ulong.TryParse(text.Substring(16), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out parsedLow))
		{
			high = parsedHigh;
			low = parsedLow;
			return;
		}
		high = 0;
		low = 0;
	}

	public bool Equals(SongHash other)
	{
		return high == other.high && low == other.low;
	}

	public override bool Equals(object obj)
	{
		return obj is SongHash other && Equals(other);
	}

	public override int GetHashCode()
	{
		return (high ^ low).GetHashCode();
	}

	public override string ToString()
	{
		return high.ToString("x16", CultureInfo.InvariantCulture) + low.ToString("x16", CultureInfo.InvariantCulture);
	}
}
