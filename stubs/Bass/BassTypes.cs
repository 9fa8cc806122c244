// Stand-in for the BASS audio library bindings (bass, bass_fx, bassmix): the enums, structs and callback type that
// the natives take. Not the library; written from the game's calls.
using System;

public enum BassConfig
{
	GlobalSampleVolume = 4,
	GlobalStreamVolume = 5,
	UpdateThreads = 24,
	FloatDSP = 25,
	AsyncFileBuffer = 45,
	DevicePeriod = 53,
	IncludeDefaultDevice = 62,
}

[Flags]
public enum InitFlags
{
	Latency = 0x100,
}

/// <summary>Volume is 2: a slide sync passes the attribute as its data, and the game tests bit 2 of it.</summary>
public enum ChannelAttribute
{
	Volume = 2,
	Tempo = 0x10000,
	TempoPreventClick = 0x10100,
	MixerThreads = 0x13000,
}

/// <summary>Bytes is the position mode of the position calls; Float and Decode are flags of the create calls.</summary>
[Flags]
public enum StreamFlags
{
	Bytes = 0,
	Float = 0x100,
	Decode = 0x200000,
}

public enum ChannelState
{
	Stopped = 0,
	Playing = 1,
	Paused = 3,
}

public enum EffectType
{
	PitchShift = 0x10004,
}

[Flags]
public enum MixerFlags
{
	Default = 0,
	Float = 0x100,
	FxFreeSource = 0x10000,
	Decode = 0x200000,
}

public enum SyncType
{
	End = 2,
	Slide = 5,
}

public enum StereoPan
{
	All = -1,
}

public enum ErrorCode
{
	OK = 0,
	FileOpen = 2,
	Handle = 5,
	Position = 7,
	Init = 8,
	Already = 14,
	NotPlaying = 24,
	NoChannel = 18,
	IllegalType = 19,
	IllegalParam = 20,
	Device = 23,
	Decode = 38,
	FileFormat = 41,
}

/// <summary>Callback of a sync: sync handle, channel, data (the attribute for a slide sync), user value.</summary>
public delegate void NativeSyncProc(int handle, int channel, int data, IntPtr user);

/// <summary>Filled by BassNative.GetErrorInfo.</summary>
public struct ErrorInfo
{
	private string message;

	internal ErrorInfo(string message)
	{
		this.message = message;
	}

	public string GetMessage()
	{
		return message ?? "";
	}
}

/// <summary>Returned by BassNative.ChannelGetInfo.</summary>
public struct BassChannelInfo
{
	private int frequency;

	internal BassChannelInfo(int frequency)
	{
		this.frequency = frequency;
	}

	public int GetFrequency()
	{
		return frequency;
	}
}

/// <summary>An effect's parameter block as the natives take it; the game's parameter classes convert to it.</summary>
public struct FxParameterHandle
{
	public FxParameterHandle(object parameters)
	{
	}
}
