/*
 * Computes statistics over each beat's timing difference, HitTime minus Time, skipping beats whose
 * HitTime is zero. The trimmed mean first takes the plain mean, then the sample deviation around
 * it, and averages only the differences within one deviation of that mean.
 */
using System;
using System.Collections.Generic;

public static class DifferenceStatistics
{
    public static double MeanOfDifferences(this List<Beat> beats)
    {
        double sum = 0;
        int count = 0;

        foreach (Beat beat in beats)
        {
            // Beats with HitTime exactly zero are left out of both the sum and the count.
            if (beat.HitTime != 0)
            {
                double difference = beat.HitTime - beat.Time;
                sum += difference;
                count++;
            }
        }

        if (count == 0) return 0;
        return sum / count;
    }

    public static double StandardDeviationOfDifferences(this List<Beat> beats, double mean)
    {
        double sum = 0;
        int count = 0;

        foreach (Beat beat in beats)
        {
            if (beat.HitTime != 0)
            {
                double difference = beat.HitTime - beat.Time;
                sum += (difference - mean) * (difference - mean);
                count++;
            }
        }

        // This divides by count minus one, so zero or one counted beat returns 0 instead of
        // dividing by zero.
        if (count <= 1) return 0;
        return Math.Sqrt(sum / (count - 1));
    }

    public static double TrimmedMeanOfDifferences(this List<Beat> beats)
    {
        double mean = MeanOfDifferences(beats);
        double standardDeviation = StandardDeviationOfDifferences(beats, mean);

        double sum = 0;
        int count = 0;

        foreach (Beat beat in beats)
        {
            if (beat.HitTime != 0)
            {
                double difference = beat.HitTime - beat.Time;
                // The bounds are inclusive. For example, a mean of 10 and a deviation of 4 keep
                // differences from 6 to 14.
                if (difference >= mean - standardDeviation && difference <= mean + standardDeviation)
                {
                    sum += difference;
                    count++;
                }
            }
        }

        if (count == 0) return 0;
        return sum / count;
    }
}
