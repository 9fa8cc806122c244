using StrikeCore;

/// <summary>
/// The pause menu's calibration page: the audio and video offsets, in milliseconds.
/// </summary>
public class CalibrationMenu : BaseSettingMenu
{
	private static readonly string[] settingNames = new string[] { "Audio Offset", "Video Offset" };

	protected override string[] SettingNames => settingNames;

	protected override GameSetting GetSettingByName(string input)
	{
		switch (input)
		{
		case "Audio Offset":
			return GlobalVariables.Instance.AudioOffset;
		case "Video Offset":
			return GlobalVariables.Instance.VideoOffset;
		}
		return null;
	}

	protected override void UpdateSettingText()
	{
		textObjects[highlightedRow].text = "<" + selectedSetting.CurrentValue + " ms>";
	}
}
