using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StrikeCore;
using UnityEngine;

/// <summary>
/// The scanned songs, kept sorted by the sort setting, with the filters, section headings and
/// folders of that order, the setlist (playlist) being built, and the score file.
/// </summary>
public static class SongLibrary
{
	public static readonly string[] SortNames = new string[] { "Name", "Artist", "Album", "Genre", "Year", "Charter", "Playlist", "Song Length" };

	private const int PlaylistSort = 6;

	public static readonly string[] FixedFilterOptions = new string[] { "Reset Filters", "All Filters" };

	public const int ShowSetlist = 0;

	private const int CurrentScoreFormat = 1;

	public static List<SongEntry> songEntries = new List<SongEntry>();

	public static List<SongEntry> Playlist = new List<SongEntry>();

	public static List<int> PlaylistSpeeds = new List<int>();

	/// <summary>
	/// The note shown after each setlist song (who asked for it).
	/// </summary>
	public static List<string> ʵʵʿʹʽʹʼʵʶʸʳ = new List<string>();

	public static string[] SectionNames = new string[0];

	public static int CurrentSectionIndex;

	public static List<SongFolder> Folders = new List<SongFolder>();

	private static List<SongFilter> filters = new List<SongFilter>();

	private static HashSet<string> activeFilters = new HashSet<string>();

	private static bool localLibraryEnabled = true;

	private static Dictionary<SongHash, SongScores> storedScores = new Dictionary<SongHash, SongScores>();

	public static List<SongEntry> Songs => songEntries;

	public static List<SongEntry> ʽˀʼʿʺʿˀʴʼʿʻ => songEntries;

	public static int TotalSongCount => songEntries.Count;

	public static int ʶʺʻʺʴʵˀˁʲʵʲ => TotalSongCount;

	public static List<SongEntry> ʴʾʵʶʻʴʶʹʵʷʽ => Playlist;

	public static List<int> ʲʵʵʼʸʶʹʹʷʺʼ => PlaylistSpeeds;

	public static bool HasFolders => Folders.Count > 0;

	/// <summary>
	/// The filter names made from the library: one per genre.
	/// </summary>
	public static IEnumerable<string> FilterOptions => filters.Select(filter => filter.Name);

	public static IEnumerable<string> TranslatableOptions => FixedFilterOptions;

	public static string ScoresPath => Path.Combine(Application.persistentDataPath, "scores.bin");

	/// <summary>
	/// Replaces the library with newly scanned songs, gives each its stored scores and applies
	/// the current sort and filters.
	/// </summary>
	public static void SetSongs(List<SongEntry> songs)
	{
		songEntries = songs;
		LoadScores();
		foreach (SongEntry song in songEntries)
		{
			SongScores stored;
			song.scores = storedScores.TryGetValue(song.checksum, out stored) ? stored : new SongScores { Hash = song.checksum };
		}
		filters = songEntries.Select(song => song.Genre.Value).Where(genre => genre.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(genre => genre, StringComparer.OrdinalIgnoreCase)
			.Select(genre => new SongFilter(song => string.Equals(song.Genre.Value, genre, StringComparison.OrdinalIgnoreCase), genre, true)).ToList();
		activeFilters.RemoveWhere(name => !filters.Any(filter => filter.Name == name));
		Refresh();
	}

	public static int IndexOf(SongEntry song)
	{
		return songEntries.IndexOf(song);
	}

	/// <summary>
	/// The checksums of count songs from offset on, as sent to an online session.
	/// </summary>
	public static SongHash[] ʵʴʵʻˀʵʶˁʲˁʶ(int offset, int count)
	{
		SongHash[] page = new SongHash[count];
		for (int i = 0; i < count; i++)
		{
			page[i] = songEntries[offset + i].checksum;
		}
		return page;
	}

	/// <summary>
	/// Marks every song as available (or not) in the online session.
	/// </summary>
	public static void ʼʽʻʾʶʿʴʷʶʵʼ(bool available)
	{
		foreach (SongEntry song in songEntries)
		{
			song.isAvailableOnline = available;
		}
	}

	public static void ClearOnlineSongs()
	{
		ʼʽʻʾʶʿʴʷʶʵʼ(false);
		SongAvailabilityManager.OnlineAvailableCount = 0;
	}

	/// <summary>
	/// With the local library off (while hosting online) only the songs available in the session
	/// are listed.
	/// </summary>
	public static void SetLocalLibraryEnabled(bool enabled)
	{
		localLibraryEnabled = enabled;
		ApplyFilters();
	}

	public static void SetSetting(int setting, bool newValue)
	{
	}

	public static void ResetPlaylist()
	{
		Playlist.Clear();
		PlaylistSpeeds.Clear();
		ʵʵʿʹʽʹʼʵʶʸʳ.Clear();
	}

	public static void ResetSetlist()
	{
		ResetPlaylist();
	}

	public static void ʴʿʽˁˀʼʷʴˀʴˁ()
	{
		ResetPlaylist();
	}

	public static bool IsFilterActive(string name)
	{
		return activeFilters.Contains(name);
	}

	/// <summary>
	/// Turns a filter on or off; with any filter on, only the songs that match one are listed.
	/// </summary>
	public static void SetFilter(string name, bool active)
	{
		if (active && filters.Any(filter => filter.Name == name))
		{
			activeFilters.Add(name);
		}
		else
		{
			activeFilters.Remove(name);
		}
		ApplyFilters();
	}

	public static void ResetFilters()
	{
		activeFilters.Clear();
		ApplyFilters();
	}

	/// <summary>
	/// Sorts the songs by the sort setting and rebuilds the filters, section headings and folders.
	/// </summary>
	public static void Refresh()
	{
		int sort = CurrentSort;
		songEntries = songEntries.OrderBy(song => GetSortKey(song, sort), StringComparer.OrdinalIgnoreCase).ThenBy(song => song.Name.Value, StringComparer.OrdinalIgnoreCase).ThenBy(song => song.folderPath, StringComparer.Ordinal).ToList();
		SectionNames = songEntries.Select(song => GetSectionName(song, sort)).Distinct().ToArray();
		CurrentSectionIndex = 0;
		BuildFolders(sort == PlaylistSort);
		ApplyFilters();
	}

	private static int CurrentSort
	{
		get
		{
			int sort = GlobalVariables.Instance != null && GlobalVariables.Instance.SortFilter != null ? GlobalVariables.Instance.SortFilter.CurrentValue : 0;
			return sort < 0 || sort >= SortNames.Length ? 0 : sort;
		}
	}

	/// <summary>
	/// The heading of the current sort that a song is listed under.
	/// </summary>
	public static string SectionOf(SongEntry song)
	{
		return GetSectionName(song, CurrentSort);
	}

	private static void ApplyFilters()
	{
		foreach (SongEntry song in songEntries)
		{
			bool listed = localLibraryEnabled || song.isAvailableOnline;
			if (listed && activeFilters.Count > 0)
			{
				listed = filters.Any(filter => activeFilters.Contains(filter.Name) && filter.Predicate(song));
			}
			song.filtered = !listed;
		}
	}

	/// <summary>
	/// In the playlist order each folder (the song's playlist, else the folder holding it) has a
	/// header row followed by its songs; startIndex is the header's row.
	/// </summary>
	private static void BuildFolders(bool byPlaylist)
	{
		Folders = new List<SongFolder>();
		if (!byPlaylist)
		{
			return;
		}
		SongFolder folder = null;
		int row = 0;
		foreach (SongEntry song in songEntries)
		{
			string path = GetPlaylistPath(song);
			if (folder == null || folder.FolderPath != path)
			{
				if (folder != null)
				{
					row += 1 + folder.Songs.Count;
				}
				folder = new SongFolder(path);
				folder.startIndex = row;
				Folders.Add(folder);
			}
			folder.Songs.Add(song);
		}
		foreach (SongFolder each in Folders)
		{
			each.TrimFolderPath();
		}
	}

	private static string GetPlaylistPath(SongEntry song)
	{
		if (song.Playlist.Value.Length > 0)
		{
			return song.Playlist.Value;
		}
		return Path.GetDirectoryName(song.folderPath) ?? string.Empty;
	}

	private static string GetSortKey(SongEntry song, int sort)
	{
		switch (sort)
		{
			case 1:
				return song.Artist.Value;
			case 2:
				return song.Album.Value;
			case 3:
				return song.Genre.Value;
			case 4:
				return song.Year.Value;
			case 5:
				return song.Charter.Value;
			case PlaylistSort:
				return GetPlaylistPath(song);
			case 7:
				return song.songLength.ToString("D10");
			default:
				return song.Name.Value;
		}
	}

	/// <summary>
	/// The heading a song is listed under: the first letter of the name, the minutes of the length,
	/// the folder's name as the folder list shows it, or the sorted field itself.
	/// </summary>
	private static string GetSectionName(SongEntry song, int sort)
	{
		switch (sort)
		{
			case 0:
				string name = StringUtils.StripTags(song.Name.Value, false).Trim();
				return name.Length > 0 && char.IsLetter(name[0]) ? char.ToUpperInvariant(name[0]).ToString() : "#";
			case 7:
				return (song.songLength / 60000) + ":00";
			case PlaylistSort:
				SongFolder folder = new SongFolder(GetPlaylistPath(song));
				folder.TrimFolderPath();
				return folder.FolderPath;
			default:
				string key = GetSortKey(song, sort);
				return key.Length > 0 ? key : "?";
		}
	}

	/// <summary>
	/// Reads the score file: a format number, then the scores of each song that has any.
	/// </summary>
	public static void LoadScores()
	{
		storedScores = new Dictionary<SongHash, SongScores>();
		if (!File.Exists(ScoresPath))
		{
			return;
		}
		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(ScoresPath)))
			{
				bool current = reader.BaseStream.Length >= 4 && reader.ReadInt32() == CurrentScoreFormat;
				if (!current)
				{
					reader.BaseStream.Position = 0;
				}
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					SongScores scores = new SongScores();
					byte count = current ? scores.ReadBinary(reader) : scores.ReadLegacy(reader);
					if (count > 0)
					{
						storedScores[scores.Hash] = scores;
					}
				}
			}
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
	}

	/// <summary>
	/// Writes the scores of every song (songs no longer in the library keep theirs).
	/// </summary>
	public static void SaveScores()
	{
		foreach (SongEntry song in songEntries)
		{
			if (song.scores != null && song.scores.HasScores)
			{
				song.scores.Hash = song.checksum;
				storedScores[song.checksum] = song.scores;
			}
		}
		Directory.CreateDirectory(Path.GetDirectoryName(ScoresPath));
		using (BinaryWriter writer = new BinaryWriter(File.Create(ScoresPath)))
		{
			writer.Write(CurrentScoreFormat);
			foreach (SongScores scores in storedScores.Values)
			{
				scores.WriteBinary(writer);
			}
		}
	}
}
