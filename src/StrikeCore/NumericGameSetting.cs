/*
 * Base for settings whose value is clamped into a range. It remembers the last value read or
 * written so it can tell whether the value changed, and it registers itself with Settings under
 * its section on construction. Subclasses supply the stepping and the file format.
 */
using System;

namespace StrikeCore
{
	/// <summary>
	/// A number kept between MinValue and MaxValue, moved by StepValue.
	/// </summary>
	public abstract class NumericGameSetting<T> : IGameSetting where T : IComparable<T>
	{
		protected readonly string Key;

		private T currentValue;

		protected T SavedValue;

		public T DefaultValue;

		public T MinValue;

		public T MaxValue;

		public T StepValue;

		protected NumericGameSetting(SectionKey sectionKey, string key, T defaultValue, T minValue, T maxValue, T stepValue)
		{
			Key = key;
			DefaultValue = defaultValue;
			MinValue = minValue;
			MaxValue = maxValue;
			StepValue = stepValue;
			// Assigned through the field, which bypasses the clamp, so a default outside the range
			// stays until the value is next set.
			currentValue = SavedValue = defaultValue;
			Settings.RegisterSetting(sectionKey, this);
		}

		public T CurrentValue
		{
			get { return currentValue; }
			// Clamps every assignment: with a range of 0 to 15, 16 becomes 15 and -1 becomes 0.
			// Changing MinValue or MaxValue later does not re-clamp the current value.
			set { currentValue = value.CompareTo(MinValue) < 0 ? MinValue : value.CompareTo(MaxValue) > 0 ? MaxValue : value; }
		}

		public bool IsPresetValue => CurrentValue.CompareTo(DefaultValue) == 0;

		public bool IsModified => CurrentValue.CompareTo(SavedValue) != 0;

		public void Reset()
		{
			CurrentValue = DefaultValue;
		}

		public abstract void Increment();

		public abstract void Decrement();

		public abstract bool ReadIni(INIParser iniParser, string section);

		public abstract void WriteIni(INIParser iniParser, string section);
	}
}
