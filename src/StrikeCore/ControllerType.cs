namespace StrikeCore
{
	/// <summary>
	/// The kind of controller a player holds. GUITAR is the six-fret guitar under the name the note
	/// rewrites use.
	/// </summary>
	public enum ControllerType
	{
		Guitar,
		GHLGuitar,
		Drums,
		ProDrums,
		GUITAR = GHLGuitar
	}
}
