/*
 * Reads a variable-length list from consecutive indexed keys, writing the defaults back when none
 * exist, and writes each element under its own indexed key. Subclasses supply only how a single
 * item is read and written.
 */
using System.Collections.Generic;

namespace StrikeCore
{
	/// <summary>
	/// A list of values, stored under the key followed by each index: key0, key1, ...
	/// </summary>
	public abstract class ArrayGameSetting<T> : IGameSetting
	{
		private readonly string key;

		private readonly T[] defaultValue;

		private T[] savedValue;

		public T[] CurrentValue;

		protected ArrayGameSetting(SectionKey sectionKey, string key, T[] defaultValue)
		{
			this.key = key;
			this.defaultValue = savedValue = CurrentValue = defaultValue;
			Settings.RegisterSetting(sectionKey, this);
		}

		/// <summary>
		/// Arrays compare by reference here, so IsModified becomes true only when CurrentValue is a
		/// different array object; changing an element in place leaves it false.
		/// </summary>
		public bool IsModified => !EqualityComparer<T[]>.Default.Equals(CurrentValue, savedValue);

		public void Reset()
		{
			CurrentValue = defaultValue;
		}

		protected abstract T ReadItem(INIParser iniParser, string section, string itemKey);

		protected abstract void WriteItem(INIParser iniParser, string section, string itemKey, T value);

		public bool ReadIni(INIParser iniParser, string section)
		{
			List<T> items = new List<T>();
			// Reading stops at the first missing index, so key0, key1, key3 yields two items.
			while (iniParser.IsKeyExists(section, key + items.Count))
			{
				items.Add(ReadItem(iniParser, section, key + items.Count));
			}
			if (items.Count == 0)
			{
				Reset();
				WriteIni(iniParser, section);
				return true;
			}
			CurrentValue = savedValue = items.ToArray();
			return true;
		}

		public void WriteIni(INIParser iniParser, string section)
		{
			for (int i = 0; i < CurrentValue.Length; i++)
			{
				WriteItem(iniParser, section, key + i, CurrentValue[i]);
			}
			savedValue = CurrentValue;
		}
	}
}
