namespace CHNet.Server
{
	/// <summary>
	/// The byte a refused connection carries.
	/// </summary>
	public enum DenyReason : byte
	{
		ServerFull,
		ServerFull2,
		NoPlayersToSpectate,
		WrongServerVersion,
		Closed,
		WrongServerPassword
	}
}
