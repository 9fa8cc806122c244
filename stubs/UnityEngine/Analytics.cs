// Stand-in for the Unity engine (UnityEngine.Analytics): events are written to the log and sent nowhere.
// Not the engine; written from the game's calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class AnalyticsEvent
	{
		public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
		{
			return Log(customEventName, eventData);
		}

		public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null)
		{
			return Log("game_start", eventData);
		}

		static AnalyticsResult Log(string name, IDictionary<string, object> data)
		{
			string fields = data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics event: " + name + fields);
			return AnalyticsResult.Ok;
		}
	}
}
