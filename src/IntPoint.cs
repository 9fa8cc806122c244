/// <summary>
/// A pair of ints. BassAudioManager uses it as an inclusive range of stem indices (X first, Y last).
/// </summary>
public struct IntPoint
{
	public int X;

	public int Y;

	public static IntPoint Zero => new IntPoint(0, 0);

	public IntPoint(int x, int y)
	{
		X = x;
		Y = y;
	}
}
