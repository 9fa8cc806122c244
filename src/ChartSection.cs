/*
 * Plain data record for a named chart section: its tick range, times and text events.
 */
using System.Collections.Generic;

public class ChartSection
{
	public double StartTime;

	public long StartTick;

	public long EndTick;

	public string Name;

	public List<TextEvent> Events = new List<TextEvent>();

	public double EndTime = -1.0;

	public double LastTime = -1.0;
}
