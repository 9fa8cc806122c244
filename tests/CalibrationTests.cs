using System.Collections.Generic;
using Xunit;

public class CalibrationTests
{
	static List<Beat> Taps(params double[] offsets)
	{
		List<Beat> beats = new List<Beat>();
		for (int i = 0; i < offsets.Length; i++)
		{
			double time = 1 + i * 0.5;
			beats.Add(new Beat { Time = time, HitTime = double.IsNaN(offsets[i]) ? 0 : time + offsets[i], WasHit = !double.IsNaN(offsets[i]) });
		}
		return beats;
	}

	[Fact]
	public void TrimmedMeanDropsTapsOutsideOneDeviationAndSkipsMissedBeats()
	{
		List<Beat> beats = Taps(0.030, 0.031, 0.029, 0.030, 0.200, double.NaN);
		Assert.Equal(0.030, beats.TrimmedMeanOfDifferences(), 6);
	}

	[Fact]
	public void NoTapsGiveZero()
	{
		Assert.Equal(0, Taps(double.NaN, double.NaN).TrimmedMeanOfDifferences());
	}
}
