namespace StrikeCore
{
	/// <summary>
	/// A text setting, stored as it is under its key.
	/// </summary>
	public class StringGameSetting : IGameSetting
	{
		private readonly string key;

		private readonly string defaultValue;

		private string savedValue;

		public string CurrentValue;

		public StringGameSetting(SectionKey sectionKey, string key, string defaultValue)
		{
			this.key = key;
			this.defaultValue = savedValue = CurrentValue = defaultValue;
			Settings.RegisterSetting(sectionKey, this);
		}

		public bool IsModified => CurrentValue != savedValue;

		/// <summary>
		/// The value as shown in a text field that draws rich-text tags.
		/// </summary>
		public string CurrentValueDisplay => CurrentValue;

		/// <summary>
		/// The value without its rich-text tags, for plain text and the network.
		/// </summary>
		public string CurrentValueNoTags => StringUtils.StripTags(CurrentValue, false);

		public static explicit operator string(StringGameSetting setting)
		{
			return setting.CurrentValue;
		}

		public override string ToString()
		{
			return CurrentValue;
		}

		public void Reset()
		{
			CurrentValue = defaultValue;
		}

		public bool ReadIni(INIParser iniParser, string section)
		{
			CurrentValue = savedValue = iniParser.ReadValue(section, key, defaultValue);
			if (!iniParser.IsKeyExists(section, key))
			{
				iniParser.WriteValue(section, key, defaultValue);
			}
			return true;
		}

		public void WriteIni(INIParser iniParser, string section)
		{
			iniParser.WriteValue(section, key, CurrentValue);
			savedValue = CurrentValue;
		}
	}
}
