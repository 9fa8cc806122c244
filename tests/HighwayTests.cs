using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HighwayTests
{
	/// <summary>
	/// The body sprite of the drawn note nearest the strike line, as the track lays it out.
	/// </summary>
	static SpriteRenderer NearestNoteBody(BasePlayer player)
	{
		return player.GetComponentsInChildren<SpriteRenderer>().Where(r => r.transform.parent.name.EndsWith("Note(Clone)") && r.sprite != null && r.name == "Body").OrderBy(r => r.transform.position.z).First();
	}

	[Theory]
	[InlineData("guitar", -1f)]
	[InlineData("ghl", -1f)]
	[InlineData("drums", 0f)]
	public void TheFirstNoteComesDownItsLaneTowardTheStrikeLineWithTheSongTime(string family, float laneX)
	{
		GameplayTests.StartSong("1 " + family + " bot");
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		float speed = player.Slot.Entity.noteSpeed.CurrentValue;
		TestGame.RunUntil(() => Clock.CurrentTime > 0.9);
		SpriteRenderer first = NearestNoteBody(player);
		Assert.Equal(laneX, first.transform.position.x - player.transform.position.x, 1);
		Assert.Equal((2.0 - Clock.CurrentTime) * speed, first.transform.position.z, 1);
		TestGame.Run(0.5f);
		Assert.Equal((2.0 - Clock.CurrentTime) * speed, first.transform.position.z, 1);
	}

	/// <summary>
	/// The bot holds a green sustain from 2 s to 4 s: its trail runs from the strike line to the note's end. Sustained
	/// three-lane chords packed from 4 s on (more trails and heads than the pools hold) then draw while it is held.
	/// </summary>
	[Theory]
	[InlineData("guitar")]
	[InlineData("ghl")]
	public void AHeldTrailEndsWithItsNoteAndPackedSustainedChordsDrawWhileItIsHeld(string family)
	{
		string root = TestGame.NewRoot();
		string chart = Path.Combine(TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: 1, seconds: 8), "notes.chart");
		string chords = string.Concat(Enumerable.Range(0, 300).Select(k => string.Concat(Enumerable.Range(0, 3).Select(lane => "  " + (1536 + 2 * k) + " = N " + lane + " 5\n"))));
		File.WriteAllText(chart, File.ReadAllText(chart).Replace("  768 = N 0 0\n  768 = S 2 767\n", "  768 = N 0 768\n  768 = S 2 767\n" + chords));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		List<string> exceptions = new List<string>();
		System.Action<LogType, string> sink = Debug.Sink;
		Debug.Sink = (type, message) => { if (type == LogType.Exception) exceptions.Add(message); sink(type, message); };
		Program.Play("1 " + family + " bot");
		TestGame.RunUntil(() => Object.FindObjectOfType<BasePlayer>() != null && Clock.CurrentTime > 2.5);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		SpriteRenderer held = player.GetComponentsInChildren<SpriteRenderer>().Single(r => r.sprite != null && r.sprite.name == "Sustains3");
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		held.GetPropertyBlock(block);
		Assert.InRange(block.GetFloat("_TailLength") / player.Slot.Entity.noteSpeed.CurrentValue, 3.9 - Clock.CurrentTime, 4.1 - Clock.CurrentTime);
		TestGame.RunUntil(() => Clock.CurrentTime > 3.7);
		Debug.Sink = sink;
		Assert.Empty(exceptions);
	}

	/// <summary>
	/// A song with a background image, a video and a lyric phrase plays with the image behind the highway, the video at
	/// the song's time, the phrase on the HUD and the HUD's combo.
	/// </summary>
	[Fact]
	public void ASongsBackgroundVideoAndLyricsShowWithTheHud()
	{
		string root = TestGame.NewRoot();
		string folder = TestSongs.Make(Path.Combine(root, "Songs"), "Alpha");
		File.WriteAllBytes(Path.Combine(folder, "background.png"), Png(8, 4));
		File.WriteAllBytes(Path.Combine(folder, "video.mp4"), new byte[64]);
		string chart = Path.Combine(folder, "notes.chart");
		File.WriteAllText(chart, File.ReadAllText(chart).Replace("768 = E \"section Intro\"\n", "768 = E \"section Intro\"\n  768 = E \"phrase_start\"\n  768 = E \"lyric Hel-\"\n  960 = E \"lyric lo\"\n  1152 = E \"phrase_end\"\n"));
		TestGame.Start(root);
		GlobalVariables.Instance.SongBackgrounds.CurrentValue = 1;
		GlobalVariables.Instance.SongVideos.CurrentValue = 1;
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		string screen = TestGame.Printed("play 1 guitar bot", "wait 4.2", "screen");
		Assert.Contains("\nBackground: image 8x4", screen);
		Assert.Contains("HUD/Music Video: video " + Path.Combine(folder, "video.mp4") + " at 2.4", screen);
		Assert.Contains("HUD/Lyrics/lyricText: Hello", screen);
		Assert.Contains("HUD/Combo: 1", screen);
	}

	/// <summary>
	/// A grey PNG (its chunks' checksums left at zero, which readers skip).
	/// </summary>
	internal static byte[] Png(int width, int height)
	{
		MemoryStream pixels = new MemoryStream();
		using (System.IO.Compression.ZLibStream zlib = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Optimal))
		{
			for (int y = 0; y < height; y++)
			{
				zlib.WriteByte(0);
				zlib.Write(Enumerable.Repeat((byte)128, width * 3).ToArray());
			}
		}
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)width, 0, 0, 0, (byte)height, 8, 2, 0, 0, 0 });
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(MemoryStream png, string type, byte[] data)
	{
		png.Write(new byte[] { 0, (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
		png.Write(System.Text.Encoding.ASCII.GetBytes(type));
		png.Write(data);
		png.Write(new byte[4]);
	}

	[Fact]
	public void AColourThemeUnderCustomColorsColoursTheNotesAndLeftyFlipMirrorsTheLanes()
	{
		string root = TestGame.NewRoot();
		Directory.CreateDirectory(Path.Combine(root, "Custom", "Colors", "Mine"));
		File.WriteAllText(Path.Combine(root, "Custom", "Colors", "Mine", "Blue.ini"), "[guitar]\nLaneColors0 = #0000FF\n");
		TestSongs.Make(Path.Combine(root, "Songs"), "Alpha");
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		// The profile's rows: lefty flip on, then the colour theme steps from DefaultColors past Random to Blue.
		foreach (string command in new[] { "click Play", "frames 2", "tap A", "frames 2", "tap D", "tap DownArrow", "tap DownArrow", "tap DownArrow", "tap A", "tap DownArrow", "tap DownArrow", "tap A", "tap A", "tap S", "tap A" })
		{
			Program.Command(command);
		}
		TestGame.RunUntil(() => Object.FindObjectOfType<BasePlayer>() != null && Clock.CurrentTime > 0.9);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		SpriteRenderer first = NearestNoteBody(player);
		Assert.Equal(new Color(0f, 0f, 1f), first.color);
		Assert.Equal(1f, first.transform.position.x - player.transform.position.x, 1);
	}

	[Fact]
	public void ADrumPadStruckOnItsNotePressesItsFretAlone()
	{
		// The second note is yellow (the first tom, fret 1) at 2.5 s; D strikes it.
		GameplayTests.StartSong("1 drums", notes: 2, seconds: 6);
		BasePlayer player = Object.FindObjectOfType<BasePlayer>();
		TestGame.RunUntil(() => Clock.CurrentTime >= 2.48);
		Assert.DoesNotContain(player.neckController.fretAnimators, f => f.IsHighlighted);
		Input.Press(KeyCode.D);
		TestGame.Run(0.02f);
		Input.Release(KeyCode.D);
		Assert.Equal(new[] { false, true, false, false }, player.neckController.fretAnimators.Select(f => f.IsHighlighted));
	}
}
