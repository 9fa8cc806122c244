using System.Collections.Generic;

/// <summary>
/// The beat grid of a chart: the time of every beat from the start to one measure past the last
/// note, and whether it opens a measure, falls on a quarter note or lies between quarter notes.
/// </summary>
public class Highway
{
	public List<float> beatTimes = new List<float>();

	public List<BeatType> beatTypes = new List<BeatType>();

	// The last beat at or before the song time given to UpdatePosition.
	private int currentBeat;

	public List<float> BeatTimes => beatTimes;

	public int beatCount => beatTimes.Count;

	public long BeatCount => beatCount;

	public void Initialize(Chart chart)
	{
		beatTimes.Clear();
		beatTypes.Clear();
		currentBeat = 0;
		List<TimeSignatureEvent> signatures = chart.TimeSignatures;
		uint resolution = (uint)chart.ResolutionInt;
		uint endTick = chart.GetLastTick();
		uint tick = 0;
		int signatureIndex = 0;
		int beatInMeasure = 0;
		bool pastEnd = false;
		while (true)
		{
			while (signatureIndex + 1 < signatures.Count && signatures[signatureIndex + 1].Tick <= tick)
			{
				signatureIndex++;
				beatInMeasure = 0;
			}
			TimeSignatureEvent signature = signatures[signatureIndex];
			uint numerator = signature.Numerator == 0 ? 4u : signature.Numerator;
			uint step = resolution * 4 / (signature.Denominator == 0 ? 4u : signature.Denominator);
			if (step == 0)
			{
				step = 1;
			}
			if (beatInMeasure == 0 && pastEnd)
			{
				// The grid stops at the first measure line after the end, which closes the last bar.
				beatTimes.Add(chart.TickToSeconds(tick));
				beatTypes.Add(BeatType.MEASURE);
				break;
			}
			beatTimes.Add(chart.TickToSeconds(tick));
			if (beatInMeasure == 0)
			{
				beatTypes.Add(BeatType.MEASURE);
			}
			else
			{
				beatTypes.Add((tick - signature.Tick) % resolution == 0 ? BeatType.BEAT_STRONG : BeatType.BEAT_WEAK);
			}
			tick += step;
			beatInMeasure = (int)((beatInMeasure + 1) % numerator);
			if (tick > endTick)
			{
				pastEnd = true;
			}
		}
	}

	/// <summary>
	/// Moves the current beat to the song time in seconds; time may also go backwards.
	/// </summary>
	public void UpdatePosition(double songTime)
	{
		while (currentBeat > 0 && beatTimes[currentBeat] > songTime)
		{
			currentBeat--;
		}
		while (currentBeat + 1 < beatTimes.Count && beatTimes[currentBeat + 1] <= songTime)
		{
			currentBeat++;
		}
	}
}
