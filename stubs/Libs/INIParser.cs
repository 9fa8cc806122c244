// Stand-in for the asset-store INIParser class: reads and writes .ini files by handing on to the served
// ini-parser-netstandard package (IniParser). Not the original; written from the game's calls.
using System.Globalization;
using System.IO;
using System.Linq;
using IniParser.Model;
using IniParser.Model.Configuration;
using IniParser.Parser;

/// <summary>
/// Open loads the file (an empty document when it does not exist); reads return the default when the section or
/// key is missing or the value does not parse; Close writes the file back when a value was written. Sections and
/// keys match without regard to case; a repeated key keeps its last value.
/// </summary>
public class INIParser
{
	string path;
	IniData data;
	bool changed;

	public void Open(string path)
	{
		Parse(path, File.Exists(path) ? File.ReadAllText(path) : null);
	}

	/// <summary>Reads INI text held in memory; Close then writes nothing.</summary>
	public void OpenFromString(string text)
	{
		Parse(null, text ?? "");
	}

	void Parse(string path, string content)
	{
		this.path = path;
		changed = false;
		IniDataParser parser = new IniDataParser(new IniParserConfiguration
		{
			CaseInsensitive = true,
			AllowDuplicateKeys = true,
			OverrideDuplicateKeys = true,
			AllowDuplicateSections = true,
			AllowKeysWithoutSection = true,
			ThrowExceptionsOnError = false,
		});
		// Lines that are neither a section, a key = value, a comment nor blank are left out rather than failing
		// the whole file.
		string text = content != null
			? string.Join("\n", content.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim().Length == 0 || "[;#".IndexOf(l.Trim()[0]) >= 0 || l.Contains("=")))
			: null;
		data = (text != null ? parser.Parse(text) : null) ?? new IniDataCaseInsensitive();
	}

	public void Close()
	{
		if (changed && path != null)
		{
			File.WriteAllText(path, data.ToString());
		}
		data = null;
		path = null;
		changed = false;
	}

	string Read(string section, string key)
	{
		if (data == null || !data.Sections.ContainsSection(section))
		{
			return null;
		}
		string value = data[section][key];
		return value?.Trim();
	}

	public bool IsKeyExists(string section, string key)
	{
		return Read(section, key) != null;
	}

	public int ReadValue(string section, string key, int defaultValue)
	{
		int value;
		return int.TryParse(Read(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public double ReadValue(string section, string key, double defaultValue)
	{
		double value;
		return double.TryParse(Read(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	/// <summary>True/False in any case, or 1/0.</summary>
	public bool ReadValue(string section, string key, bool defaultValue)
	{
		string text = Read(section, key);
		bool value;
		if (bool.TryParse(text, out value))
		{
			return value;
		}
		return text == "1" ? true : text == "0" ? false : defaultValue;
	}

	public string ReadValue(string section, string key, string defaultValue)
	{
		return Read(section, key) ?? defaultValue;
	}

	public void WriteValue(string section, string key, int value)
	{
		WriteValue(section, key, value.ToString(CultureInfo.InvariantCulture));
	}

	public void WriteValue(string section, string key, double value)
	{
		// A value that came from a float is written as that float's shortest text (0.08, not 0.0799999982).
		WriteValue(section, key, (double)(float)value == value ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : value.ToString("R", CultureInfo.InvariantCulture));
	}

	public void WriteValue(string section, string key, string value)
	{
		if (data == null)
		{
			return;
		}
		if (!data.Sections.ContainsSection(section))
		{
			data.Sections.AddSection(section);
		}
		data[section][key] = value;
		changed = true;
	}
}
