// Stand-in for the Unity engine (UnityEngine): scripts and their messages (Awake, OnEnable, Start, Update,
// FixedUpdate, LateUpdate, OnDisable, OnDestroy, ...) and coroutines with their yield instructions.
// Not the engine; written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		internal bool started;

		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Runs the first step at once even when the owner's game object is inactive. Unity refuses
		/// to start a coroutine on an inactive game object and logs an error instead.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step(null);
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

	}

	public class YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Only isDone is offered here, and only subclasses can set it. Unity's AsyncOperation also
		/// reports progress and raises a completed event.
		/// </summary>
		public virtual bool isDone { get; protected set; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current => null;

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double until;

		public WaitForSecondsRealtime(float time)
		{
			until = Time.realtimeSinceStartupAsDouble + time;
		}

		public override bool keepWaiting => Time.realtimeSinceStartupAsDouble < until;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase
		{
			Update,
			Fixed,
			EndOfFrame
		}

		readonly MonoBehaviour owner;

		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

		object waitingOn;

		double resumeAt;

		int yieldedFrame;

		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
			owner.coroutines.Remove(this);
		}

		internal Phase WaitPhase => waitingOn is WaitForEndOfFrame ? Phase.EndOfFrame : waitingOn is WaitForFixedUpdate ? Phase.Fixed : Phase.Update;

		internal bool Ready()
		{
			if (Time.frameCount <= yieldedFrame && WaitPhase == Phase.Update)
			{
				return false;
			}
			switch (waitingOn)
			{
				case null:
					return true;
				case WaitForSeconds _:
					return Time.timeAsDouble >= resumeAt;
				case Coroutine c:
					return c.done;
				case AsyncOperation op:
					return op.isDone;
				case IEnumerator e:
					return !e.MoveNext();
				default:
					return true;
			}
		}

		/// <summary>Runs the coroutine up to its next yield.</summary>
		internal void Step(Phase? phase)
		{
			if (done || (phase != null && (WaitPhase != phase || !Ready())))
			{
				return;
			}
			waitingOn = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done)
				{
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = y;
				yieldedFrame = Time.frameCount;
				if (y is WaitForSeconds w)
				{
					resumeAt = Time.timeAsDouble + w.seconds;
				}
				return;
			}
			done = true;
			owner.coroutines.Remove(this);
		}
	}

	/// <summary>Finds and sends the script messages, and keeps each script's place in its life.</summary>
	internal static class Lifecycle
	{
		static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (cache.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.IsGenericMethodDefinition);
				if (found != null)
				{
					break;
				}
			}
			cache[key] = found;
			return found;
		}

		/// <summary>Sends a message; a coroutine-returning message starts as a coroutine. Errors are logged, as the engine does.</summary>
		internal static void Call(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour mb))
			{
				return;
			}
			MethodInfo m = Find(c.GetType(), name);
			if (m == null)
			{
				return;
			}
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (result is IEnumerator routine)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static void Awaken(Component c)
		{
			if (c is MonoBehaviour mb && !mb.awoken)
			{
				mb.awoken = true;
				Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				Enabled(b);
			}
		}

		internal static void Enabled(Component c)
		{
			if (c is MonoBehaviour mb && !mb.awoken)
			{
				Awaken(c);
				return;
			}
			Call(c, "OnEnable");
			if (c is MonoBehaviour && !((MonoBehaviour)c).started)
			{
				EngineLoop.QueueStart((MonoBehaviour)c);
			}
		}

		internal static void Disabled(Component c)
		{
			Call(c, "OnDisable");
		}

		internal static void Destroyed(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (mb.awoken)
				{
					Call(c, "OnDestroy");
				}
			}
		}

		/// <summary>A hierarchy became active: wake and enable each script in it, parents first.</summary>
		internal static void Activate(GameObject go)
		{
			foreach (GameObject g in go.Walk(false).ToArray())
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c.destroyed || !g.activeInHierarchy)
					{
						continue;
					}
					if (c is MonoBehaviour mb && !mb.awoken)
					{
						Awaken(c);
					}
					else if (c is Behaviour b && b.enabled)
					{
						Enabled(c);
					}
				}
			}
		}

		/// <summary>A hierarchy became inactive: disable its scripts and stop their coroutines.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (GameObject g in go.Walk(true).ToArray())
			{
				bool wasActive = true;
				for (Transform t = g.transform; t != go.transform; t = t.parent)
				{
					wasActive &= t.gameObject.activeSelf;
				}
				if (!wasActive)
				{
					continue;
				}
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour mb)
					{
						mb.StopAllCoroutines();
						if (mb.enabled && mb.awoken)
						{
							Disabled(c);
						}
					}
				}
			}
		}
	}
}
