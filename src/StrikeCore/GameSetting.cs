namespace StrikeCore
{
	/// <summary>
	/// The game's integer setting; a switch is one that runs from 0 (off) to 1 (on). Percent settings read as fractions and
	/// millisecond settings as seconds.
	/// </summary>
	public class GameSetting : IntGameSetting
	{
		public GameSetting(SectionKey sectionKey, string key, int defaultValue, int minValue, int maxValue, int stepValue)
			: base(sectionKey, key, defaultValue, minValue, maxValue, stepValue)
		{
		}

		public GameSetting(SectionKey sectionKey, string key, bool defaultValue)
			: base(sectionKey, key, defaultValue ? 1 : 0, 0, 1, 1)
		{
		}

		public bool GetBoolValue => CurrentValue != 0;

		public float GetFloatPercent => CurrentValue / 100f;

		public float GetFloatSecond => CurrentValue / 1000f;

		public string GetPercentString => CurrentValue + "%";

		public static implicit operator bool(GameSetting setting)
		{
			return setting.CurrentValue != 0;
		}
	}
}
