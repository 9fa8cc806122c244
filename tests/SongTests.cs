using System.IO;
using System.Linq;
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
		File.WriteAllText(Path.Combine(broken, "notes.chart"), File.ReadAllText(Path.Combine(broken, "notes.chart")).Replace("0 = B 120000", "0 = B"));
		File.Delete(Path.Combine(TestSongs.Make(songs, "NoChart"), "notes.chart"));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 2);
		TestGame.Run(0.5f);
		Assert.Equal(new[] { "Alpha", "Beta" }, SongLibrary.Songs.Select(s => s.Name.Value).OrderBy(n => n));
		SongEntry alpha = SongLibrary.Songs.Single(s => s.Name.Value == "Alpha");
		Assert.Equal("metal", alpha.Genre.Value);
		Assert.Equal("2024", alpha.Year.Value);

		Chart chart = alpha.LoadChart();
		Assert.Equal(new[] { "Intro", "Verse" }, chart.Sections.Select(s => s.SectionName));
		Assert.Equal(2f, chart.TickToSeconds(768), 3);
	}
}
