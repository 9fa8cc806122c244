/*
 * Drives the whole game end to end. Most tests make a fresh root with a song from TestSongs.Make,
 * start the game on it and wait for the song library to count that song. They then start play with
 * Program.Play or a sequence of Program.Command steps, and advance time with TestGame.Run and
 * RunUntil. Input comes from the bot, or from Input.Press and Release, where Strum times a fret
 * and a strum just ahead of a note. Several tests edit the generated notes.chart text before
 * starting, and string.Replace silently does nothing if its target text is absent, so those
 * targets must match what TestSongs writes.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameplayTests
{
	/// <summary>
	/// Starts the game with one made song and plays it as the start command's play does.
	/// </summary>
	public static string StartSong(string play, int notes = 16, double seconds = 16, bool solo = false)
	{
		string root = TestGame.NewRoot();
		TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: notes, seconds: seconds, solo: solo);
		TestGame.Start(root);
		// Waiting for the library scan to count the one song lets Program.Play pick song 1.
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play(play);
		// Returns only once a BasePlayer exists, so callers can find it at once; the root is
		// returned for tests that restart the game on it.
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
		// Each of the 8 notes scores NotePoints, and IsFC with a combo of 8 confirms that no note
		// was missed.
		Assert.Equal(8 * BasePlayer.NotePoints, stats.TotalScore);
		Assert.True(stats.IsFC);
		Assert.Equal(8, stats.combo);
	}

	[Fact]
	public void KeysScoreHitsBreakTheComboOnAMissAndTheResultIsKeptAsTheSongsBest()
	{
		string root = StartSong("1 guitar", notes: 3, seconds: 6);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		// The first star takes a tenth of the song's points, the second half of them: none before a hit, two after two of three notes.
		SpriteRenderer star = Object.FindObjectOfType<StarProgress>().PrimaryRenderer;
		TestGame.Run(0.5f);
		Assert.Null(star.sprite);
		// The first two notes are green and red at 2.0 s and 2.5 s; the third (yellow, 3.0 s) is strummed on green.
		foreach (KeyCode fret in new[] { KeyCode.A, KeyCode.S, KeyCode.A })
		{
			// NotesHit + NotesMissed is the index of the next unjudged note, so each pass strums
			// the note after the last judged one.
			Strum(player.Notes[player.NotesHit + player.NotesMissed], fret);
			TestGame.Run(0.12f);
		}
		// Two hits score while the third, on the wrong fret, misses: Combo falls to 0 but
		// HighestCombo keeps 2.
		Assert.Equal(2 * BasePlayer.NotePoints, player.Score);
		Assert.Equal(0, player.Combo);
		Assert.Equal(2, player.HighestCombo);
		Assert.Equal("stageSprites2", star.sprite.name);
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		TestGame.Run(0.1f);
		Assert.Equal(2 * BasePlayer.NotePoints, ScoreTracker.Players[0].TotalScore);

		// Restarting on the same root rescans it, so the best score read back must have been saved
		// by the end of the song.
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
		// Enter is held for 0.05 s to pause the song.
		Input.Press(KeyCode.Return);
		TestGame.Run(0.05f);
		Input.Release(KeyCode.Return);
		double paused = manager.songTime;
		TestGame.Run(1);
		Assert.True(manager.isPaused);
		// A full second while paused must leave songTime exactly as it was.
		Assert.Equal(paused, manager.songTime);
		manager.SetPaused(null);
		TestGame.Run(0.2f);
		// After SetPaused(null), songTime first sits below the paused time, which shows the
		// rewind, and only later passes it.
		Assert.True(manager.songTime < paused);
		TestGame.RunUntil(() => !manager.isPaused && manager.songTime > paused);
	}

	[Fact]
	public void APracticeSectionAtSlowSpeedLoopsBackToItsStart()
	{
		StartSong("1 guitar bot practice 75%");
		GameManager manager = Object.FindObjectOfType<GameManager>();
		// Sections 0 to 0: the intro alone, which the loop times below assume.
		manager.StartSongSection(0, 0, true);
		// At 75% a beat lasts 2/3 s: the intro (beats 4 to 12) runs from 8/3 s to 8 s and loops a second later.
		TestGame.RunUntil(() => manager.songTime > 8.5);
		// Passing 8.5 s and then falling below 3 s proves the jump back to the intro's start at
		// 8/3 s.
		TestGame.RunUntil(() => manager.songTime < 3);
		// Only the intro's 8 notes are loaded; notes one beat apart are 2/3 s apart at 75%,
		// checked to 2 decimals.
		Assert.Equal(8, manager.primaryPlayer.Notes.Count);
		Assert.Equal(2f / 3f, manager.primaryPlayer.Notes[1].Start - manager.primaryPlayer.Notes[0].Start, 2);
	}

	/// <summary>
	/// Strums a guitar note with its fret just before it reaches the strike line.
	/// </summary>
	static void Strum(Note note, KeyCode fret)
	{
		// Starting 0.04 s before the note, the fret goes down first and the strum follows 0.02 s
		// later, about 0.02 s early, and both are released as the note reaches the line.
		TestGame.RunUntil(() => Clock.CurrentTime >= note.Start - 0.04);
		Input.Press(fret);
		TestGame.Run(0.02f);
		Input.Press(KeyCode.DownArrow);
		TestGame.Run(0.02f);
		Input.Release(KeyCode.DownArrow);
		Input.Release(fret);
	}

	[Fact]
	public void EverySoloNoteHitByKeysShowsTheSoloPercentThenItsGradeAndAddsItsBonus()
	{
		StartSong("1 guitar", notes: 8, seconds: 8, solo: true);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		Text solo = player.transform.Find("Solo HUD/Solo/textObject").GetComponent<Text>();
		// Notes 5 to 8 (orange, green, red, yellow at 4.0 to 5.5 s) are the solo.
		KeyCode[] frets = { KeyCode.G, KeyCode.A, KeyCode.S, KeyCode.D };
		for (int i = 0; i < 4; i++)
		{
			Strum(player.Notes[4 + i], frets[i]);
			// Each hit adds 25% for a four-note solo: 25%, 50%, 75%, then 100%.
			Assert.Equal((i + 1) * 25 + "%", solo.text);
		}
		TestGame.RunUntil(() => solo.text == "Perfect Solo!");
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		// Four hits of 50 and the bonus of a whole solo of four notes, 4 * 10 * 10.
		Assert.Equal(4 * BasePlayer.NotePoints + 400, ScoreTracker.Players[0].TotalScore);
	}

	[Fact]
	public void InPracticeARestartMidSoloEndsTheSoloCountAndANewPickShowsItsFirstSection()
	{
		StartSong("1 guitar practice", solo: true);
		GameManager manager = Object.FindObjectOfType<GameManager>();
		Text solo = manager.primaryPlayer.transform.Find("Solo HUD/Solo/textObject").GetComponent<Text>();
		TMP_Text section = GameObject.Find("HUD/Practice/Sections/sectionDisplay").GetComponent<TMP_Text>();
		// Sections 0 to 1 cover the intro and the verse, so Notes[4] is in range and one hit on it
		// shows 25%.
		manager.StartSongSection(0, 1, true);
		Strum(manager.primaryPlayer.Notes[4], KeyCode.G);
		Assert.Equal("25%", solo.text);
		// Tapping R restarts the section; after a hit on note 0 the solo text must be empty, which
		// shows the restart ended the count.
		Program.Command("tap R");
		Strum(manager.primaryPlayer.Notes[0], KeyCode.A);
		Assert.Equal("", solo.text);
		// Waits until the verse's name shows, then lets another second pass before picking the
		// intro again.
		TestGame.RunUntil(() => section.text == "Verse");
		TestGame.Run(1);
		// Intro alone again: its name shows once it starts, at 2 s, well before the section loops.
		manager.StartSongSection(0, 0, true);
		TestGame.Run(3);
		Assert.Equal("Intro", section.text);
	}

	static string Row(int n)
	{
		// Null when the results row doesn't exist, as after the picker has closed.
		GameObject row = GameObject.Find("HUD/Results Panel/Section " + n);
		return row == null ? null : row.GetComponent<TMP_Text>().text;
	}

	[Fact]
	public void ThePracticeKeyAndTheSectionPickerPlayAndLoopSectionsAndRestartPicksAgain()
	{
		string root = TestGame.NewRoot();
		TestSongs.Make(Path.Combine(root, "Songs"), "Alpha");
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		// The "frames 2" steps give each screen two frames before the next tap.
		foreach (string command in new[] { "click Play", "frames 2", "tap Space", "frames 2", "tap A" })
		{
			Program.Command(command);
		}
		TestGame.RunUntil(() => Row(1) == "Intro");
		Assert.Equal("Verse", Row(2));
		GameManager manager = Object.FindObjectOfType<GameManager>();
		Program.Command("tap A");
		// A on a row marks it as the start, shown as "Intro (start)"; moving down and tapping A
		// again picks the end and starts play, so the rows vanish.
		Assert.Equal("Intro (start)", Row(1));
		Program.Command("tap DownArrow");
		Program.Command("tap A");
		Assert.Null(Row(1));
		// 16 notes: the intro's 8 plus the verse's 8.
		Assert.Equal(16, manager.primaryPlayer.Notes.Count);
		Strum(manager.primaryPlayer.Notes[0], KeyCode.A);
		Assert.Equal(1, manager.primaryPlayer.NotesHit);

		foreach (string command in new[] { "tap Return", "tap DownArrow", "tap A" })
		{
			Program.Command(command);
		}
		// The restart must bring back the picker with a new GameManager, not the old one.
		TestGame.RunUntil(() => Row(1) == "Intro" && Object.FindObjectOfType<GameManager>() != manager);
	}

	[Fact]
	public void ASongWithBrokenStemsGoesBackToTheMainMenu()
	{
		string root = TestGame.NewRoot();
		foreach (string wav in Directory.GetFiles(TestSongs.Make(Path.Combine(root, "Songs"), "Alpha"), "*.wav"))
		{
			// Make returns the song folder; every .wav in it is overwritten with text that is not
			// audio.
			File.WriteAllText(wav, "not audio");
		}
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play("1 guitar");
		// Seeing Gameplay first shows the song did start before the bad stems sent it back.
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay");
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu");
	}

	[Fact]
	public void DrumsWithNoInputScoreNothing()
	{
		string root = TestGame.NewRoot();
		string chart = Path.Combine(TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: 8, seconds: 8), "notes.chart");
		// Pads in place of the kicks, so the fills' activation notes fall on the first and fifth notes.
		string text = File.ReadAllText(chart);
		int drums = text.IndexOf("[ExpertDrums]");
		// Only the text from [ExpertDrums] on is edited, so the sections before it keep their lane
		// 0 notes.
		File.WriteAllText(chart, text.Substring(0, drums) + text.Substring(drums).Replace(" = N 0 0", " = N 1 0"));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play("1 drums");
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		// With neither keys nor the bot, the total must stay at zero.
		Assert.Equal(0, ScoreTracker.Players[0].TotalScore);
	}

	[Fact]
	public void DrumRollLanesAtTheFirstTickAndAfterTheLastNotePlay()
	{
		string root = TestGame.NewRoot();
		string chart = Path.Combine(TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: 4, seconds: 4), "notes.chart");
		// A roll over two red notes from tick 0, a trill lane on the last note and a roll after it.
		File.WriteAllText(chart, File.ReadAllText(chart).Replace("[ExpertDrums]\n{\n", "[ExpertDrums]\n{\n  0 = N 1 0\n  0 = S 65 192\n  96 = N 1 0\n").Replace("}\n[ExpertGHLGuitar]", "  1344 = S 66 50\n  4000 = S 65 100\n}\n[ExpertGHLGuitar]"));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play("1 drums bot");
		TestGame.RunUntil(() => Object.FindObjectOfType<BasePlayer>() != null);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		// The 4 made notes plus the two red notes added at ticks 0 and 96 give 6.
		Assert.Equal(6, player.Notes.Count);
		// Notes[1] is the red note at tick 96, the last under the roll that runs from tick 0 for
		// 192 ticks, so it ends the lane.
		Assert.True(player.Notes[1].Flags.HasFlag(Note.NoteFlags.DRUMS_LANE_END));
	}

	[Fact]
	public void ARedAndGreenTomChordIsTwoNotes()
	{
		string root = TestGame.NewRoot();
		string chart = Path.Combine(TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: 4, seconds: 5), "notes.chart");
		File.WriteAllText(chart, File.ReadAllText(chart).Replace("}\n[ExpertGHLGuitar]", "  1536 = N 1 0\n  1536 = N 4 0\n}\n[ExpertGHLGuitar]"));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play("1 drums bot");
		TestGame.RunUntil(() => Object.FindObjectOfType<BasePlayer>() != null);
		// The two pads added at tick 1536 count as two notes, giving 4 + 2 = 6.
		Assert.Equal(6, Object.FindObjectOfType<BasePlayer>().Notes.Count);
	}

	[Fact]
	public void ShuffledDrumChordsGoOnPastAChordOnEveryPad()
	{
		TestGame.Start(TestGame.NewRoot());
		GlobalVariables.Instance.CurrentSong = new SongEntry();
		// A chord on all four pads, then one pad at the next tick.
		List<Note> notes = new List<Note> { new Note(0f, 0f, 0xF, default, Note.NoteFlags.NONE, 768, 0), new Note(0.5f, 0f, 0x1, default, Note.NoteFlags.NONE, 960, 0) };
		// Runs on a task with a 5 s wait, so a generator that never returns fails the test instead
		// of hanging it.
		Assert.True(Task.Run(() => ChartProcessor.GenerateRandomChords(notes, Instrument.Drums)).Wait(5000));
	}
}
