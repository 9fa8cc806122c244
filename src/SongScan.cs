using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the songs under the search paths and fills the song library. A song is a folder holding
/// notes.chart (or notes.mid) and song.ini, its audio stems named as BassAudioManager.StemNames. A chart that does
/// not parse, and an encrypted song package, are reported and left out; the scan goes on.
/// </summary>
public class SongScan : MonoBehaviour
{
	public const string PackageExtension = ".sng";

	// A background scan reads this many folders per frame.
	private const int FoldersPerFrame = 16;

	/// <summary>
	/// Scans the search paths, at once or, in the background, a few folders per frame.
	/// </summary>
	public void StartScan(bool inBackground)
	{
		if (inBackground)
		{
			StartCoroutine(ScanRoutine(true));
			return;
		}
		IEnumerator scan = ScanRoutine(false);
		while (scan.MoveNext())
		{
		}
	}

	private IEnumerator ScanRoutine(bool inBackground)
	{
		List<SongEntry> songs = new List<SongEntry>();
		HashSet<SongHash> seen = new HashSet<SongHash>();
		bool allowDuplicates = GlobalVariables.Instance.AllowDuplicateSongs != null && (bool)GlobalVariables.Instance.AllowDuplicateSongs;
		int skipped = 0;
		int read = 0;
		foreach (string searchPath in GlobalVariables.Instance.SearchPaths)
		{
			if (!Directory.Exists(searchPath))
			{
				Debug.LogWarning("Song folder not found: " + searchPath);
				continue;
			}
			foreach (string folder in EnumerateFolders(searchPath))
			{
				foreach (string package in GetSortedFiles(folder).Where(file => string.Equals(Path.GetExtension(file), PackageExtension, StringComparison.OrdinalIgnoreCase)))
				{
					skipped++;
					ReportPackage(package);
				}
				if ((File.Exists(Path.Combine(folder, SongEntry.ChartFileName)) || File.Exists(Path.Combine(folder, SongEntry.MidiFileName))) && File.Exists(Path.Combine(folder, SongEntry.IniFileName)))
				{
					SongEntry song = ReadSong(folder);
					if (song == null)
					{
						skipped++;
					}
					else if (!allowDuplicates && !seen.Add(song.checksum))
					{
						Debug.Log("Skipped duplicate song " + folder);
						skipped++;
					}
					else
					{
						songs.Add(song);
					}
				}
				if (inBackground && ++read % FoldersPerFrame == 0)
				{
					yield return null;
				}
			}
		}
		SongLibrary.SetSongs(songs);
		Debug.Log(string.Format("Song scan finished: {0} songs found, {1} skipped", songs.Count, skipped));
	}

	/// <summary>
	/// The folder and every folder below it, in name order.
	/// </summary>
	private static IEnumerable<string> EnumerateFolders(string root)
	{
		yield return root;
		string[] children;
		try
		{
			children = Directory.GetDirectories(root);
		}
		catch (Exception exception)
		{
			Debug.LogWarning("Cannot read folder " + root + ": " + exception.Message);
			yield break;
		}
		Array.Sort(children, StringComparer.Ordinal);
		foreach (string child in children)
		{
			foreach (string folder in EnumerateFolders(child))
			{
				yield return folder;
			}
		}
	}

	private static string[] GetSortedFiles(string folder)
	{
		try
		{
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}
		catch (Exception)
		{
			return new string[0];
		}
	}

	/// <summary>
	/// Reads the song of a folder, or returns null (after logging why) when its chart is unreadable.
	/// </summary>
	private static SongEntry ReadSong(string folder)
	{
		try
		{
			SongEntry song = SongEntry.FromFolder(folder);
			// Reading a chart sets the song delay of the profile when that is 0; the scan keeps the
			// profile as it was.
			ChartSettings profile = GlobalVariables.Instance.Profile;
			int delay = profile.Delay;
			Chart chart = new Chart(File.ReadAllBytes(song.chartPath), true);
			profile.Delay = delay;
			if (!chart.IsValid)
			{
				Debug.LogWarning("Skipped song with an unreadable chart: " + song.chartPath);
				return null;
			}
			if (song.songLength <= 0)
			{
				song.songLength = (int)(chart.TickToSeconds(chart.GetLastTick()) * 1000f);
			}
			string[] files = GetSortedFiles(folder);
			string[] stems = BassAudioManager.StemNames.Where(stem => files.Any(file => IsStem(file, stem))).ToArray();
			Debug.Log(string.Format("Found song \"{0}\" by \"{1}\" in {2} (stems: {3})", song.Name.Value, song.Artist.Value, folder, stems.Length > 0 ? string.Join(", ", stems) : "none"));
			return song;
		}
		catch (Exception exception)
		{
			Debug.LogWarning("Skipped unreadable song " + folder + ": " + exception.Message);
			return null;
		}
	}

	private static bool IsStem(string file, string stem)
	{
		return string.Equals(Path.GetFileNameWithoutExtension(file), stem, StringComparison.OrdinalIgnoreCase)
			&& BassAudioManager.AudioExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
	}

	/// <summary>
	/// Encrypted song packages cannot be read; opening one fails and it is reported.
	/// </summary>
	private static void ReportPackage(string path)
	{
		try
		{
			using (new TextureArchive(path))
			{
			}
		}
		catch (Exception exception)
		{
			Debug.LogWarning("Skipped unreadable song package " + path + ": " + exception.Message);
		}
	}
}
