namespace StrikeCore
{
	/// <summary>
	/// The part a player plays; -1 stands for none. Band stands for several players at once.
	/// The upper-case names are the same parts under the names the note rewrites use: the six-fret
	/// parts, the five five-fret parts, the two drum kits, and Band as the part with no lanes.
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
		Band,
		REALGUITAR = Guitar,
		REALBASS = Bass,
		REALDRUMS = Rhythm,
		REALDRUMSPS = GuitarCoop,
		REALKEYSANIM = Keys,
		PROGUITAR = GHLGuitar,
		PROBASS = GHLBass,
		ELITEDRUMS = Drums,
		VOCALS = ProDrums,
		LIGHTSHOW = Band
	}
}
