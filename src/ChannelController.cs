using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The sound effects: one BASS sample per AudioCue, loaded by Initialize from Sounds/&lt;cue name&gt;.{ogg,mp3,wav,opus}
/// under the streaming assets folder. A cue without a file gets a short silent sample, so it still plays (and is
/// seen playing) without a sound of its own.
/// </summary>
public static class ChannelController
{
	private const int MaxChannelsPerCue = 4;

	private const float SilentSeconds = 0.25f;

	private static readonly Dictionary<AudioCue, int> samples = new Dictionary<AudioCue, int>();

	private static string SoundsFolder => Path.Combine(Application.dataPath, "StreamingAssets", "Sounds");

	/// <summary>
	/// Loads every cue's sample. Called by BassAudioManager right after BASS starts, so it runs again after each
	/// audio reset (BASS_Free drops the old samples).
	/// </summary>
	public static void Initialize()
	{
		samples.Clear();
		List<string> missing = new List<string>();
		foreach (AudioCue cue in Enum.GetValues(typeof(AudioCue)))
		{
			string path = BitOps.FindFileWithExtension(Path.Combine(SoundsFolder, cue.ToString()), BassAudioManager.AudioExtensions, -1);
			int sample = path != null ? BassNative.SampleLoad(path, 0L, 0L, MaxChannelsPerCue, StreamFlags.Float) : 0;
			if (sample == 0)
			{
				missing.Add(cue.ToString());
				sample = BassNative.SampleCreate((int)(48000 * SilentSeconds) * 2 * 4, 48000, 2, MaxChannelsPerCue, StreamFlags.Float);
			}
			if (sample != 0)
			{
				samples[cue] = sample;
			}
		}
		if (missing.Count > 0)
		{
			Debug.Log("Sound effects without a file (silent): " + string.Join(", ", missing));
		}
	}

	/// <summary>
	/// Stops every sound effect that is playing.
	/// </summary>
	public static void StopAll()
	{
		foreach (int sample in samples.Values)
		{
			BassNative.SampleStop(sample);
		}
	}

	/// <summary>
	/// The cue's sample and volume. variant is a hit velocity (1 to 127) that scales the volume; 0 plays at full
	/// volume. handle is 0 when the cue has no sample.
	/// </summary>
	public static ChannelInfo GetChannel(AudioCue cue, short variant)
	{
		int sample;
		samples.TryGetValue(cue, out sample);
		return new ChannelInfo
		{
			handle = sample,
			volume = variant > 0 ? Mathf.Clamp01(variant / 127f) : 1f,
		};
	}

	/// <summary>
	/// Plays the cue at the sound effects volume.
	/// </summary>
	public static void Raise(AudioCue cue)
	{
		if (BassAudioManager.Instance != null)
		{
			BassAudioManager.Instance.PlayStemSimple(cue);
		}
	}
}
