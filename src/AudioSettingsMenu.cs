/*
 * Maps each label of the Audio page to the GlobalVariables setting it edits, and after a change
 * reapplies the volume when the label names one. A label must match its case string exactly; any
 * other string, including a renamed entry in settingNames, returns null.
 */
using StrikeCore;

/// <summary>
/// The Audio page of the settings hub.
/// </summary>
public class AudioSettingsMenu : BaseSettingMenu
{
	private static readonly string[] settingNames = new string[] { "Audio Offset", "Video Offset", "Menu Volume", "Preview Volume", "Whammy Effect", "Mute On Miss", "Latency Mode", "Audio Backend" };

	protected override string[] SettingNames => settingNames;

	protected override GameSetting GetSettingByName(string input)
	{
		GlobalVariables globals = GlobalVariables.Instance;
		switch (input)
		{
		case "Audio Offset":
			return globals.AudioOffset;
		case "Video Offset":
			return globals.VideoOffset;
		case "Menu Volume":
			return globals.MenuVolume;
		case "Preview Volume":
			return globals.PreviewVolume;
		case "Whammy Effect":
			return globals.WhammySfx;
		case "Mute On Miss":
			return globals.MuteOnMiss;
		case "Latency Mode":
			return globals.LatencyMode;
		case "Audio Backend":
			return globals.AudioBackend;
		}
		return null;
	}

	protected override void ApplySelectedSetting()
	{
		// Only "Menu Volume" and "Preview Volume" end in "Volume", so the other six labels change
		// nothing here, and neither does any call made while no BassAudioManager exists.
		if (BassAudioManager.Instance == null || !selectedSettingName.EndsWith("Volume"))
		{
			return;
		}
		BassAudioManager.Instance.SetMasterVolume(-1);
		BassAudioManager.Instance.ApplyVolume(-1);
	}
}
