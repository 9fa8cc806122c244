/*
 * Defines tick-stamped event records, each passing its tick to the BinarySearch base constructor.
 * PacketBase subclasses add a ChartTrack Kind that no constructor here sets. TextPacket and
 * LyricEvent derive from BinarySearch directly, so they carry no Kind.
 */
using System;

public class NamedCommand : PacketBase
{
	public string Name;

	public NamedCommand(uint tick, string name) : base(tick) { this.Name = name; }
}

public abstract class PacketBase : BinarySearch
{
	public ChartTrack Kind;

	public PacketBase(uint tick) : base(tick) { }
}

public class CodedLabelPacket : PacketBase
{
	public int Code;
	public string Label;

	/// <summary>
	/// Unlike the other constructors here, this one takes the tick last.
	/// </summary>
	public CodedLabelPacket(int code, string label, uint tick): base(tick) { Code = code; Label = label; }
}

public class StatePacket : PacketBase
{
	public uint Id;
	public bool Enabled;
	public ushort Flags;

	/// <summary>
	/// Flags is left at zero, and Enabled is false when the argument is omitted.
	/// </summary>
	public StatePacket(uint tick, uint id, bool enabled = false)
		: base(tick) { Id = id; this.Enabled = enabled; }
}

public class TextPacket : BinarySearch
{
	public string Text;

	public TextPacket(string text, uint tick) : base(tick) { Text = text; }
}

public class IdPacket : PacketBase
{
	public uint Id;

	public IdPacket(uint tick, uint id) : base(tick) { Id = id; }
}

public class LyricEvent : BinarySearch
{
	public string Text;

	public LyricEvent.PhraseMarkerKind Kind;

	public LyricEvent(LyricEvent.PhraseMarkerKind kind, uint tick, string text) : base(tick)
	{
		Text = text;
		Kind = kind;
	}

	public enum PhraseMarkerKind
	{
		PhraseStart = 0,
		PhraseEnd = 1,
		LyricText = 2
	}
}
