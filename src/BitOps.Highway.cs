using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Highway helpers: where a chart time sits along the track, lane-bit iteration and hex colours.
/// A note at time t is drawn at z = (t - now) * speed + offset, so it reaches the strike line
/// (z = offset) at its own time.
/// </summary>
public static partial class BitOps
{
	public static float CalculateZPosition(float time, double now, float offset, float speed)
	{
		return (float)((time - now) * speed) + offset;
	}

	public static float GimmeMyNumericYPos(float time, double now, float offset, float speed)
	{
		return CalculateZPosition(time, now, offset, speed);
	}

	public static float TimeToDistance(float time, double now, float offset, float speed)
	{
		return CalculateZPosition(time, now, offset, speed);
	}

	public static float ʵʹˁʻʶʳʺʾʹʵʿ(float time, double now, float offset, float speed)
	{
		return CalculateZPosition(time, now, offset, speed);
	}

	/// <summary>
	/// The chart time that sits at track position z: the inverse of CalculateZPosition.
	/// </summary>
	public static float GimmeMyBoundary(float z, double now, float offset, float speed)
	{
		return (float)(now + (z - offset) / speed);
	}

	/// <summary>
	/// The set bits of a lane mask, each as a mask of its own (0x14 gives 0x4, then 0x10).
	/// </summary>
	public static IEnumerable<ushort> ExtractByBits(this ushort mask)
	{
		for (MaskEnumerable bits = GetSetBits(mask); bits.MoveNext();)
		{
			yield return bits.Current;
		}
	}

	/// <summary>
	/// In a foreach, a mask's set bits give their indices.
	/// </summary>
	public partial struct MaskEnumerable
	{
		public NoteIterator GetEnumerator()
		{
			return new NoteIterator(mask);
		}
	}

	public static NoteIterator FromMask(ushort mask)
	{
		return new NoteIterator(mask);
	}

	/// <summary>
	/// Walks the set bits of a lane mask from the lowest, giving each bit's index (mask 0x14 gives
	/// 2, then 4). Usable as an enumerator (MoveNext/Current) or as HasNext/Next.
	/// </summary>
	public struct NoteIterator
	{
		private int remaining;

		private int current;

		public NoteIterator(int mask)
		{
			remaining = mask & 0xFFFF;
			current = -1;
		}

		public int Current => current;

		public bool MoveNext()
		{
			if (remaining == 0)
			{
				return false;
			}
			int index = 0;
			while ((remaining & (1 << index)) == 0)
			{
				index++;
			}
			current = index;
			remaining &= remaining - 1;
			return true;
		}

		public bool HasNext()
		{
			return remaining != 0;
		}

		public int Next()
		{
			MoveNext();
			return current;
		}

		public NoteIterator Iterate()
		{
			return this;
		}

		public NoteIterator Enumerate()
		{
			return this;
		}
	}

	/// <summary>
	/// Reads "#RRGGBB" or "#RRGGBBAA" (the # is optional). alpha multiplies the colour's alpha; a
	/// value above 1 is taken as a percentage. Text that is not a colour gives white.
	/// </summary>
	public static Color HexToRGBA(string hex, float alpha)
	{
		if (!TryParseHexColor(hex, out Color color))
		{
			color = Color.white;
		}
		if (alpha > 1f)
		{
			alpha /= 100f;
		}
		color.a *= Mathf.Clamp01(alpha);
		return color;
	}

	public static bool TryParseHexColor(string hex, out Color color)
	{
		color = Color.white;
		if (hex == null)
		{
			return false;
		}
		hex = hex.Trim().TrimStart('#');
		if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
		{
			return false;
		}
		if (hex.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}
		color = new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
		return true;
	}
}
