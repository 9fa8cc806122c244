// Stand-in for the Discord rich-presence service: no client is reached; the last presence is kept and logged.
public static class DiscordPresence
{
	public static string Details { get; private set; }

	public static string State { get; private set; }

	public static void Set(string details, string state)
	{
		Details = details;
		State = state;
		UnityEngine.Debug.Log("Discord presence: " + details + " | " + state);
	}
}
