/*
 * Carries one player's playback state as six raw fields and exposes them again through read-only
 * properties with other names. The wire layout is byte, byte, bool, int, int, float, written and
 * read in that same order, so any added field must go into both methods at the same position.
 */
using LiteNetLib.Utils;

/// <summary>
/// A player's solo counter state; SoloCounter names the same five values after their meaning.
/// </summary>
public class PlaybackStatePacket : NetworkMessage
{
	public byte PeerIndex;

	public byte State;

	public bool Flag;

	public int PrimaryValue;

	public int SecondaryValue;

	public float FloatValue;

	/// <summary>
	/// Widens the State byte to int, so bestPoints is always 0 to 255.
	/// </summary>
	public int bestPoints
	{
		get
		{
			return State;
		}
	}

	public bool savedHighCombo
	{
		get
		{
			return Flag;
		}
	}

	public int highestCombo
	{
		get
		{
			return PrimaryValue;
		}
	}

	public int comboNeeded
	{
		get
		{
			return SecondaryValue;
		}
	}

	public float MaxSoloScore
	{
		get
		{
			return FloatValue;
		}
	}

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.PlaybackState;
		}
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(PeerIndex);
		writer.Put(State);
		writer.Put(Flag);
		writer.Put(PrimaryValue);
		writer.Put(SecondaryValue);
		writer.Put(FloatValue);
	}

	public override void Deserialize(NetDataReader reader)
	{
		PeerIndex = reader.GetByte();
		State = reader.GetByte();
		Flag = reader.GetBool();
		PrimaryValue = reader.GetInt();
		SecondaryValue = reader.GetInt();
		FloatValue = reader.GetFloat();
	}
}
