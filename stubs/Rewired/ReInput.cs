// Stand-in for the Rewired input system (namespace Rewired): players whose actions come from the keyboard stand-in
// through one key map or from custom controllers (the MIDI drum kit). Not the library; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Joystick,
		Custom,
	}

	/// <summary>
	/// The input manager. Four players (ids 0-3). Each engine frame (EngineLoop.BeforeUpdate) it raises
	/// InputSourceUpdateEvent, then every player samples its sources once, so button down/up are edges between
	/// engine frames (Time.frameCount).
	/// </summary>
	public static class ReInput
	{
		/// <summary>
		/// The one key map, from the keyboard stand-in (UnityEngine.Input.GetKey) to action ids, chosen from the
		/// game's reads: A S D F G = actions 0-4 (frets green..orange; menus: 0 confirm, 1 back, 2 yellow; drums:
		/// 0 green tom, 1 snare, 2 yellow tom, 3 blue tom, 4 kick), H = 24 (sixth fret / second kick),
		/// Space = 8 (open note), UpArrow = 5 and DownArrow = 14 (strum up/down, menu up/down), Q = 7 (star power), Return = 16
		/// (start / pause), R = 6 (practice restart), PageUp = 31 and PageDown = 32 (practice speed up/down),
		/// J K L = 37-39 (yellow, blue, green cymbals), Z X = 40, 41 (drum modifiers). Keyboard axes read 1 while held.
		/// </summary>
		public static readonly IReadOnlyDictionary<KeyCode, int> KeyMap = new Dictionary<KeyCode, int>
		{
			{ KeyCode.A, 0 },
			{ KeyCode.S, 1 },
			{ KeyCode.D, 2 },
			{ KeyCode.F, 3 },
			{ KeyCode.G, 4 },
			{ KeyCode.H, 24 },
			{ KeyCode.Space, 8 },
			{ KeyCode.UpArrow, 5 },
			{ KeyCode.DownArrow, 14 },
			{ KeyCode.Q, 7 },
			{ KeyCode.Return, 16 },
			{ KeyCode.R, 6 },
			{ KeyCode.PageUp, 31 },
			{ KeyCode.PageDown, 32 },
			{ KeyCode.J, 37 },
			{ KeyCode.K, 38 },
			{ KeyCode.L, 39 },
			{ KeyCode.Z, 40 },
			{ KeyCode.X, 41 },
		};

		/// <summary>Control: the player the keyboard feeds (player 0 by default).</summary>
		public static int KeyboardPlayerId = 0;

		public static readonly PlayerHelper players = new PlayerHelper();

		public static readonly ControllerHelper controllers = new ControllerHelper();

		public static readonly ConfigHelper configuration = new ConfigHelper();

		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

		/// <summary>Raised each engine frame before the players sample their input (and before any Update).</summary>
		public static event Action InputSourceUpdateEvent;

		static ReInput()
		{
			EngineLoop.BeforeUpdate += OnBeforeUpdate;
		}

		public static bool isReady => true;

		static void OnBeforeUpdate()
		{
			InputSourceUpdateEvent?.Invoke();
			foreach (Player player in players.all)
			{
				player.Sample();
			}
		}

		public sealed class PlayerHelper
		{
			internal readonly Player[] all = Enumerable.Range(0, 4).Select(i => new Player(i)).ToArray();

			internal PlayerHelper()
			{
			}

			public Player GetPlayer(int playerId)
			{
				return playerId >= 0 && playerId < all.Length ? all[playerId] : null;
			}
		}

		public sealed class ControllerHelper
		{
			internal ControllerHelper()
			{
			}

			public Keyboard Keyboard { get; } = new Keyboard();

			/// <summary>Definition 1 is the MIDI drum kit (see CustomController).</summary>
			public CustomController CreateCustomController(int sourceId)
			{
				if (sourceId != 1)
				{
					throw new ArgumentException("No custom controller definition with id " + sourceId);
				}
				return new CustomController();
			}
		}

		public sealed class ConfigHelper
		{
			internal ConfigHelper()
			{
			}

			public int joystickRefreshRate { get; set; }
		}
	}

	public sealed class ControllerStatusChangedEventArgs : EventArgs
	{
	}

	public abstract class Controller
	{
		internal readonly ControllerType type;

		public bool enabled = true;

		internal Controller(ControllerType type)
		{
			this.type = type;
		}

		/// <summary>The actions this controller maps to, with their current axis values.</summary>
		internal abstract IEnumerable<KeyValuePair<int, float>> Read();

		internal abstract bool Maps(int actionId);
	}

	public sealed class Keyboard : Controller
	{
		internal Keyboard() : base(ControllerType.Keyboard)
		{
		}

		internal override IEnumerable<KeyValuePair<int, float>> Read()
		{
			return ReInput.KeyMap.Where(k => Input.GetKey(k.Key)).Select(k => new KeyValuePair<int, float>(k.Value, 1f));
		}

		internal override bool Maps(int actionId)
		{
			return ReInput.KeyMap.Values.Contains(actionId);
		}
	}

	/// <summary>
	/// The MIDI drum kit (definition 1). Its axes feed the player it was added to through its map: Snare = action 1,
	/// Tom1 = 2, Tom2 = 3, Tom3 = 0, Cymbal1-3 = 37-39, Kick = 4, StartPad = 16; SelectPad has no action. The axis
	/// value is the action's axis (the drum velocity) and the button is down while its magnitude is over 0.1.
	/// </summary>
	public sealed class CustomController : Controller
	{
		static readonly Dictionary<string, int> Map = new Dictionary<string, int>
		{
			{ "Snare", 1 },
			{ "Tom1", 2 },
			{ "Tom2", 3 },
			{ "Tom3", 0 },
			{ "Cymbal1", 37 },
			{ "Cymbal2", 38 },
			{ "Cymbal3", 39 },
			{ "Kick", 4 },
			{ "StartPad", 16 },
		};

		readonly Dictionary<string, float> axes = new[] { "Snare", "Tom1", "Tom2", "Tom3", "Cymbal1", "Cymbal2", "Cymbal3", "Kick", "StartPad", "SelectPad" }
			.ToDictionary(name => name, name => 0f);

		internal CustomController() : base(ControllerType.Custom)
		{
		}

		public void SetAxisValue(string name, float value)
		{
			if (!axes.ContainsKey(name))
			{
				throw new ArgumentException("The custom controller has no axis named " + name);
			}
			axes[name] = value;
		}

		internal override IEnumerable<KeyValuePair<int, float>> Read()
		{
			return axes.Where(a => Map.ContainsKey(a.Key)).Select(a => new KeyValuePair<int, float>(Map[a.Key], a.Value));
		}

		internal override bool Maps(int actionId)
		{
			return Map.ContainsValue(actionId);
		}
	}

	/// <summary>Returned by GetFirstButtonMapWithAction when a controller of the player maps the action.</summary>
	public sealed class ActionElementMap
	{
		internal ActionElementMap()
		{
		}
	}

	/// <summary>
	/// A player: its actions are sampled once per engine frame from the keyboard (if it is the keyboard's player and
	/// the keyboard is enabled) and its custom controllers. A player that is not playing
	/// reads no input.
	/// </summary>
	public sealed class Player
	{
		const float ButtonThreshold = 0.1f;

		internal readonly int id;

		public bool isPlaying = true;

		public readonly ControllerHelper controllers;

		HashSet<int> held = new HashSet<int>();
		HashSet<int> previous = new HashSet<int>();
		readonly Dictionary<int, float> axes = new Dictionary<int, float>();
		int sampledFrame = -1;

		internal Player(int id)
		{
			this.id = id;
			controllers = new ControllerHelper(this);
		}

		public bool GetButton(int actionId)
		{
			Current();
			return held.Contains(actionId);
		}

		public bool GetButtonDown(int actionId)
		{
			Current();
			return held.Contains(actionId) && !previous.Contains(actionId);
		}

		public bool GetAnyButtonDown()
		{
			Current();
			return held.Any(a => !previous.Contains(a));
		}

		public float GetAxis(int actionId)
		{
			Current();
			float value;
			return axes.TryGetValue(actionId, out value) ? value : 0f;
		}

		void Current()
		{
			if (sampledFrame != Time.frameCount)
			{
				Sample();
			}
		}

		/// <summary>Moves to this frame (the last frame's buttons become the previous ones) once, then reads the sources.</summary>
		internal void Sample()
		{
			if (sampledFrame != Time.frameCount)
			{
				sampledFrame = Time.frameCount;
				previous = held;
				held = new HashSet<int>();
			}
			Compute();
		}

		void Compute()
		{
			held.Clear();
			axes.Clear();
			if (!isPlaying)
			{
				return;
			}
			foreach (Controller controller in controllers.Active())
			{
				foreach (KeyValuePair<int, float> input in controller.Read())
				{
					Feed(input.Key, input.Value);
				}
			}
		}

		void Feed(int actionId, float value)
		{
			float current;
			if (!axes.TryGetValue(actionId, out current) || Math.Abs(value) > Math.Abs(current))
			{
				axes[actionId] = value;
			}
			if (Math.Abs(value) > ButtonThreshold)
			{
				held.Add(actionId);
			}
		}

		public sealed class ControllerHelper
		{
			readonly Player owner;
			readonly List<Controller> assigned = new List<Controller>();

			public readonly MapHelper maps;

			internal ControllerHelper(Player owner)
			{
				this.owner = owner;
				maps = new MapHelper(this);
			}

			internal IEnumerable<Controller> Active()
			{
				Keyboard keyboard = ReInput.controllers.Keyboard;
				if (keyboard.enabled && ReInput.KeyboardPlayerId == owner.id)
				{
					yield return keyboard;
				}
				foreach (Controller controller in assigned.ToArray())
				{
					if (controller.enabled)
					{
						yield return controller;
					}
				}
			}

			internal IEnumerable<Controller> All()
			{
				return assigned.Prepend(ReInput.KeyboardPlayerId == owner.id ? ReInput.controllers.Keyboard : null).Where(c => c != null);
			}

			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller == null || controller is Keyboard || assigned.Contains(controller))
				{
					return;
				}
				if (removeFromOtherPlayers)
				{
					foreach (Player other in ReInput.players.all)
					{
						other.controllers.RemoveController(controller);
					}
				}
				assigned.Add(controller);
			}

			public void RemoveController(Controller controller)
			{
				assigned.Remove(controller);
			}
		}

		public sealed class MapHelper
		{
			readonly ControllerHelper owner;

			internal MapHelper(ControllerHelper owner)
			{
				this.owner = owner;
			}

			/// <summary>A map when one of the player's controllers of that type maps the action, else null.</summary>
			public ActionElementMap GetFirstButtonMapWithAction(ControllerType controllerType, int actionId, bool skipDisabledMaps)
			{
				return owner.All().Any(c => c.type == controllerType && (c.enabled || !skipDisabledMaps) && c.Maps(actionId)) ? new ActionElementMap() : null;
			}
		}
	}
}
