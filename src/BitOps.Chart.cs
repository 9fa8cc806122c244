/// <summary>
/// Lane mask helpers of the note rewrites.
/// </summary>
public static partial class BitOps
{
	public static int CountBits(ushort mask)
	{
		int count = 0;
		while (mask != 0)
		{
			mask &= (ushort)(mask - 1);
			count++;
		}
		return count;
	}

	/// <summary>
	/// The n-th set bit (counting from the lowest, from 0) as a mask, or 0 when the mask has fewer
	/// bits. Example: GetBitAt(0b10110, 1) is 0b00100.
	/// </summary>
	public static ushort GetBitAt(ushort mask, int index)
	{
		if (index < 0)
		{
			return 0;
		}
		for (int bit = 0; bit < 16; bit++)
		{
			ushort value = (ushort)(1 << bit);
			if ((mask & value) != 0)
			{
				if (index == 0)
				{
					return value;
				}
				index--;
			}
		}
		return 0;
	}

	public static MaskEnumerable GetSetBits(ushort mask)
	{
		return new MaskEnumerable(mask);
	}

	/// <summary>
	/// Walks the set bits of a mask from the lowest; Current is the bit as a mask. A value type, so
	/// every copy keeps its own position.
	/// </summary>
	public partial struct MaskEnumerable
	{
		private readonly ushort mask;

		private int bit;

		private ushort current;

		public MaskEnumerable(ushort mask)
		{
			this.mask = mask;
			bit = -1;
			current = 0;
		}

		public ushort Current => current;

		public MaskEnumerable Enumerate()
		{
			return this;
		}

		public bool MoveNext()
		{
			while (++bit < 16)
			{
				if ((mask & (1 << bit)) != 0)
				{
					current = (ushort)(1 << bit);
					return true;
				}
			}
			current = 0;
			return false;
		}
	}
}
