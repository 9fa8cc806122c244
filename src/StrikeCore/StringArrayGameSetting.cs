namespace StrikeCore
{
	/// <summary>
	/// A list of texts, such as song folders or server addresses; a missing entry reads as empty.
	/// </summary>
	public class StringArrayGameSetting : ArrayGameSetting<string>
	{
		public StringArrayGameSetting(SectionKey sectionKey, string key, string[] defaultValue)
			: base(sectionKey, key, defaultValue)
		{
		}

		protected override string ReadItem(INIParser iniParser, string section, string itemKey)
		{
			return iniParser.ReadValue(section, itemKey, "");
		}

		protected override void WriteItem(INIParser iniParser, string section, string itemKey, string value)
		{
			iniParser.WriteValue(section, itemKey, value ?? "");
		}
	}
}
