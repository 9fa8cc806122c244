/*
 * Exercises the menu extras end to end: cheat codes and the Pong scene, news and update checks
 * fetched from a local HTTP server, the current-song export file, and translated credits and
 * labels. Tests that fetch wrap themselves in Served, created before the game starts and disposed
 * at the end. Keys are tapped through the input stub, and time advances only by EngineLoop steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ExtrasTests
{
	/// <summary>
	/// Serves one body for every GET on a free loopback port and points the scenes at it.
	/// </summary>
	sealed class Served : IDisposable
	{
		readonly HttpListener listener = new HttpListener();

		/// <summary>
		/// Body is read at every request, so it can be changed while the server runs.
		/// </summary>
		public string Body;

		public Served(string body)
		{
			Body = body;
			Scenes.ServiceUrl = TestGame.FreeUrl();
			listener.Prefixes.Add(Scenes.ServiceUrl);
			listener.Start();
			Answer();
		}

		/// <summary>
		/// Answer runs unawaited. Once Dispose closes the listener, GetContextAsync throws and the
		/// empty catch ends the loop.
		/// </summary>
		async void Answer()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = await listener.GetContextAsync();
					byte[] bytes = Encoding.UTF8.GetBytes(Body);
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		public void Dispose()
		{
			listener.Close();
			// Restores the no-service address so later tests do not fetch from the closed port.
			Scenes.ServiceUrl = TestGame.NoService;
		}
	}

	static void Tap(params KeyCode[] keys)
	{
		// Each key is pressed and released before any frame runs, then given two frames before the
		// next key.
		foreach (KeyCode key in keys)
		{
			UnityEngine.Input.Press(key);
			UnityEngine.Input.Release(key);
			EngineLoop.Step(Program.Frame);
			EngineLoop.Step(Program.Frame);
		}
	}

	/// <summary>
	/// Runs game time (not real time) until the condition holds.
	/// </summary>
	static void RunGameUntil(Func<bool> condition, float seconds)
	{
		// The frame budget is seconds divided by Program.Frame, so the limit is game time however
		// fast the test runs; the final Assert fails the test if the condition never held.
		for (int frames = (int)(seconds / Program.Frame); !condition() && frames > 0; frames--)
		{
			EngineLoop.Step(Program.Frame);
		}
		Assert.True(condition());
	}

	[Fact]
	public void CheatCodesShowTheNoteBomberPanelAndLoadPong()
	{
		TestGame.Start(TestGame.NewRoot());
		Tap(KeyCode.G, KeyCode.F, KeyCode.G, KeyCode.D, KeyCode.G, KeyCode.F, KeyCode.G, KeyCode.D);
		Assert.True(GameObject.Find("NoteBomberPanel") != null);
		Assert.True(BaseMenu.ʶʷʽʾʻʾˀˁʷʴˀ && GlobalVariables.Instance.ShowAudioStatus);

		// The code's last D has already begun "AprilFools" (D G G G G); a second D breaks that run.
		Tap(KeyCode.D, KeyCode.D, KeyCode.G, KeyCode.G, KeyCode.G, KeyCode.G);
		Assert.Equal("Pongers", SceneManager.GetActiveScene().name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PongersGame>());
	}

	[Fact]
	public void RemovingACheatLeavesTheOtherHandlesPointingAtTheirOwnCodes()
	{
		TestGame.Start(TestGame.NewRoot());
		CheatManager cheats = CheatManager.Instance;
		int fired = 0;
		int first = cheats.AddCheat("First", new[] { 24 }, slot => { });
		int second = cheats.AddCheat("Second", new[] { 24, 24 }, slot => fired++);
		// First is erased, so only Second's two-key code can fire, raising fired to 1. After
		// Second is erased, the same taps leave fired at 1, and Third receives First's freed
		// handle.
		cheats.EraseCheat(first);
		Tap(KeyCode.H, KeyCode.H);
		Assert.Equal(1, fired);
		cheats.EraseCheat(second);
		Tap(KeyCode.H, KeyCode.H);
		Assert.Equal(1, fired);
		Assert.Equal(first, cheats.AddCheat("Third", new[] { 24 }, slot => { }));
	}

	[Fact]
	public void PongIsPlayedToAWinnerAndReturnsToTheMenu()
	{
		TestGame.Start(TestGame.NewRoot());
		SceneManager.LoadScene("Pongers");
		EngineLoop.Step(Program.Frame);
		PongersGame game = UnityEngine.Object.FindObjectOfType<PongersGame>();
		// A full match is given up to 300 seconds of game time.
		RunGameUntil(() => game.StatusText.text.Length > 0, 300f);
		bool won = game.StatusText.text == "You're\nWinner !";
		Assert.Equal(won ? "You're\nWinner !" : "You're\nLoser !", game.StatusText.text);
		// The winning side reaches 5: the left score on a win, the right score on a loss.
		Assert.Equal("5", (won ? game.LeftScoreText : game.RightScoreText).text);
		Assert.Empty(GameObject.FindObjectsOfType<Ball>());
		RunGameUntil(() => SceneManager.GetActiveScene().name == "Main Menu", 4f);
	}

	/// <summary>
	/// Two items, with the later date first. The rows must keep this order and show each date as
	/// day, short month and year.
	/// </summary>
	const string NewsJson = "{\"news\":[{\"name\":\"Season two\",\"date\":\"2026-11-03\",\"excerpt\":\"\",\"url\":\"http://127.0.0.1/a\"}," +
		"{\"name\":\"Patch notes\",\"date\":\"2025-01-20\",\"excerpt\":\"\",\"url\":\"http://127.0.0.1/b\"}]}";

	[Fact]
	public void NewsIsLoadedFromItsUrlAndListedWithDates()
	{
		using Served served = new Served(NewsJson);
		TestGame.Start(TestGame.NewRoot());
		News news = UnityEngine.Object.FindObjectOfType<News>();
		TestGame.RunUntil(() => news.Populated);
		string[] rows = news.Content.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
		Assert.Equal(new[] { "03 Nov, 2026", "Season two", "20 Jan, 2025", "Patch notes" }, rows);
		Assert.Equal(180f, news.Content.rect.height);
	}

	[Fact]
	public void AfterANewsReloadTheHighlightFallsOnTheNewRows()
	{
		using Served served = new Served(NewsJson);
		TestGame.Start(TestGame.NewRoot());
		News news = UnityEngine.Object.FindObjectOfType<News>();
		TestGame.RunUntil(() => news.Populated);
		// Clearing Populated first makes RunUntil wait for the reload instead of passing at once.
		news.Populated = false;
		news.StartCoroutine(news.ReloadNews());
		TestGame.RunUntil(() => news.Populated);
		// The highlight must land on a row made by the reload. A vertical position of 0 is the
		// bottom of the scroll view, where the last row lies.
		news.ScrollToItem(1);
		Image second = news.Content.GetComponentsInChildren<Image>().Last();
		Assert.Equal(news.HighlightColor, second.color);
		Assert.Equal(0f, news.ScrollView.verticalNormalizedPosition);
	}

	[Fact]
	public void ANewerServedVersionShowsTheUpdateNotice()
	{
		using Served served = new Served("{\"version\":\"1.23\",\"download\":\"http://127.0.0.1/get\",\"required\":false}");
		TestGame.Start(TestGame.NewRoot());
		Text notice = GameObject.Find("BuildCheck").GetComponent<Text>();
		TestGame.RunUntil(() => notice.enabled);
		// 1.23 is shown as v1.23.0 because the two digits after the point form the minor part.
		Assert.Equal("Version v1.23.0 is out!\nPress F12 to download it.", notice.text);
		Tap(KeyCode.F12);
		Assert.Equal("http://127.0.0.1/get", Application.OpenedUrls.Last());
	}

	/// <summary>
	/// With major 1, versions 1.22 and below count as not newer, while 1.223 (v1.22.3) counts as
	/// newer, so one patch step is enough.
	/// </summary>
	[Theory]
	[InlineData("2.05", true)]
	[InlineData("1.223", true)]
	[InlineData("1.22", false)]
	[InlineData("1.21", false)]
	[InlineData("0.99", false)]
	public void AnUpdateIsFlaggedOnlyForANewerMajorMinorOrPatch(string served, bool newer)
	{
		using Served server = new Served("{\"version\":\"" + served + "\",\"download\":\"d\"}");
		// Only the engine loop is reset, so the BuildCheck runs on its own without a started game;
		// its URL and major version are set by hand.
		EngineLoop.Reset();
		BuildCheck check = new GameObject("Check").AddComponent<BuildCheck>();
		check.VersionUrl = Scenes.ServiceUrl;
		check.CurrentMajor = 1;
		TestGame.RunUntil(() => check.LatestBuild != null);
		TestGame.Run(0.1f);
		Assert.Equal(newer, check.UpdateAvailable);
		Assert.Equal(newer ? "d" : null, check.UpdateLink);
	}

	[Theory]
	[InlineData("1.05", "v1.5.0")]
	[InlineData("2.103", "v2.10.3")]
	public void VersionsShowEveryPartZerosIncluded(string version, string shown)
	{
		// After the point, the first two digits are the minor part and any third digit is the
		// patch: 1.05 gives 5.0 and 2.103 gives 10.3.
		Assert.Equal(shown, new BuildVersion { version = version }.ToDisplayString());
	}

	static GlobalVariables StartWithSong(string root)
	{
		string ini = Path.Combine(TestSongs.Make(Path.Combine(root, "Songs"), "Song"), "song.ini");
		// Wrapping the name in <b> tags checks that the exported text drops them.
		File.WriteAllText(ini, File.ReadAllText(ini).Replace("name = Song", "name = <b>Bold</b> Song"));
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.songEntries.Count == 1);
		GlobalVariables globals = GlobalVariables.Instance;
		globals.CurrentSong = SongLibrary.songEntries[0];
		// A value of 1 makes SaveCurrentSongFile write the file; with 0, as the second export test
		// shows, the clearing call leaves it untouched.
		globals.SongExport.CurrentValue = 1;
		return globals;
	}

	[Fact]
	public void TheCurrentSongFileIsWrittenFromTheTemplateAndClearedAfter()
	{
		string root = TestGame.NewRoot();
		GlobalVariables globals = StartWithSong(root);
		string file = Path.Combine(root, "currentsong.txt");
		globals.SaveCurrentSongFile(false);
		Assert.Equal("Bold Song" + Environment.NewLine + "Tester" + Environment.NewLine + "Test Charter", File.ReadAllText(file));
		// Passing true empties the file rather than deleting it.
		globals.SaveCurrentSongFile(true);
		Assert.Equal("", File.ReadAllText(file));
	}

	[Fact]
	public void ExportPlaceholdersTakeEverySongFieldAndTheSpeed()
	{
		string root = TestGame.NewRoot();
		GlobalVariables globals = StartWithSong(root);
		globals.CustomSongExport.CurrentValue = "%s by %a: %b, %g %y (%p) %c %l";
		globals.SongSpeed.CurrentValue = 150;
		globals.SaveCurrentSongFile(false);
		// The speed is appended to the name as (150%), and %p comes out empty.
		Assert.Equal("Bold Song (150%) by Tester: Test Album, rock 2024 () Test Charter 16000", File.ReadAllText(Path.Combine(root, "currentsong.txt")));

		globals.SongExport.CurrentValue = 0;
		globals.SaveCurrentSongFile(true);
		Assert.NotEqual("", File.ReadAllText(Path.Combine(root, "currentsong.txt")));
	}

	[Fact]
	public void CreditsShowTheirLinesInTheChosenLanguage()
	{
		string root = TestGame.NewRoot();
		TestGame.Start(root);
		// The first start writes settings.ini. Switching language to 1 and starting again loads
		// the Spanish translations.
		File.WriteAllText(Path.Combine(root, "settings.ini"), File.ReadAllText(Path.Combine(root, "settings.ini")).Replace("language = 0", "language = 1"));
		TestGame.Start(root);
		SceneManager.LoadScene("Credits");
		EngineLoop.Step(Program.Frame);
		string credits = UnityEngine.Object.FindObjectOfType<TextMeshProUGUI>().text.Replace("\r", "");
		Assert.StartsWith("Créditos\n\nProgramming\n", credits);
		Assert.Contains("¡Gracias por jugar!", credits);
		Tap(KeyCode.S);
		Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Labels made before the translations, or refreshed while there are none, wait for them and then translate.
	/// </summary>
	[Fact]
	public void LabelsWaitForTheTranslationsAndThenTranslate()
	{
		TestGame.Start(TestGame.NewRoot());
		// With no LocalizationManager, the labels made below cannot translate yet and must wait.
		LocalizationManager.Instance = null;
		Text tip = new GameObject("Tip", typeof(RectTransform)).AddComponent<Text>();
		tip.text = "Songs";
		TipLanguage tipLanguage = tip.gameObject.AddComponent<TipLanguage>();
		GameObject titleObject = new GameObject("Title", typeof(RectTransform));
		titleObject.SetActive(false);
		TextMeshProUGUI title = titleObject.AddComponent<TextMeshProUGUI>();
		TranslateTextMeshPro translate = titleObject.AddComponent<TranslateTextMeshPro>();
		translate.m_Key = "Songs";
		// The object is activated only after the key is set, so the component starts with its key
		// in place.
		titleObject.SetActive(true);
		TestGame.Run(0.1f);
		LocalizationManager.Instance = new LocalizationManager();
		LocalizationManager.Instance.SetLanguage("Español");
		TestGame.Run(0.1f);
		Assert.Equal(("Canciones", "Canciones"), (tip.text, title.text));

		// In the second round, refreshing while there are no translations must again wait, then
		// take the English ones.
		LocalizationManager.Instance = null;
		tipLanguage.ApplyLocalizeText();
		translate.RefreshLocalizeText();
		TestGame.Run(0.1f);
		LocalizationManager.Instance = new LocalizationManager();
		LocalizationManager.Instance.SetLanguage("English");
		TestGame.Run(0.1f);
		Assert.Equal(("Songs", "Songs"), (tip.text, title.text));
	}
}
