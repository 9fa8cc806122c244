// Stand-in for the BASS audio library (bass, bass_fx, bassmix): the output device behind the natives, with no
// sound card. Not the library; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The device: channels with handles, lengths read from the files, positions that run with the engine's unscaled
/// clock (Time.realtimeSinceStartupAsDouble) while playing (tempo streams at 1 + tempo/100), attributes, slides,
/// effects and syncs. Time moves on whenever a native is called and at the end of each engine frame
/// (EngineLoop.AfterFrame), where the sync callbacks run. The public members are a read-only view for tests.
/// </summary>
public static class BassDevice
{
	internal enum Kind
	{
		Stream,
		Mixer,
		Tempo,
		Sample,
		SampleChannel,
	}

	internal sealed class Channel
	{
		public int Handle;
		public Kind Kind;
		public string File;
		public int Frequency;
		public int Channels;
		public int BytesPerSample;
		public double Length;
		public double Position;
		public bool Decode;
		public bool Playing;
		public bool Paused;
		public bool Stopped;
		public bool Ended;
		public int Max;
		public bool FreeSource;
		public Channel Mixer;
		public Channel Source;
		public Channel Sample;
		public readonly List<Channel> Inputs = new List<Channel>();
		public readonly Dictionary<ChannelAttribute, float> Attributes = new Dictionary<ChannelAttribute, float>();
		public readonly Dictionary<ChannelAttribute, Slide> Slides = new Dictionary<ChannelAttribute, Slide>();
		public readonly List<Sync> Syncs = new List<Sync>();
		public readonly Dictionary<int, object> Effects = new Dictionary<int, object>();

		public int BytesPerSecond => Frequency * Channels * BytesPerSample;
	}

	internal sealed class Slide
	{
		public float From;
		public float To;
		public double Elapsed;
		public double Duration;
		public bool Logarithmic;
	}

	internal sealed class Sync
	{
		public int Handle;
		public SyncType Type;
		public NativeSyncProc Proc;
		public IntPtr User;
	}

	internal static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
	internal static readonly Dictionary<int, Channel> effectOwners = new Dictionary<int, Channel>();
	internal static readonly Dictionary<int, string> plugins = new Dictionary<int, string>();
	static readonly List<KeyValuePair<Sync, int[]>> pending = new List<KeyValuePair<Sync, int[]>>();
	static int nextHandle = 0x10000;
	static double clock = double.NaN;
	static bool hooked;
	internal static ErrorCode lastError;

	/// <summary>True between a successful BassNative.Init and BassNative.Free.</summary>
	public static bool IsInitialized { get; private set; }

	/// <summary>Handles of the live streams, mixers, tempo streams, samples and sample channels.</summary>
	public static IReadOnlyList<int> Handles => channels.Keys.ToList();

	/// <summary>The file a stream or sample (or a channel of a sample) was created from; null for others.</summary>
	public static string GetFile(int handle)
	{
		Channel c = Find(handle);
		return c?.File ?? c?.Sample?.File;
	}

	internal static int NewHandle()
	{
		return nextHandle++;
	}

	internal static bool Fail(ErrorCode code)
	{
		lastError = code;
		return false;
	}

	internal static bool Ok()
	{
		lastError = ErrorCode.OK;
		return true;
	}

	internal static Channel Find(int handle)
	{
		Channel c;
		return channels.TryGetValue(handle, out c) ? c : null;
	}

	/// <summary>Finds a live channel, moving time on first; sets the handle error when there is none.</summary>
	internal static Channel Get(int handle)
	{
		Advance();
		Channel c = Find(handle);
		if (c == null)
		{
			Fail(ErrorCode.Handle);
		}
		return c;
	}

	internal static Channel Add(Channel c)
	{
		c.Handle = NewHandle();
		channels[c.Handle] = c;
		return c;
	}

	internal static void Start()
	{
		IsInitialized = true;
		clock = Time.realtimeSinceStartupAsDouble;
		if (!hooked)
		{
			hooked = true;
			EngineLoop.AfterFrame += OnAfterFrame;
		}
	}

	internal static void Stop()
	{
		foreach (Channel c in channels.Values.ToArray())
		{
			Free(c);
		}
		pending.Clear();
		IsInitialized = false;
	}

	internal static void Free(Channel c)
	{
		channels.Remove(c.Handle);
		c.Playing = false;
		c.Mixer?.Inputs.Remove(c);
		foreach (Channel input in c.Inputs)
		{
			input.Mixer = null;
		}
		foreach (int fx in c.Effects.Keys)
		{
			effectOwners.Remove(fx);
		}
		c.Syncs.Clear();
		if (c.Kind == Kind.Tempo && c.FreeSource && channels.ContainsKey(c.Source.Handle))
		{
			Free(c.Source);
		}
	}

	/// <summary>Seconds of the channel's data, or of the longest source for mixers and tempo streams.</summary>
	internal static double LengthOf(Channel c)
	{
		switch (c.Kind)
		{
			case Kind.Mixer:
				return c.Inputs.Count == 0 ? 0 : c.Inputs.Max(i => LengthOf(i));
			case Kind.Tempo:
				return LengthOf(c.Source);
			default:
				return c.Length;
		}
	}

	/// <summary>The channel whose position a position call reads or writes (a tempo stream's is its source's).</summary>
	internal static Channel PositionHolder(Channel c)
	{
		return c.Kind == Kind.Tempo ? PositionHolder(c.Source) : c;
	}

	internal static bool SetPosition(Channel c, double seconds)
	{
		Channel holder = PositionHolder(c);
		if (seconds < 0 || (holder.Kind != Kind.Mixer && seconds > holder.Length))
		{
			return Fail(ErrorCode.Position);
		}
		holder.Position = seconds;
		holder.Stopped = false;
		holder.Ended = holder.Kind != Kind.Mixer && seconds >= holder.Length;
		if (c != holder)
		{
			c.Ended = holder.Ended;
		}
		return Ok();
	}

	static bool Endless(Channel c)
	{
		return c.Kind == Kind.Mixer || (c.Kind == Kind.Tempo && Endless(c.Source));
	}

	internal static bool Applies(Channel c, ChannelAttribute attribute)
	{
		switch (attribute)
		{
			case ChannelAttribute.Tempo:
			case ChannelAttribute.TempoPreventClick:
				return c.Kind == Kind.Tempo;
			case ChannelAttribute.MixerThreads:
				return c.Kind == Kind.Mixer;
			default:
				return c.Kind != Kind.Sample;
		}
	}

	internal static float GetAttribute(Channel c, ChannelAttribute attribute)
	{
		float value;
		if (c.Attributes.TryGetValue(attribute, out value))
		{
			return value;
		}
		return attribute == ChannelAttribute.Volume ? 1f : 0f;
	}

	internal static void StartSlide(Channel c, ChannelAttribute attribute, float target, int milliseconds, bool logarithmic)
	{
		c.Slides[attribute] = new Slide
		{
			From = GetAttribute(c, attribute),
			To = target,
			Duration = Math.Max(0, milliseconds) / 1000d,
			Logarithmic = logarithmic,
		};
		RunSlides(c, 0);
	}

	static void RunSlides(Channel c, double dt)
	{
		foreach (KeyValuePair<ChannelAttribute, Slide> entry in c.Slides.ToArray())
		{
			Slide s = entry.Value;
			s.Elapsed += dt;
			double t = s.Duration <= 0 || s.Elapsed >= s.Duration - 1e-9 ? 1 : s.Elapsed / s.Duration;
			c.Attributes[entry.Key] = s.Logarithmic && s.From > 0 && s.To > 0
				? (float)(s.From * Math.Pow(s.To / s.From, t))
				: (float)(s.From + (s.To - s.From) * t);
			if (t >= 1)
			{
				c.Attributes[entry.Key] = s.To;
				c.Slides.Remove(entry.Key);
				Raise(c, SyncType.Slide, (int)entry.Key);
			}
		}
	}

	/// <summary>Moves every channel on to the engine clock: slides, and positions of what is playing.</summary>
	internal static void Advance()
	{
		double now = Time.realtimeSinceStartupAsDouble;
		double dt = double.IsNaN(clock) ? 0 : Math.Max(0, now - clock);
		clock = now;
		if (dt <= 0)
		{
			return;
		}
		foreach (Channel c in channels.Values.ToArray())
		{
			RunSlides(c, dt);
		}
		foreach (Channel c in channels.Values.ToArray())
		{
			if (c.Playing && !c.Decode)
			{
				double rate = c.Kind == Kind.Tempo ? Math.Max(0, 1 + GetAttribute(c, ChannelAttribute.Tempo) / 100d) : 1;
				Drive(c, dt * rate);
			}
		}
	}

	static void Drive(Channel c, double step)
	{
		switch (c.Kind)
		{
			case Kind.Tempo:
				Drive(c.Source, step);
				MarkEnd(c, c.Source.Ended);
				break;
			case Kind.Mixer:
				c.Position += step;
				foreach (Channel input in c.Inputs.ToArray())
				{
					if (!input.Ended && !input.Stopped)
					{
						Drive(input, step);
					}
				}
				MarkEnd(c, c.Inputs.Count > 0 && c.Inputs.All(i => i.Ended));
				break;
			default:
				c.Position = Math.Min(c.Position + step, c.Length);
				MarkEnd(c, c.Position >= c.Length);
				break;
		}
	}

	static void MarkEnd(Channel c, bool ended)
	{
		if (!ended || c.Ended)
		{
			c.Ended = ended;
			return;
		}
		c.Ended = true;
		Raise(c, SyncType.End, 0);
		if (!c.Decode && !Endless(c))
		{
			c.Playing = false;
		}
	}

	static void Raise(Channel c, SyncType type, int data)
	{
		foreach (Sync sync in c.Syncs)
		{
			if (sync.Type == type)
			{
				pending.Add(new KeyValuePair<Sync, int[]>(sync, new[] { c.Handle, data }));
			}
		}
	}

	static void OnAfterFrame()
	{
		Advance();
		KeyValuePair<Sync, int[]>[] due = pending.ToArray();
		pending.Clear();
		foreach (KeyValuePair<Sync, int[]> entry in due)
		{
			Channel c = Find(entry.Value[0]);
			if (c != null && c.Syncs.Contains(entry.Key))
			{
				entry.Key.Proc?.Invoke(entry.Key.Handle, entry.Value[0], entry.Value[1], entry.Key.User);
			}
		}
	}
}
