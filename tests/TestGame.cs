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
