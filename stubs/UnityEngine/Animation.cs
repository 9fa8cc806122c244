// Stand-in for the Unity engine (UnityEngine): the Animator component, driven by named triggers. Nothing is animated;
// the triggers set are kept so that a run or a test can read them. Not the engine; written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// <summary>Every trigger set, in order.</summary>
		public readonly List<string> Triggers = new List<string>();

		public void SetTrigger(string name)
		{
			Triggers.Add(name);
		}
	}
}
