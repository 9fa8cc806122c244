namespace StrikeCore
{
	/// <summary>
	/// Play modifiers as bit flags; a player's set is stored whole in score records. The first eight
	/// fit the one-byte field of the older score layout.
	/// </summary>
	[System.Flags]
	public enum Modifier : uint
	{
		PRO_DRUMS = 0x1,
		UseColors = 0x2,
		NEW_SPECIAL_DRUMS = 0x4,
		NEW_SPECIAL_DRUMS_2 = 0x8,
		NEW_GHL_Continuation_144_1101_FIXES = 0x10,
		PittedDrums = 0x20,
		SeeThroughDrums = 0x40,
		RingGhl = 0x80,
		PittedSix = 0x100,
		Special_AceNoAutoFail = 0x2000
	}
}
