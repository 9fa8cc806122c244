/*
 * Builds song folders and charts on disk, starts the game against them, and checks what the song
 * scan lists and how charts load. The second test writes a MIDI file with NAudio, then checks its
 * tempo change, sections and note flags on the loaded Chart and on the notes a BasePlayer gets
 * while the song plays to the end-of-song scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityEngine.SceneManagement;
using Xunit;

public class SongTests
{
	[Fact]
	public void TheScanListsTheSongsOfNestedFoldersAndSkipsABrokenChartAndAFolderWithoutOne()
	{
		string root = TestGame.NewRoot();
		string songs = Path.Combine(root, "Songs");
		TestSongs.Make(songs, "Alpha", genre: "metal");
		TestSongs.Make(Path.Combine(songs, "Pack"), "Beta", artist: "Other");
		string broken = TestSongs.Make(Path.Combine(songs, "Pack"), "Broken");
		// Removes the value from the tick-0 B line, so this chart no longer loads and the scan has
		// to skip it.
		File.WriteAllText(Path.Combine(broken, "notes.chart"), File.ReadAllText(Path.Combine(broken, "notes.chart")).Replace("0 = B 120000", "0 = B"));
		// The folder is made and then its chart is deleted, leaving a song folder with no chart.
		File.Delete(Path.Combine(TestSongs.Make(songs, "NoChart"), "notes.chart"));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 2);
		// The extra half second gives any late entries time to show up, so the exact-list
		// assertion would catch a skipped song that was added after all.
		TestGame.Run(0.5f);
		Assert.Equal(new[] { "Alpha", "Beta" }, SongLibrary.Songs.Select(s => s.Name.Value).OrderBy(n => n));
		SongEntry alpha = SongLibrary.Songs.Single(s => s.Name.Value == "Alpha");
		Assert.Equal("metal", alpha.Genre.Value);
		Assert.Equal("2024", alpha.Year.Value);

		Chart chart = alpha.LoadChart();
		Assert.Equal(new[] { "Intro", "Verse" }, chart.Sections.Select(s => s.SectionName));
		// 768 ticks come out at 2 seconds, and the min-BPM inverse turns 2 seconds back into
		// exactly 768 ticks.
		Assert.Equal(2f, chart.TickToSeconds(768), 3);
		Assert.Equal(768u, chart.SecondsToTickMinBpm(2f));
	}

	static IList<MidiEvent> Track(MidiEventCollection midi, string name)
	{
		IList<MidiEvent> track = midi.AddTrack();
		track.Add(new NAudio.Midi.TextEvent(name, MetaEventType.SequenceTrackName, 0));
		return track;
	}

	static void AddNote(IList<MidiEvent> track, long tick, int note, int length)
	{
		NoteOnEvent on = new NoteOnEvent(tick, 1, note, 100, length);
		track.Add(on);
		track.Add(on.OffEvent);
	}

	[Fact]
	public void ANotesMidSongIsListedAndPlaysItsNotesAtTheTempoMapsTimesAndABrokenOneIsSkipped()
	{
		string root = TestGame.NewRoot();
		string songs = Path.Combine(root, "Songs");
		// 480 ticks a beat at 120 BPM (half a second a beat), then 240 BPM from beat 4 (two seconds) on.
		MidiEventCollection midi = new MidiEventCollection(1, 480);
		IList<MidiEvent> tempo = Track(midi, "song");
		tempo.Add(new NAudio.Midi.TimeSignatureEvent(0, 4, 2, 24, 8));
		tempo.Add(new TempoEvent(500000, 0));
		tempo.Add(new TempoEvent(250000, 1920));
		IList<MidiEvent> events = Track(midi, "EVENTS");
		events.Add(new NAudio.Midi.TextEvent("[section Intro]", MetaEventType.TextEvent, 0));
		events.Add(new NAudio.Midi.TextEvent("[section Verse]", MetaEventType.TextEvent, 1920));
		foreach (string name in new[] { "PART GUITAR", "PART DRUMS" })
		{
			IList<MidiEvent> track = Track(midi, name);
			// Expert's first four lanes at beats 2, 3, 5 and 6; star power over the first two; a forced
			// hammer-on on the second, a tap on the last.
			AddNote(track, 960, 116, 481);
			AddNote(track, 1440, 101, 60);
			long[] ticks = { 960, 1440, 2400, 2880 };
			for (int i = 0; i < ticks.Length; i++)
			{
				AddNote(track, ticks[i], 96 + i, 60);
			}
			AddNote(track, 2880, 104, 60);
		}
		for (int i = 0; i < midi.Tracks; i++)
		{
			// 3000 comes after the last note ends (2880 + 60), so every track ends with its
			// end-of-track event.
			midi[i].Add(new MetaEvent(MetaEventType.EndTrack, 0, 3000));
		}
		midi.PrepareForExport();
		string folder = TestSongs.Make(songs, "Midi", notes: 4, seconds: 4);
		// With the .chart removed, the .mid is the only chart in this folder.
		File.Delete(Path.Combine(folder, "notes.chart"));
		MidiFile.Export(Path.Combine(folder, "notes.mid"), midi);
		string broken = TestSongs.Make(songs, "BrokenMidi", seconds: 4);
		File.Delete(Path.Combine(broken, "notes.chart"));
		// Holds only a header tag followed by text, so it cannot parse as MIDI.
		File.WriteAllText(Path.Combine(broken, "notes.mid"), "MThd broken");

		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		TestGame.Run(0.5f);
		SongEntry song = Assert.Single(SongLibrary.Songs);
		Assert.Equal("Midi", song.Name.Value);
		Chart chart = song.LoadChart();
		Assert.Equal(new[] { "Intro", "Verse" }, chart.Sections.Select(s => s.SectionName));
		Assert.Equal(4, chart.GetTrack(Chart.Instrument2.Drums, Chart.Difficulty2.Expert).Notes.Count);

		Program.Play("1 guitar bot");
		TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<BasePlayer>() != null);
		List<Note> notes = UnityEngine.Object.FindObjectOfType<BasePlayer>().Notes;
		// Beats 2 and 3 at 120 BPM give 1 and 1.5 s; after the change at 2 s, 480 ticks at 240 BPM
		// add 0.25 s, giving 2.25, and 960 ticks give 2.5. Rounding to three places absorbs float
		// error.
		Assert.Equal(new[] { 1f, 1.5f, 2.25f, 2.5f }, notes.Select(n => (float)System.Math.Round(n.Start, 3)));
		Assert.Equal(new[] { true, true, false, false }, notes.Select(n => n.HasStarPower));
		Assert.Equal(new[] { false, true, false, true }, notes.Select(n => n.IsHopoOrTap));
		Assert.True(notes[3].IsTap);
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		// A combo of 4 means all four notes were hit without a break.
		Assert.Equal(4, ScoreTracker.Players[0].combo);
	}
}
