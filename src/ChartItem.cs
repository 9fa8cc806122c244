/// <summary>
/// Base of the items drawn on a highway: timing and length in song seconds and the lane mask,
/// each read from the item's own start, duration and mask.
/// </summary>
public abstract class ChartItem
{
	public float timing
	{
		get
		{
			switch (this)
			{
				case Note note:
					return note.Start;
				case MergedNote merged:
					return merged.Start;
				case NetPlayerState state:
					return state.OffsetX;
				case NoteTimingData timingData:
					return timingData.StartTime;
				default:
					return 0f;
			}
		}
	}

	public float length
	{
		get
		{
			switch (this)
			{
				case Note note:
					return note.Duration;
				case MergedNote merged:
					return merged.Duration;
				case NetPlayerState state:
					return state.OffsetY;
				case NoteTimingData timingData:
					return timingData.EndTime;
				default:
					return 0f;
			}
		}
	}

	public ushort Lane
	{
		get
		{
			switch (this)
			{
				case Note note:
					return note.ButtonMask;
				case MergedNote merged:
					return merged.ButtonMask;
				case NetPlayerState state:
					return state.NetId;
				case NoteTimingData timingData:
					return timingData.Reserved;
				default:
					return 0;
			}
		}
	}
}
