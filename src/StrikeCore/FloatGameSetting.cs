/*
 * A NumericGameSetting<float> whose steps add or subtract StepValue through the clamping setter
 * and whose file value is stored as a double. Reading a missing key writes the default back, so
 * the file gains that key.
 */
using System.Globalization;

namespace StrikeCore
{
	/// <summary>
	/// A fractional setting, such as a speed factor.
	/// </summary>
	public class FloatGameSetting : NumericGameSetting<float>
	{
		public FloatGameSetting(SectionKey sectionKey, string key, float defaultValue, float minValue, float maxValue, float stepValue)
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
			// SavedValue takes the value as read, and CurrentValue takes the clamped one: reading
			// 20 for a 0 to 15 range gives CurrentValue 15 and SavedValue 20, so IsModified is
			// true.
			CurrentValue = SavedValue = (float)iniParser.ReadValue(section, Key, (double)DefaultValue);
			if (!iniParser.IsKeyExists(section, Key))
			{
				iniParser.WriteValue(section, Key, (double)DefaultValue);
			}
			return true;
		}

		public override void WriteIni(INIParser iniParser, string section)
		{
			iniParser.WriteValue(section, Key, (double)CurrentValue);
			SavedValue = CurrentValue;
		}

		public static implicit operator float(FloatGameSetting setting)
		{
			return setting.CurrentValue;
		}
	}
}
