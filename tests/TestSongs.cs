using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Makes small songs for the tests: song.ini, a notes.chart at 120 BPM (192 ticks a beat, so a beat is half a second)
/// with five-fret guitar, drums and six-fret guitar tracks, and silent WAV stems.
/// </summary>
public static class TestSongs
{
	/// <summary>
	/// One note every beat from beat 4 on: guitar and six-fret cycle through their lanes, drums alternate pads and kick.
	/// A star-power phrase covers the first four notes; sections start at beats 4 and 12. With solo, guitar notes 5 to 8
	/// are a solo.
	/// </summary>
	public static string Make(string songsFolder, string name, string artist = "Tester", int notes = 16, double seconds = 16, string genre = "rock", bool solo = false)
	{
		string folder = Path.Combine(songsFolder, artist + " - " + name);
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "song.ini"), string.Join("\n", new[]
		{
			"[song]",
			"name = " + name,
			"artist = " + artist,
			"album = Test Album",
			"genre = " + genre,
			"year = 2024",
			"charter = Test Charter",
			"song_length = " + (int)(seconds * 1000),
			"preview_start_time = 0",
			"delay = 0",
			""
		}));
		File.WriteAllText(Path.Combine(folder, "notes.chart"), Chart(name, artist, notes, solo));
		WriteSilentWav(Path.Combine(folder, "song.wav"), seconds);
		WriteSilentWav(Path.Combine(folder, "guitar.wav"), seconds);
		WriteSilentWav(Path.Combine(folder, "drums.wav"), seconds);
		return folder;
	}

	public static string Chart(string name, string artist, int notes, bool solo = false)
	{
		StringBuilder chart = new StringBuilder();
		chart.Append("[Song]\n{\n  Name = \"" + name + "\"\n  Artist = \"" + artist + "\"\n  Charter = \"Test Charter\"\n  Offset = 0\n  Resolution = 192\n  Player2 = bass\n  Difficulty = 0\n  PreviewStart = 0\n  PreviewEnd = 0\n  Genre = \"rock\"\n  MediaType = \"cd\"\n}\n");
		chart.Append("[SyncTrack]\n{\n  0 = TS 4\n  0 = B 120000\n}\n");
		chart.Append("[Events]\n{\n  768 = E \"section Intro\"\n  2304 = E \"section Verse\"\n}\n");
		Track(chart, "ExpertSingle", notes, i => i % 5, solo);
		Track(chart, "ExpertDrums", notes, i => i % 2 == 0 ? 0 : 1 + i % 4);
		Track(chart, "ExpertGHLGuitar", notes, i => new[] { 0, 1, 2, 3, 4, 8 }[i % 6]);
		return chart.ToString();
	}

	static void Track(StringBuilder chart, string name, int notes, Func<int, int> lane, bool solo = false)
	{
		chart.Append("[" + name + "]\n{\n");
		List<string> rows = new List<string>();
		for (int i = 0; i < notes; i++)
		{
			int tick = 768 + i * 192;
			rows.Add("  " + tick + " = N " + lane(i) + " 0");
			if (solo && (i == 4 || i == 7))
			{
				rows.Add("  " + tick + (i == 4 ? " = E solo" : " = E soloend"));
			}
			if (i == 0)
			{
				rows.Add("  " + tick + " = S 2 " + (192 * 4 - 1));
			}
		}
		chart.Append(string.Join("\n", rows) + "\n}\n");
	}

	/// <summary>
	/// 8 kHz, 8-bit mono silence: small files with a real length.
	/// </summary>
	public static void WriteSilentWav(string path, double seconds)
	{
		int samples = (int)(8000 * seconds);
		using BinaryWriter w = new BinaryWriter(File.Create(path));
		w.Write(Encoding.ASCII.GetBytes("RIFF"));
		w.Write(36 + samples);
		w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
		w.Write(16);
		w.Write((short)1);
		w.Write((short)1);
		w.Write(8000);
		w.Write(8000);
		w.Write((short)1);
		w.Write((short)8);
		w.Write(Encoding.ASCII.GetBytes("data"));
		w.Write(samples);
		byte[] silence = new byte[samples];
		Array.Fill(silence, (byte)128);
		w.Write(silence);
	}
}
