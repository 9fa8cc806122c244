using System.Collections.Generic;
using LiteNetLib.Utils;

/// <summary>
/// For a run of songs in library order, whether every player in the lobby has the song. The reader
/// hands the flags out one at a time; past the end it gives false.
/// </summary>
public class AvailabilityChecker : NetworkMessage
{
	public int ʶʳˁʼʷʺʿʽʶʶʾ;

	private readonly List<bool> flags = new List<bool>();

	private int position;

	public override NetMessageType MessageType
	{
		get
		{
			return NetMessageType.SongAvailability;
		}
	}

	public void ʶˁʲʺˀˀʻʾʾʾʵ()
	{
		position = 0;
	}

	public bool ʳʺˀʼʸʽˁʶˀʹʿ()
	{
		return position < flags.Count && flags[position++];
	}

	public override void Serialize(NetDataWriter writer)
	{
		writer.Put(flags.Count);
		foreach (bool flag in flags)
		{
			writer.Put(flag);
		}
	}

	public override void Deserialize(NetDataReader reader)
	{
		ʶʳˁʼʷʺʿʽʶʶʾ = reader.GetInt();
		flags.Clear();
		for (int i = 0; i < ʶʳˁʼʷʺʿʽʶʶʾ; i++)
		{
			flags.Add(reader.GetBool());
		}
		position = 0;
	}
}
