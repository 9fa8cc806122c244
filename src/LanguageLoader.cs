using System.Collections.Generic;

/// <summary>
/// Reads the list of languages (section [languages] of Resources/Languages/languages: name = code).
/// </summary>
public static class LanguageLoader
{
	public static LanguageTable Load()
	{
		LanguageTable table = new LanguageTable();
		new IniSettingsLoader(null, "Languages/languages").Load(out IDictionary<string, IniSection> sections);
		if (sections.TryGetValue("languages", out IniSection section))
		{
			foreach (KeyValuePair<string, string> language in section.Keys)
			{
				table.LanguageCodes[language.Key] = language.Value;
			}
		}
		return table;
	}
}
