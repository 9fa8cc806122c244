using System.IO;
using System.Linq;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Starts the game with songs made in its Songs folder: name, genre and length in seconds.
	/// </summary>
	static string StartWithSongs(params (string name, string genre, int seconds)[] songs)
	{
		string root = TestGame.NewRoot();
		foreach (var song in songs)
		{
			TestSongs.Make(Path.Combine(root, "Songs"), song.name, "Tester", 4, song.seconds, song.genre);
		}
		TestGame.Start(root);
		return root;
	}

	static void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Program.Command(command);
		}
	}

	static string Text(string path)
	{
		GameObject go = GameObject.Find(path);
		return go == null ? null : go.GetComponent<TMP_Text>().text;
	}

	/// <summary>
	/// The song panels' titles in order, and the title the cursor is on.
	/// </summary>
	static string[] Titles => GameObject.Find("MenuCanvas/SongSelect/Panels").GetComponentsInChildren<SongSelectPanel>().Select(p => p.transform.Find("Title").GetComponent<TMP_Text>().text).Where(t => t != "").ToArray();

	static string Highlighted => GameObject.Find("MenuCanvas/SongSelect/Panels").GetComponentsInChildren<SongSelectPanel>().Where(p => p.transform.Find("Button").GetComponent<TMP_Text>().text == ">").Select(p => p.transform.Find("Title").GetComponent<TMP_Text>().text).Single();

	static T Hidden<T>(string path) where T : Component
	{
		string[] parts = path.Split('/', 2);
		return GameObject.Find(parts[0]).transform.Find(parts[1]).GetComponent<T>();
	}

	[Fact]
	public void PickingASongGoesThroughPlayerSelectionToGameplay()
	{
		string root = StartWithSongs(("Alpha", "rock", 16), ("Bravo", "jazz", 16));
		SongEntry bravo = SongLibrary.Songs.Single(s => s.Name.Value == "Bravo");
		bravo.scores.AddScore(new ScoreRecord(Instrument.Guitar, Difficulty.Expert, 2, false, 5, 0, 12345, 79));
		SongLibrary.SaveScores();
		TestGame.Start(root);

		Do("click Play", "frames 2", "tap DownArrow");
		Assert.Equal(new[] { "Alpha", "Bravo" }, Titles);
		Assert.Equal("Bravo", Highlighted);
		// The panel shows the best score's stars and accuracy.
		Assert.Equal("79%", Text("MenuCanvas/SongSelect/Panels/SongPanel(Clone)/Percent"));
		Assert.Equal("2", Text("MenuCanvas/SongSelect/Panels/SongPanel(Clone)/StarCount"));

		// Confirm picks the song; yellow opens the seat's profile, where confirm steps the instrument and difficulty.
		Do("tap A", "frames 2", "tap D", "tap A", "tap DownArrow", "tap A", "tap S");
		Assert.Equal("Bravo", GlobalVariables.Instance.CurrentSong.Name.Value);
		PlayerEntity player = GlobalVariables.Instance.Players[0].Entity;
		Assert.Equal(Instrument.Bass, player.instrument);
		Assert.Equal(Chart.Difficulty2.Hard, player.difficulty);
		Do("tap A");
		Assert.Equal("Ready", Text("MenuCanvas/PlayerSelection/Seat 1/Status"));
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay");
	}

	[Fact]
	public void SongListWrapsAndPagesJumpsToASectionFiltersAndSorts()
	{
		string root = StartWithSongs(("Alpha", "rock", 16), ("Bravo", "jazz", 16), ("Charlie", "rock", 16), ("Delta", "rock", 16), ("Echo", "rock", 16), ("Foxtrot", "rock", 16), ("Golf", "jazz", 16));
		Do("click Play", "frames 2");
		Assert.Equal(new[] { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot" }, Titles);

		// Up from the first song wraps to the last, which scrolls the six panels down by one.
		Do("tap UpArrow");
		Assert.Equal("Golf", Highlighted);
		Assert.Equal("Bravo", Titles[0]);

		// The section list (blue) lists the first letters; picking D moves to Delta.
		Do("tap F", "tap DownArrow", "tap DownArrow", "tap DownArrow", "tap A");
		Assert.Equal("Delta", Highlighted);

		// Options (yellow) → Filter Options: reset, all, then the genres; jazz leaves only the jazz songs.
		Do("tap D", "tap DownArrow", "tap A");
		Assert.Equal(new[] { "Reset Filters", "All Filters", "jazz", "rock" }, Enumerable.Range(1, 4).Select(i => Text("MenuCanvas/SongSelect/SectionBrowser/Row " + i)));
		Do("tap DownArrow", "tap DownArrow", "tap A");
		Assert.Equal(new[] { "Bravo", "Golf" }, Titles);
		Do("tap UpArrow", "tap UpArrow", "tap A", "tap S");
		Assert.Equal("Alpha", Titles[0]);

		// The sort key (G) steps Name, Artist, Album, Genre: the jazz songs come first; the order is saved.
		Do("frames 2", "tap G", "tap G", "tap G");
		Assert.Equal("Sort: Genre", Text("MenuCanvas/SongSelect/Sort"));
		Assert.Equal(new[] { "Bravo", "Golf", "Alpha", "Charlie", "Delta", "Echo" }, Titles);
		TestGame.RunUntil(() => !GlobalVariables.IsSaving && File.ReadAllText(Path.Combine(root, "settings.ini")).Contains("sort_filter = 3"));
	}

	[Fact]
	public void SetlistShowsItsLengthAtEachSongsSpeed()
	{
		StartWithSongs(("Alpha", "rock", 16), ("Bravo", "rock", 20), ("Charlie", "rock", 24));
		Do("click Play", "frames 2");
		SetlistMenu setlist = Hidden<SetlistMenu>("MenuCanvas/SongSelect/Setlist");
		setlist.AddSong(SongLibrary.Songs[0]);
		setlist.AddSong(SongLibrary.Songs[1]);
		setlist.AddSong(SongLibrary.Songs[2], 200, "Guest");
		UnityEngine.UI.Text length = GameObject.Find("MenuCanvas/SongSelect/Setlist/Length").GetComponent<UnityEngine.UI.Text>();
		Assert.Equal("SETLIST LENGTH: 00:00:48", length.text);
		Assert.Equal("Charlie (200%) - Guest", Text("MenuCanvas/SongSelect/Setlist/Song 3"));

		setlist.RemoveLastSongPercent();
		Assert.Equal("SETLIST LENGTH: 00:00:36", length.text);
		setlist.RemoveLastSongPercent();
		setlist.RemoveLastSongPercent();
		Assert.Empty(SongLibrary.Playlist);
	}

	/// <summary>
	/// Star power adds the highlighted song to the setlist; the pick plays it from its first song, confirm on each
	/// result plays the next, and after the last the game is back in the menus with the setlist done.
	/// </summary>
	[Fact]
	public void ASetlistBuiltInSongSelectPlaysThroughTheResults()
	{
		StartWithSongs(("Alpha", "rock", 4), ("Bravo", "rock", 5), ("Charlie", "rock", 6));
		Do("click Play", "frames 2", "tap Q", "tap DownArrow", "tap Q", "tap DownArrow", "tap Q");
		Assert.Equal("Charlie", Text("MenuCanvas/SongSelect/Setlist/Song 3"));

		Do("tap A", "frames 2", "tap A");
		foreach (string song in new[] { "Alpha", "Bravo", "Charlie" })
		{
			TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Gameplay" && GlobalVariables.Instance.CurrentSong.Name.Value == song);
			TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
			Do("tap A");
		}
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu");
		Assert.Empty(SongLibrary.Playlist);
		Assert.False(GlobalVariables.Instance.PlaylistActive);
	}

	[Fact]
	public void ASettingChangedInTheSettingsMenuIsSavedOnLeaving()
	{
		string root = StartWithSongs();
		// General → No Fail (on by default): confirm selects it, down turns it off, confirm applies; back, then the Back row, saves.
		Do("click Settings", "frames 2", "tap A", "tap DownArrow", "tap A", "tap DownArrow");
		Assert.Equal("<Off>", Text("MenuCanvas/Settings/GeneralPage/Row 2"));
		Do("tap A", "tap S", "tap UpArrow", "tap A");
		Assert.False(GlobalVariables.Instance.NoFail.GetBoolValue);
		Assert.NotNull(GameObject.Find("MenuCanvas/MainMenu"));
		TestGame.RunUntil(() => !GlobalVariables.IsSaving && File.ReadAllText(Path.Combine(root, "settings.ini")).Contains("no_fail = 0"));
	}

	[Fact]
	public void TheVolumeMenuSetsTheInstrumentStemsVolume()
	{
		StartWithSongs(("Alpha", "rock", 16));
		Do("play 1", "wait 1", "tap Return", "tap DownArrow", "tap DownArrow", "tap A", "tap A");
		VolumeMenu volume = Object.FindObjectOfType<VolumeMenu>();
		Do("tap DownArrow", "tap DownArrow", "tap A", "tap DownArrow", "tap DownArrow");
		Assert.Equal("90%", volume.textObjects[2].text);
		Do("tap A");
		int guitar = BassDevice.Handles.Last(h => Path.GetFileName(BassDevice.GetFile(h)) == "guitar.wav");
		BassNative.ChannelGetAttribute(guitar, ChannelAttribute.Volume, out float level);
		Assert.Equal(0.9f, level, 3);
		Assert.Equal("Guitar", volume.textObjects[2].text);
	}

	[Fact]
	public void TheConfirmationDialogRunsTheCallbackOfTheChosenOption()
	{
		StartWithSongs();
		ConfirmationMenu dialog = Hidden<ConfirmationMenu>("MenuCanvas/ConfirmationMenu");
		int confirmed = 0;
		int cancelled = 0;
		dialog.ShowWithConfirmOnly("Quit?", "Yes", "No", () => confirmed++, () => cancelled++);
		Assert.Equal("Quit?", Text("MenuCanvas/ConfirmationMenu/Title"));
		Do("tap A");
		Assert.Equal((1, 0), (confirmed, cancelled));
		Assert.False(dialog.gameObject.activeSelf);

		dialog.ShowWithConfirmOnly("Quit?", "Yes", "No", () => confirmed++, () => cancelled++);
		Do("frames 1", "tap DownArrow", "tap A");
		Assert.Equal((1, 1), (confirmed, cancelled));
		dialog.ShowWithConfirmOnly("Quit?", "Yes", "No", () => confirmed++, () => cancelled++);
		Do("frames 1", "tap S");
		Assert.Equal((1, 2), (confirmed, cancelled));
		Assert.False(dialog.gameObject.activeSelf);
	}
}

public class MenuWidgetTests
{
	static AnimationCurve Flat()
	{
		AnimationCurve curve = new AnimationCurve();
		Scenes.Set(curve, "keys", new Keyframe[0]);
		return curve;
	}

	/// <summary>
	/// A transition shown or hidden while the game is paused still runs, and one disabled while hidden comes back to
	/// its own place.
	/// </summary>
	[Fact]
	public void AMenuTransitionRunsWhilePausedAndComesBackToItsPlace()
	{
		EngineLoop.Reset();
		RectTransform target = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
		target.anchoredPosition3D = new Vector3(10f, 0f, 0f);
		GameObject menu = new GameObject("Menu");
		menu.SetActive(false);
		Transition transition = menu.AddComponent<Transition>();
		transition.Targets = new System.Collections.Generic.List<Transform> { target };
		transition.HiddenOffset = new Vector3(0f, -100f, 0f);
		transition.PositionCurve = Flat();
		transition.AlphaCurve = Flat();
		menu.SetActive(true);
		Time.timeScale = 0f;
		transition.ShowAllStaggeredFull(true);
		TestGame.Run(1.5f);
		Assert.Equal(new Vector3(10f, 0f, 0f), target.anchoredPosition3D);

		transition.ShowAllStaggeredFull(false);
		TestGame.Run(1.5f);
		menu.SetActive(false);
		menu.SetActive(true);
		transition.ShowAllStaggeredFull(true);
		TestGame.Run(1.5f);
		Assert.Equal(new Vector3(10f, 0f, 0f), target.anchoredPosition3D);
	}

	/// <summary>
	/// A panel fading out is switched off once it reaches zero; an image fade restarted runs over its duration.
	/// </summary>
	[Fact]
	public void FadesEndOnTime()
	{
		EngineLoop.Reset();
		GameObject panel = new GameObject("Panel");
		panel.AddComponent<CanvasGroup>();
		CanvasFader fader = panel.AddComponent<CanvasFader>();
		Scenes.Set(fader, "fadeTime", 0.05f);
		fader.StartFadeInZero(0f);
		TestGame.Run(0.5f);
		Assert.False(panel.activeSelf);

		ImageFader image = new GameObject("Fade", typeof(RectTransform)).AddComponent<ImageFader>();
		image.TargetImage = image.gameObject.AddComponent<Image>();
		image.RestartFade(0f, 1f, 1f);
		EngineLoop.Step(0.5f);
		image.TickFade();
		Assert.Equal(0.5f, image.ImageAlpha, 2);
	}

	[Fact]
	public void ANameBoxTakesATypedCharacterInPlaceOfOnePickedWithTheArrows()
	{
		EngineLoop.Reset();
		GameObject box = new GameObject("Name", typeof(RectTransform));
		box.SetActive(false);
		UnityEngine.UI.Text shown = box.AddComponent<UnityEngine.UI.Text>();
		Scenes.Set(box.AddComponent<TextBox>(), "maxCharacterCount", 8);
		box.SetActive(true);
		Program.Command("tap DownArrow");
		Assert.Equal("A", shown.text);
		Program.Command("type x");
		Program.Command("frames 1");
		Assert.Equal("x_", shown.text);
	}

	/// <summary>
	/// A label cuts a long text to its width; a short text set right after is kept.
	/// </summary>
	[Fact]
	public void ATruncatingLabelKeepsAShortTextSetAfterALongOne()
	{
		EngineLoop.Reset();
		GameObject go = new GameObject("Label", typeof(RectTransform));
		((RectTransform)go.transform).sizeDelta = new Vector2(70f, 20f);
		TextTruncExt label = go.AddComponent<TextTruncExt>();
		label.text = "A title far too long to fit";
		TestGame.Run(0.1f);
		Assert.Equal("A titl...", label.text);
		label.text = "Another title too long";
		EngineLoop.Step(Program.Frame);
		label.text = "Short";
		TestGame.Run(0.1f);
		Assert.Equal("Short", label.text);
	}

	[Fact]
	public void ABackgroundPreviewReleasesTheTextureItReplaces()
	{
		EngineLoop.Reset();
		string png = Path.Combine(TestGame.NewRoot(), "thumb.png");
		File.WriteAllBytes(png, HighwayTests.Png(4, 2));
		GameObject row = new GameObject("Row", typeof(RectTransform));
		TexturePreview preview = row.AddComponent<TexturePreview>();
		RawImage image = Scenes.Child("Slot", Scenes.Child("Frame", row, true), true).AddComponent<RawImage>();
		preview.LoadPreviewImage(image, png);
		Texture first = image.texture;
		preview.LoadPreviewImage(image, png);
		EngineLoop.Step(Program.Frame);
		Assert.True(first == null);
		Assert.True(image.texture != null);
	}
}
