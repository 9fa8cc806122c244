// Stand-in for the MIDI input device layer (a MIDI library's device list and note listener): virtual input devices
// that a test or the start program plugs in by name and plays notes on. Not the library; written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Control side of the stand-in: the connected input devices, in the order they were plugged in. A note sent to a
/// device is queued on every open listener of that device and reaches the listener's OnNote at its next Poll.
/// </summary>
public static class MidiDevices
{
	internal static readonly List<string> connected = new List<string>();
	internal static readonly List<NoteListener> listeners = new List<NoteListener>();

	/// <summary>Plugs in a device under the name (nothing happens if one of that name is already connected).</summary>
	public static void Connect(string name)
	{
		if (!connected.Contains(name))
		{
			connected.Add(name);
		}
	}

	/// <summary>Unplugs the device; the devices after it move down one index.</summary>
	public static void Disconnect(string name)
	{
		connected.Remove(name);
	}

	/// <summary>Unplugs every device and closes every listener.</summary>
	public static void Reset()
	{
		connected.Clear();
		listeners.Clear();
	}

	/// <summary>A note-on (status 0x90 | channel) on the named device; velocity 0 is sent as a note-off (0x80).</summary>
	public static void SendNote(string name, byte note, byte velocity, int channel = 9)
	{
		if (!connected.Contains(name))
		{
			throw new ArgumentException("No MIDI device named " + name + " is connected");
		}
		byte status = (byte)((velocity == 0 ? 0x80 : 0x90) | (channel & 0x0F));
		double time = Time.realtimeSinceStartupAsDouble;
		foreach (NoteListener listener in listeners.ToArray())
		{
			if (listener.DeviceName == name)
			{
				listener.queue.Enqueue(new NoteListener.Message { Time = time, Status = status, Note = note, Velocity = velocity });
			}
		}
	}
}

/// <summary>The list of devices of one kind that are connected now.</summary>
public sealed class MidiDeviceList : IDisposable
{
	public enum DeviceKind
	{
		Input
	}

	bool disposed;

	/// <summary>The stand-in has input devices only.</summary>
	public MidiDeviceList(DeviceKind kind)
	{
	}

	public int GetDeviceCount()
	{
		return disposed ? 0 : MidiDevices.connected.Count;
	}

	/// <summary>The device's name, or "" when there is no device at that index.</summary>
	public string GetDeviceName(int index)
	{
		return index >= 0 && index < GetDeviceCount() ? MidiDevices.connected[index] : "";
	}

	public void Dispose()
	{
		disposed = true;
	}
}

/// <summary>
/// Listens to one input device, opened by its index in the device list. Poll hands the messages received since
/// the last poll to OnNote (device name, time in seconds on the engine's realtime clock, status, note, velocity).
/// </summary>
public sealed class NoteListener : IDisposable
{
	internal struct Message
	{
		public double Time;
		public byte Status;
		public byte Note;
		public byte Velocity;
	}

	internal readonly Queue<Message> queue = new Queue<Message>();

	public Action<string, double, byte, byte, byte> OnNote;

	public string DeviceName { get; }

	/// <summary>Throws when no device has that index.</summary>
	public NoteListener(int deviceIndex)
	{
		if (deviceIndex < 0 || deviceIndex >= MidiDevices.connected.Count)
		{
			throw new ArgumentOutOfRangeException(nameof(deviceIndex), "No MIDI input device with index " + deviceIndex);
		}
		DeviceName = MidiDevices.connected[deviceIndex];
		MidiDevices.listeners.Add(this);
	}

	public void Poll()
	{
		while (queue.Count > 0)
		{
			Message message = queue.Dequeue();
			OnNote?.Invoke(DeviceName, message.Time, message.Status, message.Note, message.Velocity);
		}
	}

	public void Dispose()
	{
		MidiDevices.listeners.Remove(this);
		queue.Clear();
	}
}
