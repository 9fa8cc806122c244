/*
 * Checks calibration two ways: the trimmed mean on hand-made beats, and a full run of the
 * Calibration scene. In the full run, timed key taps carry set lags, and those lags must come back
 * as offsets in settings.ini.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CalibrationTests
{
	static List<Beat> Taps(params double[] offsets)
	{
		List<Beat> beats = new List<Beat>();
		for (int i = 0; i < offsets.Length; i++)
		{
			// Beats fall at 1, 1.5, 2 … seconds; a NaN offset makes a missed beat with a hit time
			// of 0.
			double time = 1 + i * 0.5;
			beats.Add(new Beat { Time = time, HitTime = double.IsNaN(offsets[i]) ? 0 : time + offsets[i], WasHit = !double.IsNaN(offsets[i]) });
		}
		return beats;
	}

	[Fact]
	public void TrimmedMeanDropsTapsOutsideOneDeviationAndSkipsMissedBeats()
	{
		// The five hits average 0.064 with a deviation near 0.07, so only 0.200 lies outside; the
		// other four average 0.030, and the missed beat is not counted.
		List<Beat> beats = Taps(0.030, 0.031, 0.029, 0.030, 0.200, double.NaN);
		Assert.Equal(0.030, beats.TrimmedMeanOfDifferences(), 6);
	}

	[Fact]
	public void NoTapsGiveZero()
	{
		Assert.Equal(0, Taps(double.NaN, double.NaN).TrimmedMeanOfDifferences());
	}

	static void StepTo(double time)
	{
		// The last step is cut short to land on the target time; the 1e-5 margin stops a near-zero
		// extra step.
		while (Time.realtimeSinceStartupAsDouble < time - 1e-5)
		{
			EngineLoop.Step((float)Math.Min(Program.Frame, time - Time.realtimeSinceStartupAsDouble));
		}
	}

	/// <summary>
	/// Taps green; the time of the frame that sees it.
	/// </summary>
	static double Tap()
	{
		Input.Press(KeyCode.A);
		EngineLoop.Step(Program.Frame);
		double at = Time.realtimeSinceStartupAsDouble;
		Input.Release(KeyCode.A);
		EngineLoop.Step(Program.Frame);
		return at;
	}

	/// <summary>
	/// Starts a phase with a tap, taps that many of its beats (2 s after the start, then every 0.5 s) lag seconds
	/// late, and waits out the phase.
	/// </summary>
	static void Phase(double lag, int taps)
	{
		double start = Tap();
		for (int i = 0; i < taps; i++)
		{
			// Stopping one frame early lets Tap's own frame see the press exactly lag seconds
			// after the beat.
			StepTo(start + 2 + i * 0.5 + lag - Program.Frame);
			Tap();
		}
		StepTo(start + 27);
	}

	static string Calibrate(string root, double audioLag, double videoLag, int taps)
	{
		TestGame.Start(root);
		MidiTests.Seat(0, false);
		SceneManager.LoadScene("Calibration");
		TestGame.Run(0.1f);
		Phase(audioLag, taps);
		Phase(videoLag, taps);
		Tap();
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu" && !GlobalVariables.IsSaving);
		return File.ReadAllText(Path.Combine(root, "settings.ini")).Replace("\r", "");
	}

	[Fact]
	public void TapsLateToTheClicksAndEarlyToTheFlashesAreSavedAsOffsetsAndAPhaseWithoutTapsKeepsThem()
	{
		string root = TestGame.NewRoot();
		// A 30 ms lag may save as 30 or 31 depending on frame timing. The second run reuses the
		// same root, so a run with no taps must leave both saved values in place.
		string saved = "\\[offsets\\]\naudio = 3[01]\nvideo = -10\n";
		Assert.Matches(saved, Calibrate(root, 0.030, -0.010, 8));
		Assert.Matches(saved, Calibrate(root, 0, 0, 0));
	}
}
