// Stand-in for the Discord rich-presence service: no client is reached; the presence is logged.
public static class DiscordPresence
{
	public static void Set(string details, string state)
	{
		UnityEngine.Debug.Log("Discord presence: " + details + " | " + state);
	}
}
