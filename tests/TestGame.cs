using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start program does, in a fresh game folder, and runs its frames.
/// </summary>
public static class TestGame
{
	/// <summary>
	/// Where the game asks for its news and latest version when a test serves neither: a loopback port with nothing on it.
	/// </summary>
	public static readonly string NoService = FreeUrl();

	static TestGame()
	{
		Scenes.ServiceUrl = NoService;
	}

	public static string FreeUrl()
	{
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	public static string NewRoot()
	{
		string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(root);
		return root;
	}

	public static void Start(string root)
	{
		EngineLoop.Reset();
		// A new process starts with no setlist.
		SongLibrary.ResetPlaylist();
		Program.Boot(root);
		Run(0.5f);
	}

	public static void Run(float seconds)
	{
		EngineLoop.Run(seconds, Program.Frame);
	}

	/// <summary>
	/// Carries out start-program commands and returns what they printed.
	/// </summary>
	public static string Printed(params string[] commands)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			foreach (string command in commands)
			{
				Program.Command(command);
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	/// <summary>
	/// Runs frames until the condition holds; work on other threads gets up to thirty seconds of real time.
	/// </summary>
	public static void RunUntil(Func<bool> condition)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(30);
		while (!condition() && DateTime.UtcNow < end)
		{
			EngineLoop.Step(Program.Frame);
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(condition());
	}
}
