using System.IO;
using UnityEngine;

/// <summary>
/// The game's translations. The list of languages is read when it is made; SetLanguage loads one language's texts, after
/// which it is ready. A key with no translation reads as itself.
/// </summary>
public class LocalizationManager
{
	public static LocalizationManager Instance { get; set; }

	public static LocalizationManager Translator => Instance;

	public LanguageTable Table { get; }

	public string CurrentLanguage { get; private set; }

	public bool IsReady { get; private set; }

	public LocalizationManager()
	{
		Table = LanguageLoader.Load();
	}

	public bool GetReadyState()
	{
		return IsReady;
	}

	/// <summary>
	/// A file named after the language code under persistentDataPath replaces the built-in texts.
	/// </summary>
	public void SetLanguage(string language)
	{
		if (!Table.Languages.TryGetValue(language, out string code))
		{
			code = "en";
		}
		Table.LoadResource<IniSettingsLoader>(Path.Combine(Application.persistentDataPath, code + ".yaml"), code, "en", RoutePath.Empty, true);
		CurrentLanguage = language;
		IsReady = true;
	}

	public string GetLanguageText(string key)
	{
		return Table.Translate(key, null);
	}

	public string TranslateKey(string key)
	{
		return GetLanguageText(key);
	}

	public string GetEntryText(string key)
	{
		return GetLanguageText(key);
	}

	public string LookupText(string key)
	{
		return GetLanguageText(key);
	}

	public string GetTextOrKey(string key)
	{
		return GetLanguageText(key);
	}
}
