using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// The analytics session of the game, which also makes the profiles of players that join.
/// </summary>
public class AnalyticsService
{
	public void Initialize()
	{
		AnalyticsEvent.Custom("session_start", new Dictionary<string, object>());
	}

	public PlayerEntity CreatePlayerEntity(bool isBot, bool isRemotePlayer)
	{
		return new PlayerEntity { isBot = isBot, isRemotePlayer = isRemotePlayer };
	}
}
