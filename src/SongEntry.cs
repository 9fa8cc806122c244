using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// One song of the library: a folder with notes.chart (or notes.mid) and song.ini (its [song] section gives the
/// metadata), or an encrypted package (songEnc), which is never read.
/// </summary>
public class SongEntry
{
	public const string ChartFileName = "notes.chart";

	public const string MidiFileName = "notes.mid";

	public const string IniFileName = "song.ini";

	public SongText Name = new SongText(string.Empty);

	public SongText Artist = new SongText(string.Empty);

	public SongText Album = new SongText(string.Empty);

	public SongText Genre = new SongText(string.Empty);

	public SongText Year = new SongText(string.Empty);

	public SongText Charter = new SongText(string.Empty);

	public SongText Playlist = new SongText(string.Empty);

	public string icon = string.Empty;

	/// <summary>
	/// Length in milliseconds.
	/// </summary>
	public int songLength;

	/// <summary>
	/// Preview start in milliseconds; -1 when song.ini gives none.
	/// </summary>
	public float previewStart = -1f;

	public string folderPath;

	public string iniPath;

	public string chartPath;

	public SongHash checksum;

	public string checksumString = string.Empty;

	public SongScores scores = new SongScores();

	public bool filtered;

	public bool isAvailableOnline;

	public bool isEnc;

	public TextureArchive songEnc;

	public bool isMIDIChart;

	public bool forceFiveLane;

	/// <summary>
	/// Reads a song folder: the metadata from song.ini and the checksum of notes.chart, else of notes.mid.
	/// </summary>
	public static SongEntry FromFolder(string folder)
	{
		SongEntry song = new SongEntry();
		song.folderPath = folder;
		song.iniPath = Path.Combine(folder, IniFileName);
		song.chartPath = Path.Combine(folder, ChartFileName);
		song.isMIDIChart = !File.Exists(song.chartPath);
		if (song.isMIDIChart)
		{
			song.chartPath = Path.Combine(folder, MidiFileName);
		}
		song.ReadIni();
		song.SetChecksum(File.ReadAllBytes(song.chartPath));
		return song;
	}

	private void ReadIni()
	{
		INIParser ini = new INIParser();
		ini.Open(iniPath);
		string folderName = Path.GetFileName(folderPath);
		string name = ini.ReadValue("song", "name", folderName);
		Name = new SongText(name.Length > 0 ? name : folderName);
		Artist = new SongText(ini.ReadValue("song", "artist", string.Empty));
		Album = new SongText(ini.ReadValue("song", "album", string.Empty));
		Genre = new SongText(ini.ReadValue("song", "genre", string.Empty));
		Year = new SongText(ini.ReadValue("song", "year", string.Empty));
		// Older song.ini files name the charter "frets".
		Charter = new SongText(ini.ReadValue("song", "charter", ini.ReadValue("song", "frets", string.Empty)));
		Playlist = new SongText(ini.ReadValue("song", "playlist", string.Empty));
		icon = ini.ReadValue("song", "icon", string.Empty);
		songLength = ini.ReadValue("song", "song_length", 0);
		previewStart = ini.ReadValue("song", "preview_start_time", -1);
		forceFiveLane = ini.ReadValue("song", "five_lane_drums", false);
		ini.Close();
	}

	public void SetChecksum(byte[] chartData)
	{
		using (MD5 md5 = MD5.Create())
		{
			checksum.SetData(md5.ComputeHash(chartData));
		}
		checksumString = checksum.ToString();
	}

	/// <summary>
	/// The chart of the song, or null when it cannot be read.
	/// </summary>
	public Chart LoadChart()
	{
		if (isEnc)
		{
			Debug.LogWarning("Encrypted song packages are not supported: " + folderPath);
			return null;
		}
		try
		{
			Chart chart = new Chart(folderPath);
			return chart.IsValid ? chart : null;
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			return null;
		}
	}

	/// <summary>
	/// The line under the title: artist, album and year, as far as they are known.
	/// </summary>
	public string GetSubtitle()
	{
		string subtitle = Artist.Value;
		if (Album.Value.Length > 0)
		{
			subtitle += (subtitle.Length > 0 ? " - " : string.Empty) + Album.Value;
		}
		if (Year.Value.Length > 0)
		{
			subtitle += (subtitle.Length > 0 ? " (" + Year.Value + ")" : Year.Value);
		}
		return subtitle;
	}
}
