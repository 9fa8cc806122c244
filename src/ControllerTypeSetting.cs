using StrikeCore;

/// <summary>
/// The kind of controller a player holds, kept as a setting (0 guitar, 1 six-fret guitar, 2 drums, 3 pro drums).
/// </summary>
public class ControllerTypeSetting : GameSetting
{
	public ControllerTypeSetting(SectionKey sectionKey, string key, ControllerType defaultValue)
		: base(sectionKey, key, (int)defaultValue, (int)ControllerType.Guitar, (int)ControllerType.ProDrums, 1)
	{
	}

	public ControllerType GetControllerType => (ControllerType)CurrentValue;
}
