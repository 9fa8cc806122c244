using LiteNetLib.Utils;

/// <summary>
/// A player's live state during a song. From the server, peer index 5 is the signal that starts the
/// song on every client.
/// </summary>
public class SongStartPacket : NetworkMessage
{
	public byte PeerIndex;

	public int Score;

	public int Combo;

	public int Multiplier;

	public float Life;

	public float StarPowerAmount;

	public bool IsStarPowerActive;

	public int NoteIndex;

	private int sentCombo;

	private int sentMultiplier;

	private bool sentStarPowerActive;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.SongStart;
		}
	}

	/// <summary>
	/// True when the state written since the last send shows a broken combo, a new multiplier or a
	/// star power change, which peers should see at once.
	/// </summary>
	public bool HasImportantChange()
	{
		return Combo < sentCombo || Multiplier != sentMultiplier || IsStarPowerActive != sentStarPowerActive;
	}

	public override void Serialize(NetDataWriter writer)
	{
		sentCombo = Combo;
		sentMultiplier = Multiplier;
		sentStarPowerActive = IsStarPowerActive;
		writer.Put(PeerIndex);
		writer.Put(Score);
		writer.Put(Combo);
		writer.Put(Multiplier);
		writer.Put(Life);
		writer.Put(StarPowerAmount);
		writer.Put(IsStarPowerActive);
		writer.Put(NoteIndex);
	}

	public override void Deserialize(NetDataReader reader)
	{
		PeerIndex = reader.GetByte();
		Score = reader.GetInt();
		Combo = reader.GetInt();
		Multiplier = reader.GetInt();
		Life = reader.GetFloat();
		StarPowerAmount = reader.GetFloat();
		IsStarPowerActive = reader.GetBool();
		NoteIndex = reader.GetInt();
	}
}
