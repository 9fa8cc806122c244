// The start: does the engine's part for the game's scripts. It sets the application folders, builds the scenes the game
// loads by name, runs frames, and takes typed commands from standard input or a script file:
//   press KEY | release KEY | tap KEY | type TEXT | click BUTTON | wait SECONDS | frames N | screen | quit
// KEY is a key name such as A, Return, UpArrow. The log and the texts on screen are printed.
using System;
using System.IO;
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
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + parts[0]);
				break;
		}
		return true;
	}

	/// <summary>
	/// Runs the frames of that many game seconds, giving each a millisecond of real time for the game's threads and sockets
	/// (with --realtime, each frame its own real time).
	/// </summary>
	public static void Wait(float seconds)
	{
		DateTime start = DateTime.UtcNow;
		int frames = 0;
		for (double end = Time.realtimeSinceStartupAsDouble + seconds - Frame / 2; Time.realtimeSinceStartupAsDouble < end;)
		{
			EngineLoop.Step(Frame);
			double ahead = RealTime ? ++frames * Frame - (DateTime.UtcNow - start).TotalSeconds : 0;
			System.Threading.Thread.Sleep(Math.Max(1, (int)(ahead * 1000)));
		}
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}
}
