using System.IO;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Starts the game with one made song and plays it as the start command's play does.
	/// </summary>
	public static string StartSong(string play, int notes = 16, double seconds = 16)
	{
		string root = TestGame.NewRoot();
		TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: notes, seconds: seconds);
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play(play);
		TestGame.RunUntil(() => Object.FindObjectOfType<BasePlayer>() != null);
		return root;
	}

	[Theory]
	[InlineData("guitar")]
	[InlineData("ghl")]
	[InlineData("drums")]
	public void TheBotPlaysEachFamilyThroughToTheResultsWithEveryNoteScored(string family)
	{
		StartSong("1 " + family + " bot", notes: 8, seconds: 8);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		Assert.Equal(8, player.Notes.Count);
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		PlayerStats stats = ScoreTracker.Players[0];
		Assert.Equal(8 * BasePlayer.NotePoints, stats.TotalScore);
		Assert.True(stats.IsFC);
		Assert.Equal(8, stats.combo);
	}

	[Fact]
	public void KeysScoreHitsBreakTheComboOnAMissAndTheResultIsKeptAsTheSongsBest()
	{
		string root = StartSong("1 guitar", notes: 3, seconds: 6);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		// The first two notes are green and red at 2.0 s and 2.5 s; the third (yellow, 3.0 s) is strummed on green.
		foreach (KeyCode fret in new[] { KeyCode.A, KeyCode.S, KeyCode.A })
		{
			Note note = player.Notes[player.NotesHit + player.NotesMissed];
			TestGame.RunUntil(() => Clock.CurrentTime >= note.Start - 0.02);
			Input.Press(fret);
			TestGame.Run(0.02f);
			Input.Press(KeyCode.DownArrow);
			TestGame.Run(0.02f);
			Input.Release(KeyCode.DownArrow);
			Input.Release(fret);
			TestGame.Run(0.12f);
		}
		Assert.Equal(2 * BasePlayer.NotePoints, player.Score);
		Assert.Equal(0, player.Combo);
		Assert.Equal(2, player.HighestCombo);
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		TestGame.Run(0.1f);
		Assert.Equal(2 * BasePlayer.NotePoints, ScoreTracker.Players[0].TotalScore);

		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		ScoreRecord best = SongLibrary.Songs[0].scores.GetScore(Instrument.Guitar);
		Assert.Equal(2 * BasePlayer.NotePoints, best.Score);
	}

	[Fact]
	public void PauseHoldsTheSongAndResumeRewindsBeforeGoingOn()
	{
		StartSong("1 guitar bot");
		GameManager manager = Object.FindObjectOfType<GameManager>();
		TestGame.RunUntil(() => manager.songTime > 3);
		Input.Press(KeyCode.Return);
		TestGame.Run(0.05f);
		Input.Release(KeyCode.Return);
		double paused = manager.songTime;
		TestGame.Run(1);
		Assert.True(manager.isPaused);
		Assert.Equal(paused, manager.songTime);
		manager.SetPaused(null);
		TestGame.Run(0.2f);
		Assert.True(manager.songTime < paused);
		TestGame.RunUntil(() => !manager.isPaused && manager.songTime > paused);
	}

	[Fact]
	public void APracticeSectionAtSlowSpeedLoopsBackToItsStart()
	{
		StartSong("1 guitar bot practice 75%");
		GameManager manager = Object.FindObjectOfType<GameManager>();
		manager.StartSongSection(0, 0, true);
		// At 75% a beat lasts 2/3 s: the intro (beats 4 to 12) runs from 8/3 s to 8 s and loops a second later.
		TestGame.RunUntil(() => manager.songTime > 8.5);
		TestGame.RunUntil(() => manager.songTime < 3);
		Assert.Equal(8, manager.primaryPlayer.Notes.Count);
		Assert.Equal(2f / 3f, manager.primaryPlayer.Notes[1].Start - manager.primaryPlayer.Notes[0].Start, 2);
	}
}
