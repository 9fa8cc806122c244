// Stand-in for the Unity engine (UnityEngine.Animator): the animation state machine's parameters.
// Nothing is animated; triggers and bools keep their values so a run or a test can read them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		readonly HashSet<string> triggers = new HashSet<string>();

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		/// <summary>Control: a bool parameter's value.</summary>
		public bool GetBool(string name)
		{
			return bools.TryGetValue(name, out bool value) && value;
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		/// <summary>Control: whether a trigger was set.</summary>
		public bool WasTriggered(string name)
		{
			return triggers.Contains(name);
		}
	}
}
