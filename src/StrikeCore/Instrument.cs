namespace StrikeCore
{
	/// <summary>
	/// The part a player plays; -1 stands for none. Band stands for several players at once.
	/// </summary>
	public enum Instrument : short
	{
		Guitar,
		Bass,
		Rhythm,
		GuitarCoop,
		GHLGuitar,
		GHLBass,
		Drums,
		ProDrums,
		Keys,
		Band
	}
}
