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
