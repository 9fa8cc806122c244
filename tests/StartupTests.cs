/*
 * Starts the game in a fresh root and checks that it writes settings.ini with its defaults, reads
 * back a hand-edited offset and language on the next start, and keeps the edited value when it
 * saves again.
 */
using System.IO;
using Xunit;

public class StartupTests
{
	[Fact]
	public void FirstStartWritesEveryDefaultAndAChangedValueHoldsOnTheNextStartAndSave()
	{
		string root = TestGame.NewRoot();
		string path = Path.Combine(root, "settings.ini");
		TestGame.Start(root);
		string written = File.ReadAllText(path);
		// Stripping carriage returns lets the two-line match pass with either line ending.
		Assert.Contains("[offsets]\naudio = 0", written.Replace("\r", ""));
		Assert.Contains("guitar = 100", written);
		Assert.Contains("language = 0", written);
		Assert.Equal("English", LocalizationManager.Instance.CurrentLanguage);

		File.WriteAllText(path, written.Replace("audio = 0", "audio = 25").Replace("language = 0", "language = 1"));
		TestGame.Start(root);
		Assert.Equal(25, GlobalVariables.Instance.AudioOffset.CurrentValue);
		Assert.Equal("Español", LocalizationManager.Instance.CurrentLanguage);
		Assert.Equal("Canciones", LocalizationManager.Instance.GetLanguageText("Songs"));

		GlobalVariables.Instance.StartSaveSequence();
		// Saving finishes asynchronously, so the file is only read after IsSaving clears.
		TestGame.RunUntil(() => !GlobalVariables.IsSaving);
		Assert.Contains("audio = 25", File.ReadAllText(path));
	}
}
