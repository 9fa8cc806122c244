/// <summary>
/// The sound effects ChannelController plays. OverStrum1 to OverStrum4 (5 to 8) are the hit sounds, which the Pong
/// ball picks from at random.
/// </summary>
public enum AudioCue
{
	SongFail = 0,
	Beginning = 1,
	HighwayRewind = 2,
	StarPowerDeployed = 3,
	StarPowerRelease = 4,
	OverStrum1 = 5,
	OverStrum2 = 6,
	OverStrum3 = 7,
	OverStrum4 = 8,
	FreestyleKick = 9,
	FreestyleSnare = 10,
	FreestyleTom1 = 11,
	FreestyleTom2 = 12,
	FreestyleTom3 = 13,
	FreestyleCymbal1 = 14,
	FreestyleCymbal2 = 15,
	FreestyleCymbal3 = 16,
}
