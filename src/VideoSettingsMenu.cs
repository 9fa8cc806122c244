/*
 * Maps the fifteen labels of the Video page to the GlobalVariables settings they edit, and
 * reapplies the frame rate after a Framerate or VSync change. It sets menuStrings directly instead
 * of overriding SettingNames, so Initialize, or Awake, which calls it, must run before the labels
 * are needed.
 */
using StrikeCore;

/// <summary>
/// The Video page of the settings hub.
/// </summary>
public class VideoSettingsMenu : BaseSettingMenu
{
	private static readonly string[] settingNames = new string[] { "Framerate", "VSync", "MSAA Level", "Fullscreen", "Menu Background", "Particles", "Flames", "Note Animation", "Star Animation", "Show FPS", "Highway Star Power", "Highway Lightning", "Song Backgrounds", "Song Videos", "Song Highway" };

	/// <summary>
	/// Called by the hub before this page is first shown, so the labels are there on the first
	/// preview.
	/// </summary>
	public void Initialize()
	{
		menuStrings = settingNames;
	}

	protected override void Awake()
	{
		// Runs before base.Awake so the labels are in place for whatever the base class sets up.
		Initialize();
		base.Awake();
	}

	protected override GameSetting GetSettingByName(string input)
	{
		GlobalVariables globals = GlobalVariables.Instance;
		switch (input)
		{
		case "Framerate":
			return globals.Framerate;
		case "VSync":
			return globals.VSync;
		case "MSAA Level":
			return globals.Msaa;
		case "Fullscreen":
			return globals.FullscreenMode;
		case "Menu Background":
			return globals.MenuBackground;
		case "Particles":
			return globals.Particles;
		case "Flames":
			return globals.Flames;
		case "Note Animation":
			return globals.NoteAnimation;
		case "Star Animation":
			return globals.StarAnimation;
		case "Show FPS":
			return globals.DebugFps;
		case "Highway Star Power":
			return globals.HighwaySp;
		case "Highway Lightning":
			return globals.HighwayLightning;
		case "Song Backgrounds":
			return globals.SongBackgrounds;
		case "Song Videos":
			return globals.SongVideos;
		case "Song Highway":
			return globals.SongHighway;
		}
		return null;
	}

	protected override void ApplySelectedSetting()
	{
		// Only these two labels reapply anything; the other thirteen, MSAA Level and Fullscreen
		// among them, run no extra step here.
		if (selectedSettingName == "Framerate" || selectedSettingName == "VSync")
		{
			GlobalVariables.Instance.ApplyFrameRate(true);
		}
	}
}
