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

	public static int Main(string[] args)
	{
		string root = Path.Combine(AppContext.BaseDirectory, "game");
		TextReader commands = Console.In;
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
				default:
					Console.Error.WriteLine("usage: Game.Host [--root DIR] [--script FILE]");
					return 2;
			}
		}
		Boot(root);
		Run(commands);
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
	/// Runs the frames of that many game seconds (the last one cut short to end on time), giving each a millisecond of real time for the game's threads and sockets.
	/// </summary>
	public static void Wait(float seconds)
	{
		for (double end = Time.realtimeSinceStartupAsDouble + seconds; Time.realtimeSinceStartupAsDouble < end - 1e-5;)
		{
			EngineLoop.Step((float)Math.Min(Frame, end - Time.realtimeSinceStartupAsDouble));
			System.Threading.Thread.Sleep(1);
		}
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}
}
