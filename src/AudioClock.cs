using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The calibration click track: a click on every beat, played through BASS. GetTime is the track's playback
/// position, so it is the time the player hears, with the output latency in it.
/// </summary>
public static class AudioClock
{
	private const int SampleRate = 44100;

	private const double ClickSeconds = 0.03;

	private static List<Beat> beats = new List<Beat>();

	private static int stream;

	private static string trackPath;

	/// <summary>
	/// The beats to click on (their Time, in seconds from the start of the track).
	/// </summary>
	public static void SetBeats(List<Beat> newBeats)
	{
		beats = newBeats ?? new List<Beat>();
		trackPath = null;
	}

	/// <summary>
	/// Plays the click track from its start.
	/// </summary>
	public static void Restart()
	{
		Stop();
		if (trackPath == null || !File.Exists(trackPath))
		{
			trackPath = WriteClickTrack();
		}
		stream = BassNative.StreamCreateFile(trackPath, 0L, 0L, (StreamFlags)0);
		if (stream == 0 || !BassNative.ChannelPlay(stream, true))
		{
			Debug.LogError("Calibration click track could not play: " + BassNative.GetLastError());
		}
	}

	/// <summary>
	/// Seconds since the click track started; 0 until it is playing (and after Stop).
	/// </summary>
	public static double GetTime()
	{
		if (stream == 0)
		{
			return 0d;
		}
		long position = BassNative.ChannelGetPosition(stream, StreamFlags.Bytes);
		return position <= 0 ? 0d : BassNative.ChannelBytes2Seconds(stream, position);
	}

	public static void Stop()
	{
		if (stream != 0)
		{
			BassNative.ChannelStop(stream);
			BassNative.StreamFree(stream);
			stream = 0;
		}
	}

	/// <summary>
	/// Writes a mono 16-bit WAV file with a short decaying 1 kHz click at each beat, lasting one second past the
	/// last beat.
	/// </summary>
	private static string WriteClickTrack()
	{
		double lastBeat = 0d;
		foreach (Beat beat in beats)
		{
			lastBeat = Math.Max(lastBeat, beat.Time);
		}
		short[] samples = new short[(int)((lastBeat + 1d) * SampleRate)];
		int clickLength = (int)(ClickSeconds * SampleRate);
		foreach (Beat beat in beats)
		{
			int start = (int)Math.Round(beat.Time * SampleRate);
			for (int i = 0; i < clickLength && start + i < samples.Length; i++)
			{
				double t = i / (double)SampleRate;
				double envelope = 1d - i / (double)clickLength;
				samples[start + i] = (short)(Math.Sin(2d * Math.PI * 1000d * t) * envelope * 0.8d * short.MaxValue);
			}
		}
		Directory.CreateDirectory(Application.temporaryCachePath);
		string path = Path.Combine(Application.temporaryCachePath, "calibration-clicks.wav");
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			int dataBytes = samples.Length * 2;
			writer.Write(new[] { 'R', 'I', 'F', 'F' });
			writer.Write(36 + dataBytes);
			writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)1);
			writer.Write(SampleRate);
			writer.Write(SampleRate * 2);
			writer.Write((short)2);
			writer.Write((short)16);
			writer.Write(new[] { 'd', 'a', 't', 'a' });
			writer.Write(dataBytes);
			foreach (short sample in samples)
			{
				writer.Write(sample);
			}
		}
		return path;
	}
}
