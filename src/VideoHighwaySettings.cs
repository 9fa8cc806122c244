/*
 * Creates this highway's settings in a section named highway under fileKey, and each setting
 * registers itself there as it is constructed. The fields stay null until InitHighwaySettings
 * runs.
 */
using StrikeCore;

/// <summary>
/// How a video highway plays, from the [highway] section of its config.ini.
/// </summary>
public class VideoHighwaySettings
{
	public FloatGameSetting playbackSpeed;

	public GameSetting scalePlaybackSpeedWithNoteSpeed;

	public GameSetting highwayScrollingEnabled;

	public StringGameSetting color;

	public FloatGameSetting highwayTransparency;

	public GameSetting scaleFullHighwayLength;

	public GameSetting mirroredRepeat;

	public void InitHighwaySettings(string fileKey)
	{
		SectionKey section = Settings.RegisterSection(fileKey, "highway");
		// Speed runs from 0 to 15 in steps of 0.1 and starts at 1; transparency runs from 0 to 1
		// in steps of 0.05 and starts at 1. The other settings default to false, and the colour
		// defaults to white.
		playbackSpeed = new FloatGameSetting(section, "playback_speed", 1f, 0f, 15f, 0.1f);
		scalePlaybackSpeedWithNoteSpeed = new GameSetting(section, "scale_playback_speed_with_note_speed", false);
		highwayScrollingEnabled = new GameSetting(section, "highway_scrolling", false);
		color = new StringGameSetting(section, "color", "#FFFFFF");
		highwayTransparency = new FloatGameSetting(section, "transparency", 1f, 0f, 1f, 0.05f);
		scaleFullHighwayLength = new GameSetting(section, "scale_full_highway_length", false);
		mirroredRepeat = new GameSetting(section, "mirrored_repeat", false);
	}
}
