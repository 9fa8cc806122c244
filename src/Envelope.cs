/// <summary>
/// Anything placed on the chart at a tick. Start is the tick in song seconds, worked out from the
/// owning chart's tempo map; with no owner it is 0.
/// </summary>
public class Envelope
{
	public uint Tick;

	public Chart Owner;

	public Envelope(uint tick)
	{
		Tick = tick;
	}

	public float Start
	{
		get
		{
			return Owner != null ? Owner.TickToSeconds(Tick) : 0f;
		}
	}
}
