/// <summary>
/// The song data stored in the header of an encrypted song package. Only the playback speed is
/// used; the other chart settings of such songs keep their defaults.
/// </summary>
public class ArchiveCatalog
{
	public double Speed;

	public void Read(byte[] header, ref int offset)
	{
		Speed = System.BitConverter.Int64BitsToDouble(ByteReader.ReadInt64(header, ref offset));
	}
}
