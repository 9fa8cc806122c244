/*
 * Holds one song's chart options and fills them from one of three sources: the song's .ini file,
 * an archive catalog for encrypted entries, or archived metadata. ResetData restores the defaults.
 * Only the ArchivedSongMetaData overload sets IsLoaded to true.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Networking;

public class ChartSettings
{
	public bool EighthnoteHopo;
	public int MultiplierNote;
	public int HopoFrequency;
	public int Delay;
	public int VideoStartTime;
	public double Speed;
	public bool EndEvents;
	public bool IsLoaded;

	//Loads song metadata from the .ini file
	public void LoadData(SongEntry song)
	{
		if (song.isEnc)
		{
			// Encrypted songs skip the .ini file entirely and take their values from the catalog.
			LoadEncryptedData(song.songEnc.Catalog);
		}
		else
		{
			INIParser ini = new INIParser();
			ini.Open(song.iniPath);

			// Clamped to 0..65535, so -5 becomes 0 and 70000 becomes 65535.
			HopoFrequency = Mathf.Clamp(ini.ReadValue("song", "hopo_frequency", 0), 0, 65535);
			EighthnoteHopo = ini.ReadValue("song", "eighthnote_hopo", false);
			MultiplierNote = ini.ReadValue("song", "multiplier_note", 0);
			Delay = ini.ReadValue("song", "delay", 0);
			VideoStartTime = ini.ReadValue("song", "video_start_time", 0);
			EndEvents = ini.ReadValue("song", "end_events", true);

			// Speed is not read here, so it keeps whatever value it had before.
			ini.Close();
		}
	}

	//Default values
	public void ResetData()
	{
		EighthnoteHopo = false;
		MultiplierNote = 0;
		HopoFrequency = 0;
		Delay = 0;
		VideoStartTime = 0;
		Speed = 0;
		IsLoaded = false;
		EndEvents = true;
	}

	//Load encrypted data
	public void LoadEncryptedData(ArchiveCatalog a)
	{
		// Every field except Speed is set to its default. IsLoaded is left unchanged.
		Delay = 0;
		HopoFrequency = 0;
		EighthnoteHopo = false;
		Speed = a.Speed;
		MultiplierNote = 0;
		VideoStartTime = 0;
		EndEvents = true;
	} 

	public void LoadData(ArchivedSongMetaData a)
	{
		EighthnoteHopo = a.EighthNoteHopo;
		MultiplierNote = a.MultiplierNote;
		HopoFrequency = a.HopoFrequency;
		Delay = a.Delay;
		VideoStartTime = a.VideoStartTime; 
		Speed = a.Speed;
		EndEvents = a.EndEvents;
		IsLoaded = true;
	}
}
