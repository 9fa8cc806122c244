/*
 * Keeps two parallel lists, settings file names and their ColorSettings objects, filled from a
 * folder under GlobalVariables.Instance.CustomFolder, and resolves a name to its settings object.
 * Each Load method points the shared settingsFolder at one subfolder and creates it if needed. On
 * the first call, while the list is still null, it discards a fixed file, builds fresh lists from
 * matching files, appends a default entry if one is missing, and asks Settings to load every
 * entry. Later calls leave the lists in place and go through a refresh method that only appends
 * files not seen before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StrikeCore;
using UnityEngine;

/// <summary>
/// Invariant: FileNames[i] and ColorSettingsList[i] always describe the same file, because every
/// add below appends to both lists in the same step.
/// </summary>
public class ColorManager : MonoBehaviour
{
	/// <summary>
	/// Linear scan with ordinal, case-sensitive equality. Returns the first matching index, so a
	/// duplicate name found in two subfolders resolves to the earlier one. Returns -1 when the name
	/// is absent or null. Throws if FileNames is still null because no Load method has run yet.
	/// </summary>
	public int IndexOfFileName(string sNameWithoutDecorators)
	{
		int result = -1;
		for (int i = 0; i < this.FileNames.Count; i++)
		{
			if (this.FileNames[i] == sNameWithoutDecorators)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same search as IndexOfFileName, but reads the list through GetFileNames(), which returns the
	/// same fileNames reference.
	/// </summary>
	public int FindFileNameIndex(string sNameWithoutDecorators)
	{
		int result = -1;
		for (int i = 0; i < this.GetFileNames().Count; i++)
		{
			if (this.GetFileNames()[i] == sNameWithoutDecorators)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Needs a Load method to have run first, so that both lists exist and hold the default entry
	/// used as the fallback.
	/// </summary>
	public ColorSettings GetSettingsByName(string name)
	{
		// "Random" is a reserved name with no settings object, so callers must handle a null
		// result.
		if (name == "Random")
		{
			return null;
		}
		// Example: with FileNames [A, DefaultColors], "A" resolves to 0, and an unknown "B" gives
		// -1 and falls through to the default lookup.
		int index = this.IndexOfFileName(name);
		if (index == -1)
		{
			// If the default name is also absent, index stays -1 and the list indexer below throws
			// ArgumentOutOfRangeException.
			index = this.IndexOfFileName(this.DefaultColorsName);
		}
		return this.ColorSettingsList[index];
	}

	/// <summary>
	/// Follows the same pattern as the other Load methods, using its own folder, search pattern and
	/// key prefixes.
	/// </summary>
	public void LoadStarAnimationFpsSettings()
	{
		// Overwrites the shared folder even when the method returns early, so the refresh call
		// below scans this folder and not the one used by the first load.
		this.settingsFolder = Path.Combine(GlobalVariables.Instance.CustomFolder, "Star Animation FPS");
		if (!Directory.Exists(this.settingsFolder))
		{
			Directory.CreateDirectory(this.settingsFolder);
		}
		string path = Path.Combine(this.settingsFolder, this.DefaultColorsName + "_endofsong");
		// A non-null list means an earlier Load already ran, so only new files are appended and
		// nothing is deleted or rebuilt.
		if (this.ColorSettingsList != null)
		{
			this.RefreshGameColorFiles();
			return;
		}
		// Runs only on the first load and removes one fixed file before the scan, so that file
		// never appears among the scanned entries.
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		// Both lists are replaced together, so the index pairing starts empty on both sides.
		this.SetColorSettingsList(new List<ColorSettings>());
		this.FileNames = new List<string>();
		// TopDirectoryOnly limits the scan to files directly in the folder. Each match is
		// registered under a prefix plus its extensionless name, and the returned path is what
		// ColorSettings is set up from.
		var array = Directory.EnumerateFiles(this.settingsFolder, "CALIBRATION", SearchOption.TopDirectoryOnly);
		foreach (var text in array)
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text);
			string pathOfIniConfigFile = Settings.RegisterConfigFileName("<uppercase><b>" + fileNameWithoutExtension, text);
			ColorSettings colorSettings = new ColorSettings();
			colorSettings.SetupSettings(pathOfIniConfigFile);
			this.FileNames.Add(fileNameWithoutExtension);
			this.ColorSettingsList.Add(colorSettings);
		}
		// Guarantees the default name is in the lists, so GetSettingsByName's fallback can
		// succeed. It registers a path inside the folder even if no such file exists.
		if (!this.GetFileNames().Contains(this.DefaultColorsName))
		{
			string pathOfIniConfigFile2 = Settings.RegisterConfigFileName("Double Notes" + this.DefaultColorsName, Path.Combine(this.settingsFolder, this.DefaultColorsName + "Scan Custom Images"));
			ColorSettings colorSettings2 = new ColorSettings();
			colorSettings2.SetupSettings(pathOfIniConfigFile2);
			this.FileNames.Add(this.DefaultColorsName);
			this.ColorSettingsList.Add(colorSettings2);
		}
		// Loads every entry, both the scanned ones and the default, in list order.
		foreach (string text2 in this.FileNames)
		{
			Settings.Load("Main Menu" + text2);
		}
	}

	/// <summary>
	/// Rescans settingsFolder, including subfolders, for .ini files. It only appends names missing
	/// from FileNames, and entries whose files were removed stay in both lists. It needs both lists
	/// to be non-null, which holds when it is called from the Load methods' early-return branch.
	/// </summary>
	public void RefreshGameColorFiles()
	{
		// With AllDirectories, a file in a nested folder is keyed by its file name alone, so it
		// matches a same-named file elsewhere.
		foreach (string file in Directory.EnumerateFiles(this.settingsFolder, "*.ini", SearchOption.AllDirectories))
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
			// The Contains check keeps repeated refreshes from adding duplicates. Existing entries
			// are not registered again.
			if (!this.FileNames.Contains(fileNameWithoutExtension))
			{
				string pathOfIniConfigFile = Settings.RegisterConfigFileName("GameColors_" + fileNameWithoutExtension, file);
				ColorSettings colorSettings = new ColorSettings();
				colorSettings.SetupSettings(pathOfIniConfigFile);
				this.FileNames.Add(fileNameWithoutExtension);
				this.ColorSettingsList.Add(colorSettings);
			}
		}
		// Every entry is loaded again, not just the ones added by this refresh, so edits to
		// existing files are picked up.
		foreach (string name in this.FileNames)
		{
			Settings.Load("GameColors_" + name);
		}
	}

	/// <summary>
	/// Unlike most siblings, its early-return path goes to LoadRemotePlayerSettings instead of
	/// RefreshGameColorFiles.
	/// </summary>
	public void LoadDrumsetSettings()
	{
		this.settingsFolder = Path.Combine(GlobalVariables.Instance.CustomFolder, "drumsetlistGreenHoldTip");
		if (!Directory.Exists(this.settingsFolder))
		{
			Directory.CreateDirectory(this.settingsFolder);
		}
		string path = Path.Combine(this.settingsFolder, this.DefaultColorsName + "yyyyMMddHHmmss");
		// GetColorSettingsList() returns the same field as ColorSettingsList, so this is the same
		// first-load test as in the other loaders.
		if (this.GetColorSettingsList() != null)
		{
			this.LoadRemotePlayerSettings();
			return;
		}
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		this.ColorSettingsList = new List<ColorSettings>();
		this.FileNames = new List<string>();
		foreach (string text in Directory.EnumerateFiles(this.settingsFolder, "drumsetlistGreenHoldTip", SearchOption.TopDirectoryOnly))
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text);
			string pathOfIniConfigFile = Settings.RegisterConfigFileName("Cancel" + fileNameWithoutExtension, text);
			ColorSettings colorSettings = new ColorSettings();
			colorSettings.SetupSettings(pathOfIniConfigFile);
			this.GetFileNames().Add(fileNameWithoutExtension);
			this.ColorSettingsList.Add(colorSettings);
		}
		if (!this.FileNames.Contains(this.DefaultColorsName))
		{
			string pathOfIniConfigFile2 = Settings.RegisterConfigFileName("drumfiltertip" + this.DefaultColorsName, Path.Combine(this.settingsFolder, this.DefaultColorsName + "Note Number: "));
			ColorSettings colorSettings2 = new ColorSettings();
			colorSettings2.SetupSettings(pathOfIniConfigFile2);
			this.GetFileNameList().Add(this.DefaultColorsName);
			this.ColorSettingsList.Add(colorSettings2);
		}
		foreach (string text2 in this.GetFileNames())
		{
			Settings.Load("Drunk Mode" + text2);
		}
	}

	/// <summary>
	/// Same first-load and refresh flow as LoadStarAnimationFpsSettings, with its own folder,
	/// pattern and prefixes.
	/// </summary>
	public void LoadCrowdSettings()
	{
		this.settingsFolder = Path.Combine(GlobalVariables.Instance.CustomFolder, "Crowd");
		if (!Directory.Exists(this.settingsFolder))
		{
			Directory.CreateDirectory(this.settingsFolder);
		}
		string path = Path.Combine(this.settingsFolder, this.DefaultColorsName + "Controller Poll Rate");
		if (this.GetColorSettingsList() != null)
		{
			this.RefreshGameColorFiles();
			return;
		}
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		this.SetColorSettingsList(new List<ColorSettings>());
		this.FileNames = new List<string>();
		foreach (string text in Directory.EnumerateFiles(this.settingsFolder, "Ghosts Hit", SearchOption.TopDirectoryOnly))
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text);
			string pathOfIniConfigFile = Settings.RegisterConfigFileName("{0} {1} {2}" + fileNameWithoutExtension, text);
			ColorSettings colorSettings = new ColorSettings();
			colorSettings.SetupSettings(pathOfIniConfigFile);
			this.GetFileNameList().Add(fileNameWithoutExtension);
			this.ColorSettingsList.Add(colorSettings);
		}
		if (!this.GetFileNameList().Contains(this.DefaultColorsName))
		{
			string pathOfIniConfigFile2 = Settings.RegisterConfigFileName("ENHANCED_OPENS" + this.DefaultColorsName, Path.Combine(this.settingsFolder, this.DefaultColorsName + "Go to Discord"));
			ColorSettings colorSettings2 = new ColorSettings();
			colorSettings2.SetupSettings(pathOfIniConfigFile2);
			this.GetFileNames().Add(this.DefaultColorsName);
			this.ColorSettingsList.Add(colorSettings2);
		}
		foreach (string text2 in this.GetFileNames())
		{
			Settings.Load("Server Tickrate" + text2);
		}
	}

	/// <summary>
	/// The only loader besides LoadColorsFolderSettings whose first-load scan also searches
	/// subfolders.
	/// </summary>
	public void LoadHighwaySettings()
	{
		this.settingsFolder = Path.Combine(GlobalVariables.Instance.CustomFolder, "Warning: These folders contain notes after the end event. End events will be disabled for these folders.");
		if (!Directory.Exists(this.settingsFolder))
		{
			Directory.CreateDirectory(this.settingsFolder);
		}
		string path = Path.Combine(this.settingsFolder, this.DefaultColorsName + "Warning: These folders contain video backgrounds that wont work on all game platforms, which may be deprecated in the future.");
		if (this.ColorSettingsList != null)
		{
			this.RefreshGameColorFiles();
			return;
		}
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		this.SetColorSettingsList(new List<ColorSettings>());
		this.FileNames = new List<string>();
		foreach (string text in Directory.EnumerateFiles(this.settingsFolder, "Received gameplay update for local player!", SearchOption.AllDirectories))
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text);
			string pathOfIniConfigFile = Settings.RegisterConfigFileName("Received gameplay update for local player!" + fileNameWithoutExtension, text);
			ColorSettings colorSettings = new ColorSettings();
			colorSettings.SetupSettings(pathOfIniConfigFile);
			this.GetFileNames().Add(fileNameWithoutExtension);
			this.ColorSettingsList.Add(colorSettings);
		}
		if (!this.GetFileNames().Contains(this.DefaultColorsName))
		{
			string pathOfIniConfigFile2 = Settings.RegisterConfigFileName("song" + this.DefaultColorsName, Path.Combine(this.settingsFolder, this.DefaultColorsName + "Song Settings"));
			ColorSettings colorSettings2 = new ColorSettings();
			colorSettings2.SetupSettings(pathOfIniConfigFile2);
			this.GetFileNameList().Add(this.DefaultColorsName);
			this.GetColorSettingsList().Add(colorSettings2);
		}
		foreach (string text2 in this.GetFileNameList())
		{
			Settings.Load("Highway" + text2);
		}
	}

	/// <summary>
	/// Loader for the Colors folder, where both registration and loading use the key GameColors_
	/// plus the name, the same key RefreshGameColorFiles uses.
	/// </summary>
	public void LoadColorsFolderSettings()
	{
		this.settingsFolder = Path.Combine(GlobalVariables.Instance.CustomFolder, "Colors");
		if (!Directory.Exists(this.settingsFolder))
		{
			Directory.CreateDirectory(this.settingsFolder);
		}
		// The discarded file is the default's own .ini, so the first load always recreates the
		// default entry from a newly registered path and not from the old file.
		string path = Path.Combine(this.settingsFolder, this.DefaultColorsName + ".ini");
		// Example: a second call with A.ini and new B.ini on disk appends only B, giving [A,
		// DefaultColors, B].
		if (this.ColorSettingsList != null)
		{
			this.RefreshGameColorFiles();
			return;
		}
		// Example: a folder holding A.ini and DefaultColors.ini is left with A.ini, so the scan
		// yields [A] and the step below appends DefaultColors.
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		this.ColorSettingsList = new List<ColorSettings>();
		this.FileNames = new List<string>();
		// Subfolders are included, so two files with the same name in different subfolders both
		// get entries on the first load.
		foreach (string file in Directory.EnumerateFiles(this.settingsFolder, "*.ini", SearchOption.AllDirectories))
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
			string pathOfIniConfigFile = Settings.RegisterConfigFileName("GameColors_" + fileNameWithoutExtension, file);
			ColorSettings colorSettings = new ColorSettings();
			colorSettings.SetupSettings(pathOfIniConfigFile);
			this.FileNames.Add(fileNameWithoutExtension);
			this.ColorSettingsList.Add(colorSettings);
		}
		// After the earlier delete, this branch always runs on the first load, unless a nested
		// subfolder holds a file with the default name.
		if (!this.FileNames.Contains(this.DefaultColorsName))
		{
			string pathOfIniConfigFile2 = Settings.RegisterConfigFileName("GameColors_" + this.DefaultColorsName, Path.Combine(this.settingsFolder, this.DefaultColorsName + ".ini"));
			ColorSettings colorSettings2 = new ColorSettings();
			colorSettings2.SetupSettings(pathOfIniConfigFile2);
			this.FileNames.Add(this.DefaultColorsName);
			this.ColorSettingsList.Add(colorSettings2);
		}
		// The key matches the one registered above, so each entry's registered file is what gets
		// loaded.
		foreach (string name in this.FileNames)
		{
			Settings.Load("GameColors_" + name);
		}
	}

	/// <summary>
	/// Appends unseen files from the current settingsFolder, then loads every entry. Like
	/// RefreshGameColorFiles, it needs the lists to exist already.
	/// </summary>
	public void LoadRemotePlayerSettings()
	{
		IEnumerable<string> array = Directory.EnumerateFiles(this.settingsFolder, "while lexing the header section", SearchOption.TopDirectoryOnly);
		foreach (string text in array)
		{
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(text);
			// The Contains check keeps repeat calls from adding the same name twice.
			if (!this.GetFileNameList().Contains(fileNameWithoutExtension))
			{
				string pathOfIniConfigFile = Settings.RegisterConfigFileName("No" + fileNameWithoutExtension, text);
				ColorSettings colorSettings = new ColorSettings();
				colorSettings.SetupSettings(pathOfIniConfigFile);
				this.GetFileNames().Add(fileNameWithoutExtension);
				this.GetColorSettingsList().Add(colorSettings);
			}
		}
		foreach (string name in this.GetFileNames())
		{
			Settings.Load("Remote Player Righty Flip" + name);
		}
	}

	/// <summary>
	/// A public field, so it can be changed from the Unity inspector. It names the fallback entry
	/// that every loader guarantees is present.
	/// </summary>
	public string DefaultColorsName = "DefaultColors";

	/// <summary>
	/// Shared state written by every Load method and read by both refresh methods, so a refresh
	/// scans whichever folder was set most recently.
	/// </summary>
	private string settingsFolder;

	private ColorSettings currentColorSettings;

	/// <summary>
	/// Stays null until the first Load call. That null state is what the loaders test to choose
	/// between a full load and a refresh.
	/// </summary>
	private List<ColorSettings> colorSettingsList;

	/// <summary>
	/// Parallel to colorSettingsList. It is replaced together with it and appended in the same
	/// steps.
	/// </summary>
	private List<string> fileNames;

	/// <summary>
	/// The private setter lets only this class replace the list, but callers still get the live
	/// list and can change its contents.
	/// </summary>
	public List<string> FileNames
	{
		get
		{
			return this.fileNames;
		}
		private set
		{
			this.fileNames = value;
		}
	}

	public List<ColorSettings> ColorSettingsList
	{
		get
		{
			return this.colorSettingsList;
		}
		private set
		{
			this.colorSettingsList = value;
		}
	}

	/// <summary>
	/// Returns the backing field itself, not a copy. Adding or removing items through it outside
	/// the paired adds breaks the index pairing with FileNames.
	/// </summary>
	public List<ColorSettings> GetColorSettingsList()
	{
		return this.colorSettingsList;
	}

	private void SetColorSettingsList(List<ColorSettings> value)
	{
		this.colorSettingsList = value;
	}

	/// <summary>
	/// Returns the same live list as FileNames and GetFileNames().
	/// </summary>
	public List<string> GetFileNameList()
	{
		return this.fileNames;
	}

	public List<string> GetFileNames()
	{
		return this.fileNames;
	}
}
