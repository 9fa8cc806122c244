// The start: does the engine's part for the game's scripts. It sets the application folders, builds the scenes the game
// loads by name, runs frames, and takes typed commands from standard input or a script file:
//   press KEY | release KEY | tap KEY | type TEXT | click BUTTON | wait SECONDS | frames N | screen | quit
//   midi connect NAME | midi disconnect NAME | midi note NAME NOTE VELOCITY | midi test SONGDIR
//   (the MIDI device stand-in, and the game's MIDI file test on a song folder)
//   play N [guitar|ghl|drums] [bot] [lefty] [practice] [SPEED%] [colors THEME]: seats player 1 on that instrument and
//   starts the Nth song of the list | section N [COUNT]: in practice, plays (and loops) sections N.. of the song
// KEY is a key name such as A, Return, UpArrow. The log and the texts on screen are printed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public const float Frame = 1f / 60f;

	/// <summary>
	/// Frames take their real time (for online play, where other processes keep real time).
	/// </summary>
	public static bool RealTime;

	public static int Main(string[] args)
	{
		string root = Path.Combine(AppContext.BaseDirectory, "game");
		TextReader commands = Console.In;
		int serverPort = -1;
		string serverPassword = "";
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--root":
					root = args[++i];
					break;
				case "--script":
					commands = new StringReader(File.ReadAllText(args[++i]));
					break;
				case "--server":
					serverPort = int.Parse(args[++i]);
					RealTime = true;
					break;
				case "--realtime":
					RealTime = true;
					break;
				case "--server-password":
					serverPassword = args[++i];
					break;
				default:
					Console.Error.WriteLine("usage: Game.Host [--root DIR] [--script FILE] [--realtime] [--server PORT [--server-password P]]");
					return 2;
			}
		}
		Boot(root);
		// The stand-in of the game's server, on 127.0.0.1, for this game version.
		LoopbackServer.LobbyServer server = serverPort < 0 ? null : LoopbackServer.LobbyServer.Start(serverPort, GlobalVariables.Instance.VersionHash, serverPassword);
		if (server != null)
		{
			Console.WriteLine("server on 127.0.0.1:" + server.Port);
		}
		Run(commands);
		server?.Stop();
		return 0;
	}

	/// <summary>
	/// Points the application at a game folder (settings.ini, Songs/ and Custom/ live in it) and loads the first scene.
	/// </summary>
	public static void Boot(string root)
	{
		root = Path.GetFullPath(root);
		Directory.CreateDirectory(root);
		Application.dataPath = Path.Combine(root, "Game_Data");
		Application.persistentDataPath = Path.Combine(root, "UserData");
		Application.temporaryCachePath = Path.Combine(root, "Cache");
		Directory.CreateDirectory(Application.persistentDataPath);
		Scenes.Register();
		SceneManager.LoadNow("Main Menu");
	}

	public static void Run(TextReader commands)
	{
		EngineLoop.Step(Frame);
		string line;
		while ((line = commands.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			if (!Command(line))
			{
				break;
			}
		}
		EngineLoop.Broadcast("OnApplicationQuit");
	}

	/// <summary>
	/// Carries out one command; false to stop.
	/// </summary>
	public static bool Command(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, 2);
		string argument = parts.Length > 1 ? parts[1] : "";
		switch (parts[0].ToLowerInvariant())
		{
			case "press":
				Input.Press(Key(argument));
				EngineLoop.Step(Frame);
				break;
			case "release":
				Input.Release(Key(argument));
				EngineLoop.Step(Frame);
				break;
			case "tap":
				Input.Press(Key(argument));
				Input.Release(Key(argument));
				EngineLoop.Step(Frame);
				EngineLoop.Step(Frame);
				break;
			case "type":
				Input.Type(argument);
				EngineLoop.Step(Frame);
				break;
			case "click":
				ScreenPrinter.Click(argument);
				EngineLoop.Step(Frame);
				break;
			case "wait":
				Wait(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "frames":
				for (int n = int.Parse(argument); n > 0; n--)
				{
					EngineLoop.Step(Frame);
				}
				break;
			case "screen":
				ScreenPrinter.Print();
				break;
			case "midi":
				Midi(argument);
				break;
			case "play":
				Play(argument);
				break;
			case "section":
				string[] section = (argument + " 1").Split(' ', StringSplitOptions.RemoveEmptyEntries);
				GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
				int first = int.Parse(section[0]), last = first + int.Parse(section[1]) - 1;
				if (first < 1 || last > game.Chart.Sections.Count)
				{
					Console.WriteLine("no section " + (first < 1 ? first : last) + " in this song (it has " + game.Chart.Sections.Count + ")");
					break;
				}
				game.StartSongSection(first - 1, last - first, true);
				EngineLoop.Step(Frame);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + parts[0]);
				break;
		}
		return true;
	}

	/// <summary>
	/// Runs the frames of that many game seconds (the last one cut short to end on time), giving each a millisecond of real
	/// time for the game's threads and sockets (with --realtime, each frame its own real time).
	/// </summary>
	public static void Wait(float seconds)
	{
		DateTime start = DateTime.UtcNow;
		double played = 0;
		for (double end = Time.realtimeSinceStartupAsDouble + seconds; Time.realtimeSinceStartupAsDouble < end - 1e-5;)
		{
			float frame = (float)Math.Min(Frame, end - Time.realtimeSinceStartupAsDouble);
			EngineLoop.Step(frame);
			played += frame;
			double ahead = RealTime ? played - (DateTime.UtcNow - start).TotalSeconds : 0;
			System.Threading.Thread.Sleep(Math.Max(1, (int)(ahead * 1000)));
		}
	}

	static readonly int[] DrumActions = { 0, 1, 2, 3, 4, 37, 38, 39, 16 };

	/// <summary>
	/// Plugs a device in or out, or plays a note on it and runs a frame, printing the drum actions that players read
	/// in that frame.
	/// </summary>
	static void Midi(string argument)
	{
		string[] words = argument.Split(' ');
		string name = string.Join(" ", words, 1, words.Length - 1);
		switch (words[0])
		{
			case "connect":
				MidiDevices.Connect(name);
				break;
			case "disconnect":
				MidiDevices.Disconnect(name);
				break;
			case "note":
				name = string.Join(" ", words, 1, words.Length - 3);
				try
				{
					MidiDevices.SendNote(name, byte.Parse(words[words.Length - 2]), byte.Parse(words[words.Length - 1]));
				}
				catch (ArgumentException e)
				{
					Console.WriteLine("[MIDI] " + e.Message);
					return;
				}
				break;
			case "test":
				MidiTest(name);
				return;
			default:
				Console.WriteLine("usage: midi connect NAME | midi disconnect NAME | midi note NAME NOTE VELOCITY | midi test SONGDIR");
				return;
		}
		EngineLoop.Step(Frame);
		for (int id = 0; id < 4; id++)
		{
			Rewired.Player player = Rewired.ReInput.players.GetPlayer(id);
			string read = string.Join(" ", DrumActions.Where(a => player.GetAxis(a) != 0f).Select(a => a + "=" + player.GetAxis(a).ToString("0.00", CultureInfo.InvariantCulture)));
			if (read.Length > 0)
			{
				Console.WriteLine("[MIDI] player " + id + " actions: " + read);
			}
		}
	}

	/// <summary>
	/// Puts the game's MIDI file test on the song folder for the frames of one A key tap (it reads notes.mid on A), with the
	/// keyboard taken from the players for those frames so that the tap reaches nothing else, and takes it away after.
	/// </summary>
	static void MidiTest(string songDirectory)
	{
		GameObject go = new GameObject("MIDITest");
		go.SetActive(false);
		Scenes.Set(go.AddComponent<MIDITest>(), "songDirectory", songDirectory);
		go.SetActive(true);
		Action<LogType, string> sink = Debug.Sink;
		bool failed = false;
		Debug.Sink = (type, message) => { failed |= type == LogType.Exception; sink(type, message); };
		Rewired.Keyboard keyboard = Rewired.ReInput.controllers.Keyboard;
		bool enabled = keyboard.enabled;
		keyboard.enabled = false;
		Command("tap A");
		keyboard.enabled = enabled;
		Debug.Sink = sink;
		go.SetActive(false);
		UnityEngine.Object.Destroy(go);
		Console.WriteLine("[MIDI] " + Path.Combine(songDirectory, "notes.mid") + (failed ? " could not be read" : " read"));
	}

	/// <summary>
	/// Seats player 1 as the player selection would (profile, controller, instrument) and starts the song.
	/// </summary>
	public static void Play(string argument)
	{
		string[] words = argument.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int index = words.Length > 0 ? int.Parse(words[0]) - 1 : 0;
		if (index < 0 || index >= SongLibrary.Songs.Count)
		{
			Console.WriteLine("no song " + (index + 1) + " of " + SongLibrary.Songs.Count);
			return;
		}
		string kind = words.Length > 1 ? words[1] : "guitar";
		PlayerEntity entity = new PlayerEntity(Array.IndexOf(words, "bot") > 0, false);
		entity.instrument = kind == "drums" ? StrikeCore.Instrument.Drums : kind == "ghl" ? StrikeCore.Instrument.GHLGuitar : StrikeCore.Instrument.Guitar;
		entity.controllerType.CurrentValue = (int)(kind == "drums" ? StrikeCore.ControllerType.Drums : kind == "ghl" ? StrikeCore.ControllerType.GHLGuitar : StrikeCore.ControllerType.Guitar);
		entity.leftyFlip.CurrentValue = Array.IndexOf(words, "lefty") > 0 ? 1 : 0;
		int theme = Array.IndexOf(words, "colors");
		if (theme > 0 && theme + 1 < words.Length)
		{
			entity.colorTheme.CurrentValue = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries)[theme + 1];
		}
		GlobalVariables globals = GlobalVariables.Instance;
		globals.ShowImageBackgrounds = Array.IndexOf(words, "practice") > 0;
		string speed = Array.Find(words, w => w.EndsWith("%"));
		globals.SongSpeed.CurrentValue = speed != null ? int.Parse(speed.TrimEnd('%')) : 100;
		PlayerProfileMenu.JoinKeyboardPlayer();
		globals.PrimaryPlayer.Entity = entity;
		globals.CurrentSong = SongLibrary.Songs[index];
		Console.WriteLine("playing " + globals.CurrentSong.Artist.Text + " - " + globals.CurrentSong.Name.Text + " on " + kind);
		FadeBehaviour.Instance.FadeToScene("Gameplay", 0f);
		EngineLoop.Step(Frame);
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}
}
