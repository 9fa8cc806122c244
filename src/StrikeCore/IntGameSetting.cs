/*
 * A NumericGameSetting<int> that steps by StepValue through the clamping setter, reads and writes
 * its key as an integer, and writes the default back when the key is missing.
 */
namespace StrikeCore
{
	/// <summary>
	/// An integer setting, stored as a number under its key.
	/// </summary>
	public class IntGameSetting : NumericGameSetting<int>
	{
		public IntGameSetting(SectionKey sectionKey, string key, int defaultValue, int minValue, int maxValue, int stepValue)
			: base(sectionKey, key, defaultValue, minValue, maxValue, stepValue)
		{
		}

		public override void Increment()
		{
			CurrentValue += StepValue;
		}

		public override void Decrement()
		{
			CurrentValue -= StepValue;
		}

		public override bool ReadIni(INIParser iniParser, string section)
		{
			CurrentValue = iniParser.ReadValue(section, Key, DefaultValue);
			// SavedValue is taken after clamping, so an out-of-range value in the file does not
			// read as modified.
			SavedValue = CurrentValue;
			if (!iniParser.IsKeyExists(section, Key))
			{
				iniParser.WriteValue(section, Key, DefaultValue);
			}
			return true;
		}

		public override void WriteIni(INIParser iniParser, string section)
		{
			iniParser.WriteValue(section, Key, CurrentValue);
			SavedValue = CurrentValue;
		}

		/// <summary>
		/// This conversion is explicit, so an IntGameSetting needs a cast where a FloatGameSetting
		/// converts implicitly.
		/// </summary>
		public static explicit operator int(IntGameSetting setting)
		{
			return setting.CurrentValue;
		}
	}
}
