namespace StrikeCore
{
	/// <summary>
	/// The kind of controller a player holds.
	/// </summary>
	public enum ControllerType
	{
		Guitar,
		GHLGuitar,
		Drums,
		ProDrums
	}
}
