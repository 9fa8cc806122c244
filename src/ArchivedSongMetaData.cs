/// <summary>
/// The chart settings of a song as the host sends them to the other players of an online session.
/// </summary>
public class ArchivedSongMetaData
{
	public bool EighthNoteHopo;

	public byte MultiplierNote;

	public ushort HopoFrequency;

	public int Delay;

	public int VideoStartTime;

	public double Speed;

	public bool EndEvents;
}
