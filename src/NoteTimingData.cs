/// <summary>
/// Holds one chart item's timing together with its layer, variant, mask and priority. StopTime and
/// ComputeSpan both return StartTime plus EndTime, so start 2.0 and end 0.5 give 2.5. Reserved is
/// always zero.
/// </summary>
public class NoteTimingData : ChartItem
{
	public int Priority;

	private float startTime;

	private float endTime;

	private uint layer;

	public uint Mask;

	private int variant;

	public float StartTime
	{
		get
		{
			return startTime;
		}
		set
		{
			startTime = value;
		}
	}

	public float EndTime
	{
		get
		{
			return endTime;
		}
		set
		{
			endTime = value;
		}
	}

	public ushort Reserved => 0;

	public int Variant
	{
		get
		{
			return variant;
		}
		set
		{
			variant = value;
		}
	}

	public uint Layer
	{
		get
		{
			return layer;
		}
		set
		{
			layer = value;
		}
	}

	public float StopTime => StartTime + EndTime;

	public float ComputeSpan()
	{
		return StartTime + GetEndTime();
	}

	public float GetEndTime()
	{
		return endTime;
	}
}
