/*
 * Maps the nine labels of the General page to the GlobalVariables settings they edit; an unmatched
 * label returns null. After a change, only Language needs an extra step, which reapplies the
 * language at once.
 */
using StrikeCore;

/// <summary>
/// The General page of the settings hub.
/// </summary>
public class GeneralSettingsMenu : BaseSettingMenu
{
	private static readonly string[] settingNames = new string[] { "Language", "No Fail", "Pause On Focus Lost", "Full Playlist", "Allow Duplicate Songs", "Enable Cursor", "Song Export", "Auto Screenshot", "Search By Current Sort" };

	protected override string[] SettingNames => settingNames;

	protected override GameSetting GetSettingByName(string input)
	{
		GlobalVariables globals = GlobalVariables.Instance;
		switch (input)
		{
		case "Language":
			return globals.Language;
		case "No Fail":
			return globals.NoFail;
		case "Pause On Focus Lost":
			return globals.PauseOnFocusLost;
		case "Full Playlist":
			return globals.FullPlaylist;
		case "Allow Duplicate Songs":
			return globals.AllowDuplicateSongs;
		case "Enable Cursor":
			return globals.EnableCursor;
		case "Song Export":
			return globals.SongExport;
		case "Auto Screenshot":
			return globals.AutoScreenshot;
		// The label and the field are worded differently: "Search By Current Sort" edits
		// DefaultSearchBySort.
		case "Search By Current Sort":
			return globals.DefaultSearchBySort;
		}
		return null;
	}

	protected override void ApplySelectedSetting()
	{
		if (selectedSettingName == "Language")
		{
			GlobalVariables.Instance.ApplyLanguage();
		}
	}
}
