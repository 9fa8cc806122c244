/*
 * Maps the twelve labels of the Gameplay page to the GlobalVariables settings they edit, in the
 * order the array lists them. Each label must match its case string exactly, since any other
 * string returns null. The page does not override ApplySelectedSetting, so choosing a value here
 * runs nothing extra from this class.
 */
using StrikeCore;

/// <summary>
/// The Gameplay page of the settings hub.
/// </summary>
public class GameplaySettingsMenu : BaseSettingMenu
{
	private static readonly string[] settingNames = new string[] { "Gem Size", "Highway Placement", "Highway Shake", "Show Hit Window", "Practice Star Power", "Practice Delay", "Measure Countdown", "Enable Lyrics", "Lyrics Background", "Show Bot Score", "Drum Pad Scrolling", "Double Strum Prevention" };

	protected override string[] SettingNames => settingNames;

	protected override GameSetting GetSettingByName(string input)
	{
		GlobalVariables globals = GlobalVariables.Instance;
		switch (input)
		{
		case "Gem Size":
			return globals.GemSize;
		case "Highway Placement":
			return globals.HighwayPlacement;
		case "Highway Shake":
			return globals.HighwayShake;
		case "Show Hit Window":
			return globals.ShowHitWindow;
		case "Practice Star Power":
			return globals.PracticeSp;
		case "Practice Delay":
			return globals.PracticeDelay;
		case "Measure Countdown":
			return globals.MeasureCountdown;
		case "Enable Lyrics":
			return globals.EnableLyrics;
		// Lyrics Background is EnableLyricsBackground, which LyricDisplay shows only while the
		// lyrics themselves are shown, so it has no effect while Enable Lyrics is off.
		case "Lyrics Background":
			return globals.EnableLyricsBackground;
		case "Show Bot Score":
			return globals.ShowBotScore;
		case "Drum Pad Scrolling":
			return globals.DrumPadScrolling;
		case "Double Strum Prevention":
			return globals.DoubleStrumPrevention;
		}
		return null;
	}
}
