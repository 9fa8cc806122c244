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
