// Stand-in for the Unity engine (UnityEngine.Animator): the animation state machine's parameters.
// Nothing is animated and no parameter is kept.
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public void SetBool(string name, bool value)
		{
		}

		public void SetTrigger(string name)
		{
		}
	}
}
