using System.Collections.Generic;

namespace StrikeCore
{
	/// <summary>
	/// The registry of config files and their settings. A file is registered under a key, either as a path on disk or as
	/// built-in INI text; settings register into a section of a file and are read by Load and written by Commit.
	/// </summary>
	public static class Settings
	{
		private class ConfigFile
		{
			public string Path;

			public string Text;

			public readonly List<KeyValuePair<string, IGameSetting>> Entries = new List<KeyValuePair<string, IGameSetting>>();
		}

		private static readonly Dictionary<string, ConfigFile> files = new Dictionary<string, ConfigFile>();

		/// <summary>
		/// Settings registered here belong to no file: they are never loaded or saved.
		/// </summary>
		public static readonly SectionKey NoSection = new SectionKey(null, null);

		public static string GameVersion { get; set; }

		public static string RegisterConfigFileName(string name, string path)
		{
			lock (files)
			{
				files[name] = new ConfigFile { Path = path };
			}
			return name;
		}

		public static string RegisterInternalConfigFileName(string name, string iniText)
		{
			lock (files)
			{
				files[name] = new ConfigFile { Text = iniText };
			}
			return name;
		}

		public static SectionKey RegisterSection(string fileKey, string section)
		{
			return new SectionKey(fileKey, section);
		}

		public static void RegisterSetting(SectionKey sectionKey, IGameSetting setting)
		{
			if (sectionKey.FileKey != null && files.TryGetValue(sectionKey.FileKey, out ConfigFile file))
			{
				file.Entries.Add(new KeyValuePair<string, IGameSetting>(sectionKey.Section, setting));
			}
		}

		/// <summary>
		/// Puts every registered setting at its default, ready for Load.
		/// </summary>
		public static void InitSettings()
		{
			foreach (ConfigFile file in files.Values)
			{
				foreach (KeyValuePair<string, IGameSetting> entry in file.Entries)
				{
					entry.Value.Reset();
				}
			}
		}

		/// <summary>
		/// Reads the file's settings. Keys missing from the file are written to it with their defaults, so a missing file is
		/// created whole.
		/// </summary>
		public static void Load(string fileKey)
		{
			if (fileKey == null || !files.TryGetValue(fileKey, out ConfigFile file))
			{
				return;
			}
			INIParser ini = new INIParser();
			if (file.Path != null)
			{
				ini.Open(file.Path);
			}
			else
			{
				ini.OpenFromString(file.Text);
			}
			foreach (KeyValuePair<string, IGameSetting> entry in file.Entries)
			{
				entry.Value.ReadIni(ini, entry.Key);
			}
			ini.Close();
		}

		/// <summary>
		/// Writes the settings of every file on disk; with onlyModified, only the files holding a changed setting.
		/// </summary>
		public static void Commit(bool onlyModified)
		{
			List<ConfigFile> all;
			lock (files)
			{
				all = new List<ConfigFile>(files.Values);
			}
			foreach (ConfigFile file in all)
			{
				if (file.Path == null || (onlyModified && !file.Entries.Exists(e => e.Value.IsModified)))
				{
					continue;
				}
				INIParser ini = new INIParser();
				ini.Open(file.Path);
				foreach (KeyValuePair<string, IGameSetting> entry in file.Entries)
				{
					entry.Value.WriteIni(ini, entry.Key);
				}
				ini.Close();
			}
		}
	}
}
