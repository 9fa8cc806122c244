// Stand-in for the Unity engine (UnityEngine): the player loop, the clocks (Time) and the keyboard and mouse
// (Input). The start program or a test calls EngineLoop.Step to run a frame and feeds keys through Input.Press and
// Input.Release. Not the engine; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Runs frames: input, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
	public static class EngineLoop
	{
		static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();

		static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();

		static double fixedClock;

		/// <summary>Raised at the start of each frame, after the clocks and keys moved on (input devices sample here).</summary>
		public static event Action BeforeUpdate;

		/// <summary>Raised after each physics step of FixedUpdate.</summary>
		public static event Action PhysicsStep;

		/// <summary>Raised at the very end of each frame (audio callbacks run here).</summary>
		public static event Action AfterFrame;

		internal static void QueueStart(MonoBehaviour mb)
		{
			if (!pendingStarts.Contains(mb))
			{
				pendingStarts.Add(mb);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return GameObject.All.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in Live())
			{
				if (mb.enabled && mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Lifecycle.Call(mb, message);
				}
			}
		}

		static void RunStarts()
		{
			while (pendingStarts.Count > 0)
			{
				MonoBehaviour[] batch = pendingStarts.ToArray();
				pendingStarts.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
					{
						mb.started = true;
						Lifecycle.Call(mb, "Start");
					}
				}
			}
		}

		static void StepCoroutines(Coroutine.Phase phase)
		{
			foreach (MonoBehaviour mb in Live())
			{
				foreach (Coroutine c in mb.coroutines.ToArray())
				{
					if (!mb.destroyed)
					{
						c.Step(phase);
					}
				}
			}
		}

		/// <summary>Runs one frame of the given length in unscaled seconds.</summary>
		public static void Step(float seconds)
		{
			Time.Advance(seconds);
			Input.BeginFrame();
			BeforeUpdate?.Invoke();
			RunStarts();
			fixedClock += Time.deltaTime;
			while (fixedClock >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedClock -= Time.fixedDeltaTime;
				Send("FixedUpdate");
				PhysicsStep?.Invoke();
				StepCoroutines(Coroutine.Phase.Fixed);
			}
			Send("Update");
			StepCoroutines(Coroutine.Phase.Update);
			RunStarts();
			Send("LateUpdate");
			StepCoroutines(Coroutine.Phase.EndOfFrame);
			AfterFrame?.Invoke();
			// A scene loads before the destroys of the frame, so an object that destroys itself while the new scene wakes
			// (a second copy of a kept singleton) is gone before it starts, as in the engine.
			SceneManagement.SceneManager.RunPendingLoad();
			foreach (KeyValuePair<Object, double> due in pendingDestroys.Where(d => d.Value <= Time.timeAsDouble).ToArray())
			{
				pendingDestroys.Remove(due);
				if (due.Key)
				{
					due.Key.DestroyNow();
				}
			}
		}

		/// <summary>Runs frames of the given length until the given number of unscaled seconds has passed.</summary>
		public static void Run(float seconds, float frame = 1f / 60f)
		{
			for (double end = Time.realtimeSinceStartupAsDouble + seconds - frame / 2; Time.realtimeSinceStartupAsDouble < end;)
			{
				Step(frame);
			}
		}

		/// <summary>Sends a message to every live script (OnApplicationQuit, OnApplicationFocus, ...).</summary>
		public static void Broadcast(string message, object argument = null)
		{
			foreach (MonoBehaviour mb in Live())
			{
				Lifecycle.Call(mb, message, argument);
			}
		}

		/// <summary>Destroys every object and forgets all pending work; the clocks start again at zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null)
				{
					go.DestroyNow();
				}
			}
			GameObject.All.Clear();
			pendingStarts.Clear();
			pendingDestroys.Clear();
			fixedClock = 0;
			Time.ResetClocks();
			Input.ResetKeys();
		}
	}

	public static class Time
	{
		static double scaledTime;

		static double unscaledClock;

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float timeScale = 1f;

		public static float fixedDeltaTime = 0.02f;

		public static int frameCount { get; private set; }

		public static float time => (float)scaledTime;

		public static double timeAsDouble => scaledTime;

		public static float realtimeSinceStartup => (float)unscaledClock;

		public static double realtimeSinceStartupAsDouble => unscaledClock;

		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			unscaledClock += seconds;
			scaledTime += deltaTime;
			frameCount++;
		}

		internal static void ResetClocks()
		{
			scaledTime = unscaledClock = 0;
			deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	/// <summary>Keys and mouse, fed from outside: a key pressed between two frames is down in the next one.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		static readonly List<KeyValuePair<KeyCode, bool>> queue = new List<KeyValuePair<KeyCode, bool>>();

		static string typed = "";

		public static string inputString { get; private set; } = "";

		public static Vector3 mousePosition;

		/// <summary>Control: press a key (it is held until released).</summary>
		public static void Press(KeyCode key)
		{
			queue.Add(new KeyValuePair<KeyCode, bool>(key, true));
		}

		/// <summary>Control: release a key.</summary>
		public static void Release(KeyCode key)
		{
			queue.Add(new KeyValuePair<KeyCode, bool>(key, false));
		}

		/// <summary>Control: text typed before the next frame.</summary>
		public static void Type(string text)
		{
			typed += text;
		}

		internal static void BeginFrame()
		{
			down.Clear();
			inputString = typed;
			typed = "";
			List<KeyValuePair<KeyCode, bool>> later = new List<KeyValuePair<KeyCode, bool>>();
			foreach (KeyValuePair<KeyCode, bool> e in queue)
			{
				if (e.Value && !held.Contains(e.Key))
				{
					held.Add(e.Key);
					down.Add(e.Key);
				}
				else if (!e.Value && held.Contains(e.Key))
				{
					if (down.Contains(e.Key))
					{
						later.Add(e);
						continue;
					}
					held.Remove(e.Key);
				}
			}
			queue.Clear();
			queue.AddRange(later);
		}

		internal static void ResetKeys()
		{
			held.Clear();
			down.Clear();
			queue.Clear();
			typed = inputString = "";
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return held.Contains(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return down.Contains(KeyCode.Mouse0 + button);
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1,
		Alpha2,
		Alpha3,
		Alpha4,
		Alpha5,
		Alpha6,
		Alpha7,
		Alpha8,
		Alpha9,
		A = 97,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,
		Delete = 127,
		UpArrow = 273,
		DownArrow,
		RightArrow,
		LeftArrow,
		Insert,
		Home,
		End,
		PageUp,
		PageDown,
		F1,
		F2,
		F3,
		F4,
		F5,
		F6,
		F7,
		F8,
		F9,
		F10,
		F11,
		F12,
		RightShift = 303,
		LeftShift,
		RightControl,
		LeftControl,
		Mouse0 = 323,
		Mouse1,
		Mouse2
	}
}
