namespace StrikeCore
{
	/// <summary>
	/// The difficulty a player picks; stored as one byte in score records.
	/// </summary>
	public enum Difficulty : byte
	{
		Easy,
		Medium,
		Hard,
		Expert
	}
}
