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
		/// <summary>The names of the events logged so far, in order (inspection).</summary>
		public static readonly List<string> Sent = new List<string>();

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
			Sent.Add(name);
			string fields = data == null ? "" : " " + string.Join(", ", data.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics event: " + name + fields);
			return AnalyticsResult.Ok;
		}
	}
}
