namespace StrikeCore
{
	/// <summary>
	/// A value kept in a section of a config file. ReadIni loads it (writing the default for a missing key) and WriteIni stores it.
	/// </summary>
	public interface IGameSetting
	{
		bool IsModified { get; }

		bool ReadIni(INIParser iniParser, string section);

		void WriteIni(INIParser iniParser, string section);

		void Reset();
	}
}
