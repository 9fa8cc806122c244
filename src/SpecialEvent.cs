/// <summary>
/// A phrase of a track ("S kind length" rows): star power, drum fills and drum lanes.
/// </summary>
public class SpecialEvent : Envelope
{
	public uint Length;

	public SpecialEvent(uint tick, uint length) : base(tick)
	{
		Length = length;
	}
}
