// Stand-in for the BASS audio library bindings (bass, bass_fx, bassmix): the native calls, answered by the device
// stand-in BassDevice. Not the library; written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Device = BassDevice;
using Channel = BassDevice.Channel;
using Kind = BassDevice.Kind;

/// <summary>
/// Imitates the BASS, BASS_FX and BASSmix calls the game makes: each call checks its handle and
/// arguments, keeps the channel's state on BassDevice, and sets the error code that GetLastError
/// then reports.
/// </summary>
public static class BassNative
{
	static readonly Dictionary<ErrorCode, string> Messages = new Dictionary<ErrorCode, string>
	{
		{ ErrorCode.OK, "All is OK" },
		{ ErrorCode.FileOpen, "Can't open the file" },
		{ ErrorCode.Handle, "Invalid handle" },
		{ ErrorCode.Position, "Invalid position" },
		{ ErrorCode.Init, "BASS_Init has not been successfully called" },
		{ ErrorCode.Already, "Already initialized" },
		{ ErrorCode.NoChannel, "Can't get a free channel" },
		{ ErrorCode.IllegalType, "An illegal type was specified" },
		{ ErrorCode.IllegalParam, "An illegal parameter was specified" },
		{ ErrorCode.Device, "Illegal device number" },
		{ ErrorCode.NotPlaying, "Not playing" },
		{ ErrorCode.Decode, "The channel is/isn't a decoding channel" },
		{ ErrorCode.FileFormat, "Unsupported file format" },
	};

	public static int GetVersion()
	{
		// Returns a fixed number, as do the GetVersion calls of the mixer and tempo classes below,
		// where the real library reports the version that is actually loaded.
		return 0x02041100;
	}

	public static ErrorCode GetLastError()
	{
		return Device.lastError;
	}

	public static void GetErrorInfo(int errorCode, ref ErrorInfo info)
	{
		string message;
		info = new ErrorInfo(Messages.TryGetValue((ErrorCode)errorCode, out message) ? message : "Unknown error " + errorCode);
	}

	/// <summary>Plugins known to the stand-in: bassopus (adds Ogg Opus files). Returns 0 for others.</summary>
	public static int PluginLoad(string file)
	{
		// Only the file name is examined and no file is loaded or even checked for existence, so
		// any name but bassopus fails with FileOpen; the real BASS_PluginLoad loads the plugin
		// file itself and accepts any BASS plugin.
		string name = Path.GetFileNameWithoutExtension(file ?? "").ToLowerInvariant();
		if (name.StartsWith("lib"))
		{
			name = name.Substring(3);
		}
		if (name != "bassopus")
		{
			Device.Fail(ErrorCode.FileOpen);
			return 0;
		}
		if (Device.plugins.ContainsValue(name))
		{
			Device.Fail(ErrorCode.Already);
			return 0;
		}
		int handle = Device.NewHandle();
		Device.plugins[handle] = name;
		Device.Ok();
		return handle;
	}

	public static bool PluginFree(int handle)
	{
		return Device.plugins.Remove(handle) ? Device.Ok() : Device.Fail(ErrorCode.Handle);
	}

	public static bool Configure(BassConfig option, int value)
	{
		// The option and the value are both ignored and the call always succeeds, whereas the real
		// BASS_SetConfig applies the setting and rejects an option it does not know.
		return Device.Ok();
	}

	public static bool Configure(BassConfig option, bool value)
	{
		return Configure(option, value ? 1 : 0);
	}

	public static bool SetDeviceBufferLength(int milliseconds)
	{
		return milliseconds > 0 ? Device.Ok() : Device.Fail(ErrorCode.IllegalParam);
	}

	public static bool SetPlaybackBufferLength(int milliseconds)
	{
		return milliseconds > 0 ? Device.Ok() : Device.Fail(ErrorCode.IllegalParam);
	}

	public static bool SetUpdatePeriod(int milliseconds)
	{
		return milliseconds >= 0 ? Device.Ok() : Device.Fail(ErrorCode.IllegalParam);
	}

	/// <summary>Device -1 is the default (1), 0 plays nothing but keeps time, 1 is the stand-in's only output.</summary>
	public static bool Init(int device, int frequency, InitFlags flags, IntPtr window, IntPtr clsid)
	{
		if (Device.IsInitialized)
		{
			return Device.Fail(ErrorCode.Already);
		}
		if (device < -1 || device > 1)
		{
			return Device.Fail(ErrorCode.Device);
		}
		// Frequency, flags, window and clsid are never used here, while the real BASS_Init uses
		// them to set up the output device.
		Device.Start();
		return Device.Ok();
	}

	public static bool Free()
	{
		if (!Device.IsInitialized)
		{
			return Device.Fail(ErrorCode.Init);
		}
		Device.Stop();
		return Device.Ok();
	}

	static Channel Load(string file, long offset, long length, bool isFloat, Kind kind)
	{
		if (!Device.IsInitialized)
		{
			Device.Fail(ErrorCode.Init);
			return null;
		}
		if (file == null || !File.Exists(file))
		{
			Device.Fail(ErrorCode.FileOpen);
			return null;
		}
		AudioFileInfo info = AudioFileInfo.Read(file, offset, length);
		if (info == null || (info.IsOpus && !Device.plugins.ContainsValue("bassopus")))
		{
			Device.Fail(ErrorCode.FileFormat);
			return null;
		}
		Device.Ok();
		return Device.Add(new Channel
		{
			Kind = kind,
			File = file,
			Frequency = info.Frequency,
			Channels = info.Channels,
			BytesPerSample = isFloat ? 4 : 2,
			Length = info.Seconds,
		});
	}

	/// <summary>A stream of the file (or of length bytes from offset; 0 = to the end). Decode streams go into mixers.</summary>
	public static int StreamCreateFile(string file, long offset, long length, StreamFlags flags)
	{
		Channel c = Load(file, offset, length, (flags & StreamFlags.Float) != 0, Kind.Stream);
		if (c == null)
		{
			return 0;
		}
		c.Decode = (flags & StreamFlags.Decode) != 0;
		return c.Handle;
	}

	/// <summary>A stream of a file held in memory (length bytes from offset; 0 = to the end).</summary>
	public static int StreamCreateFile(byte[] memory, long offset, long length, StreamFlags flags)
	{
		if (!Device.IsInitialized)
		{
			Device.Fail(ErrorCode.Init);
			return 0;
		}
		if (memory == null || offset < 0 || offset > memory.Length)
		{
			Device.Fail(ErrorCode.FileOpen);
			return 0;
		}
		byte[] part = new byte[length > 0 ? Math.Min(length, memory.Length - offset) : memory.Length - offset];
		Array.Copy(memory, offset, part, 0, part.Length);
		AudioFileInfo info = AudioFileInfo.Read(part);
		if (info == null || (info.IsOpus && !Device.plugins.ContainsValue("bassopus")))
		{
			Device.Fail(ErrorCode.FileFormat);
			return 0;
		}
		Device.Ok();
		return Device.Add(new Channel
		{
			Kind = Kind.Stream,
			Frequency = info.Frequency,
			Channels = info.Channels,
			BytesPerSample = (flags & StreamFlags.Float) != 0 ? 4 : 2,
			Length = info.Seconds,
			Decode = (flags & StreamFlags.Decode) != 0,
		}).Handle;
	}

	/// <summary>A sample of length bytes of silence (16-bit, or 32-bit with Float) for sound effects.</summary>
	public static int SampleCreate(int length, int frequency, int channels, int max, StreamFlags flags)
	{
		if (!Device.IsInitialized)
		{
			Device.Fail(ErrorCode.Init);
			return 0;
		}
		int bytesPerSample = (flags & StreamFlags.Float) != 0 ? 4 : 2;
		if (length <= 0 || frequency <= 0 || channels <= 0 || max < 1)
		{
			Device.Fail(ErrorCode.IllegalParam);
			return 0;
		}
		Device.Ok();
		return Device.Add(new Channel
		{
			Kind = Kind.Sample,
			Frequency = frequency,
			Channels = channels,
			BytesPerSample = bytesPerSample,
			Length = length / (double)(frequency * channels * bytesPerSample),
			Max = max,
		}).Handle;
	}

	/// <summary>A sample of the file for sound effects; each play takes a channel from SampleGetChannel.</summary>
	public static int SampleLoad(string file, long offset, long length, int max, StreamFlags flags)
	{
		if (max < 1)
		{
			Device.Fail(ErrorCode.IllegalParam);
			return 0;
		}
		Channel c = Load(file, offset, length, (flags & StreamFlags.Float) != 0, Kind.Sample);
		if (c == null)
		{
			return 0;
		}
		c.Max = max;
		return c.Handle;
	}

	/// <summary>A channel of the sample: an idle one of its channels, a new one, or (all busy, onlyNew false) the oldest.</summary>
	public static int SampleGetChannel(int sample, bool onlyNew)
	{
		Channel s = Device.Get(sample);
		if (s == null || s.Kind != Kind.Sample)
		{
			Device.Fail(ErrorCode.Handle);
			return 0;
		}
		List<Channel> own = Device.channels.Values.Where(c => c.Sample == s).OrderBy(c => c.Handle).ToList();
		Channel channel = onlyNew ? null : own.FirstOrDefault(c => !c.Playing && !c.Paused);
		if (channel == null && own.Count >= s.Max)
		{
			if (onlyNew)
			{
				Device.Fail(ErrorCode.NoChannel);
				return 0;
			}
			channel = own[0];
		}
		if (channel == null)
		{
			channel = Device.Add(new Channel { Kind = Kind.SampleChannel, Sample = s });
		}
		channel.Frequency = s.Frequency;
		channel.Channels = s.Channels;
		channel.BytesPerSample = s.BytesPerSample;
		channel.Length = s.Length;
		channel.Position = 0;
		channel.Playing = channel.Paused = channel.Ended = false;
		channel.Attributes.Clear();
		channel.Slides.Clear();
		channel.Syncs.Clear();
		Device.Ok();
		return channel.Handle;
	}

	/// <summary>Stops every channel of the sample.</summary>
	public static bool SampleStop(int sample)
	{
		Channel s = Device.Get(sample);
		if (s == null || s.Kind != Kind.Sample)
		{
			return Device.Fail(ErrorCode.Handle);
		}
		foreach (Channel c in Device.channels.Values.Where(c => c.Sample == s))
		{
			c.Playing = c.Paused = false;
		}
		return Device.Ok();
	}

	public static bool StreamFree(int handle)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		Device.Free(c);
		return Device.Ok();
	}

	public static bool ChannelPlay(int handle, bool restart)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Kind == Kind.Sample)
		{
			return Device.Fail(ErrorCode.Handle);
		}
		if (c.Decode)
		{
			return Device.Fail(ErrorCode.Decode);
		}
		if (restart || c.Ended)
		{
			Device.SetPosition(c, 0);
		}
		c.Playing = true;
		c.Paused = false;
		return Device.Ok();
	}

	public static bool ChannelPause(int handle)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		if (c.Decode)
		{
			return Device.Fail(ErrorCode.Decode);
		}
		if (!c.Playing)
		{
			return Device.Fail(ErrorCode.NotPlaying);
		}
		c.Playing = false;
		c.Paused = true;
		return Device.Ok();
	}

	public static bool ChannelStop(int handle)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		c.Playing = c.Paused = false;
		c.Stopped = c.Decode;
		return Device.Ok();
	}

	/// <summary>A decoding channel counts as playing while it has data left and was not stopped.</summary>
	public static ChannelState ChannelIsActive(int handle)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return ChannelState.Stopped;
		}
		Device.Ok();
		if (c.Decode)
		{
			return c.Stopped || c.Ended ? ChannelState.Stopped : ChannelState.Playing;
		}
		return c.Playing ? ChannelState.Playing : c.Paused ? ChannelState.Paused : ChannelState.Stopped;
	}

	public static long ChannelGetLength(int handle, StreamFlags mode)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return -1;
		}
		Device.Ok();
		// The mode is ignored here, as it is in both ChannelGetPosition and ChannelSetPosition, so
		// lengths and positions are always in bytes; real BASS also accepts other position modes
		// through this argument.
		return ChannelSeconds2Bytes(handle, Device.LengthOf(c));
	}

	public static long ChannelGetPosition(int handle, StreamFlags mode)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Kind == Kind.Sample)
		{
			Device.Fail(ErrorCode.Handle);
			return -1;
		}
		return ChannelSeconds2Bytes(handle, Device.PositionHolder(c).Position);
	}

	public static bool ChannelSetPosition(int handle, long position, StreamFlags mode)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Kind == Kind.Sample)
		{
			return Device.Fail(ErrorCode.Handle);
		}
		return Device.SetPosition(c, ChannelBytes2Seconds(handle, position));
	}

	public static double ChannelBytes2Seconds(int handle, long position)
	{
		Channel c = Device.Find(handle);
		if (c == null || position < 0)
		{
			Device.Fail(c == null ? ErrorCode.Handle : ErrorCode.IllegalParam);
			return -1;
		}
		Channel format = c.Kind == Kind.Tempo ? Device.PositionHolder(c) : c;
		return position / (double)format.BytesPerSecond;
	}

	public static long ChannelSeconds2Bytes(int handle, double position)
	{
		Channel c = Device.Find(handle);
		if (c == null || position < 0 || double.IsNaN(position) || double.IsInfinity(position))
		{
			Device.Fail(c == null ? ErrorCode.Handle : ErrorCode.IllegalParam);
			return -1;
		}
		Channel format = c.Kind == Kind.Tempo ? Device.PositionHolder(c) : c;
		return (long)(position * format.Frequency) * format.Channels * format.BytesPerSample;
	}

	public static BassChannelInfo ChannelGetInfo(int handle)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return default;
		}
		Device.Ok();
		return new BassChannelInfo(c.Kind == Kind.Tempo ? Device.PositionHolder(c).Frequency : c.Frequency);
	}

	public static bool ChannelSetAttribute(int handle, ChannelAttribute attribute, float value)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		if (!Device.Applies(c, attribute))
		{
			return Device.Fail(ErrorCode.IllegalType);
		}
		c.Slides.Remove(attribute);
		c.Attributes[attribute] = value;
		return Device.Ok();
	}

	public static bool ChannelGetAttribute(int handle, ChannelAttribute attribute, out float value)
	{
		value = 0f;
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		if (!Device.Applies(c, attribute))
		{
			return Device.Fail(ErrorCode.IllegalType);
		}
		value = Device.GetAttribute(c, attribute);
		return Device.Ok();
	}

	/// <summary>Moves the attribute to the value over the time with the engine clock; a slide sync fires at the end.</summary>
	public static bool ChannelSlideAttribute(int handle, ChannelAttribute attribute, float value, int milliseconds, bool logarithmic)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		if (!Device.Applies(c, attribute))
		{
			return Device.Fail(ErrorCode.IllegalType);
		}
		Device.StartSlide(c, attribute, value, milliseconds, logarithmic);
		return Device.Ok();
	}

	/// <summary>End syncs fire when the channel reaches its end while playing; slide syncs when a slide finishes.
	/// Callbacks run at the end of the engine frame.</summary>
	public static int ChannelSetSync(int handle, SyncType type, long parameter, NativeSyncProc procedure, IntPtr user)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Kind == Kind.Sample)
		{
			Device.Fail(ErrorCode.Handle);
			return 0;
		}
		if (procedure == null)
		{
			Device.Fail(ErrorCode.IllegalParam);
			return 0;
		}
		// The parameter is not stored, so no sync can depend on it, whereas real BASS reads it for
		// sync types that need a position or a value.
		BassDevice.Sync sync = new BassDevice.Sync { Handle = Device.NewHandle(), Type = type, Proc = procedure, User = user };
		c.Syncs.Add(sync);
		Device.Ok();
		return sync.Handle;
	}

	public static bool ChannelRemoveSync(int handle, int sync)
	{
		Channel c = Device.Get(handle);
		if (c == null)
		{
			return false;
		}
		return c.Syncs.RemoveAll(s => s.Handle == sync) > 0 ? Device.Ok() : Device.Fail(ErrorCode.Handle);
	}

	public static int ChannelSetFX(int handle, EffectType type, int priority)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Kind == Kind.Sample)
		{
			Device.Fail(ErrorCode.Handle);
			return 0;
		}
		// The type and the priority are not kept: the stub records only the parameter handle that
		// FXSetParameters later stores, while real BASS creates an effect of that type and places
		// it in the channel's chain by priority.
		int fx = Device.NewHandle();
		c.Effects[fx] = null;
		Device.effectOwners[fx] = c;
		Device.Ok();
		return fx;
	}

	public static bool FXSetParameters(int fx, FxParameterHandle parameters)
	{
		Channel owner;
		if (!Device.effectOwners.TryGetValue(fx, out owner))
		{
			return Device.Fail(ErrorCode.Handle);
		}
		owner.Effects[fx] = parameters;
		return Device.Ok();
	}

	public static bool ChannelRemoveFX(int handle, int fx)
	{
		Channel c = Device.Get(handle);
		if (c == null || !c.Effects.Remove(fx))
		{
			return Device.Fail(ErrorCode.Handle);
		}
		Device.effectOwners.Remove(fx);
		return Device.Ok();
	}
}

public static class BassMixNative
{
	public static int GetVersion()
	{
		return 0x02041100;
	}

	/// <summary>A mixer of decoding sources. Its length is its longest source's; it keeps running after they end.</summary>
	public static int CreateMixerStream(int frequency, int channels, MixerFlags flags)
	{
		if (!Device.IsInitialized)
		{
			Device.Fail(ErrorCode.Init);
			return 0;
		}
		if (frequency <= 0 || channels <= 0)
		{
			Device.Fail(ErrorCode.IllegalParam);
			return 0;
		}
		Device.Ok();
		return Device.Add(new Channel
		{
			Kind = Kind.Mixer,
			Frequency = frequency,
			Channels = channels,
			BytesPerSample = (flags & MixerFlags.Float) != 0 ? 4 : 2,
			Decode = (flags & MixerFlags.Decode) != 0,
		}).Handle;
	}

	public static bool MixerAddChannel(int mixer, int channel, MixerFlags flags)
	{
		Channel m = Device.Get(mixer);
		Channel c = Device.Get(channel);
		if (m == null || c == null || m.Kind != Kind.Mixer || c == m)
		{
			return Device.Fail(ErrorCode.Handle);
		}
		if (!c.Decode)
		{
			return Device.Fail(ErrorCode.Decode);
		}
		if (c.Mixer != null)
		{
			return Device.Fail(ErrorCode.Already);
		}
		// The flags are ignored, while the real BASS_Mixer_StreamAddChannel applies them to the
		// source it plugs in.
		c.Mixer = m;
		m.Inputs.Add(c);
		return Device.Ok();
	}

	/// <summary>Sets the position of a source plugged into a mixer.</summary>
	public static bool ChannelSetPosition(int handle, long position, StreamFlags mode)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Mixer == null)
		{
			return Device.Fail(ErrorCode.Handle);
		}
		return Device.SetPosition(c, BassNative.ChannelBytes2Seconds(handle, position));
	}
}

public static class BassFxNative
{
	public static int GetVersion()
	{
		return 0x02040C00;
	}

	/// <summary>A tempo stream over a decoding source; its Tempo attribute is the speed change in percent.</summary>
	public static int TempoCreate(int source, MixerFlags flags)
	{
		Channel s = Device.Get(source);
		if (s == null)
		{
			return 0;
		}
		if (!s.Decode)
		{
			Device.Fail(ErrorCode.Decode);
			return 0;
		}
		Device.Ok();
		return Device.Add(new Channel
		{
			Kind = Kind.Tempo,
			Source = s,
			FreeSource = (flags & MixerFlags.FxFreeSource) != 0,
			Decode = (flags & MixerFlags.Decode) != 0,
			Frequency = s.Frequency,
			Channels = s.Channels,
			BytesPerSample = s.BytesPerSample,
		}).Handle;
	}

	public static int TempoGetSource(int handle)
	{
		Channel c = Device.Get(handle);
		if (c == null || c.Kind != Kind.Tempo)
		{
			Device.Fail(ErrorCode.Handle);
			return 0;
		}
		Device.Ok();
		return c.Source.Handle;
	}
}
