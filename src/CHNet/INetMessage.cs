using LiteNetLib.Utils;

/// <summary>
/// A packet that can be sent: its message type is written before its fields.
/// </summary>
public interface INetMessage : INetSerializable
{
	NetMessageType MessageType { get; }
}
