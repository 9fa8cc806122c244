/*
 * Holds a folder's path and songs, plus an index range starting at startIndex whose extent depends
 * on sort direction. ReverseList flips that direction. TrimFolderPath shortens the path for
 * display unless the full-playlist setting is on.
 */
using System.Collections.Generic;
using UnityEngine;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using System.Linq;
using System.IO;

//This holds song folders
public class SongFolder
{
	private string folderPath;
	public List<SongEntry> Songs;
	public bool isDescending;
    public int startIndex;

	[System.Runtime.CompilerServices.SpecialName]
	public int get_count()
	{
		// With startIndex 10 and 4 songs, this gives 11 when descending and 14 when ascending.
		return startIndex + (isDescending ? 1 : Songs.Count);
	}

    public SongFolder(string path)
	{
        this.FolderPath = path;
		Songs = new List<SongEntry>();
	}

    public int HeadIndex
    {
        get
        {
            // With startIndex 10 and 4 songs, this gives 10 when descending and 14 when ascending.
            return startIndex + (isDescending ? 0 : Songs.Count);
        }
    }

    public void TrimFolderPath()
    {
        if (GlobalVariables.Instance.FullPlaylist)
        {
            return;
        }
        // "a/b/Rock" becomes "Rock". A path with no separator is left unchanged.
        int separatorIndex = FolderPath.LastIndexOf(Path.DirectorySeparatorChar);
        if (separatorIndex != -1)
        {
            FolderPath = FolderPath.Remove(0, separatorIndex + 1);
        }
    }

    public string FolderPath {
        get
        {
            return folderPath;
        }
        set
        {
            folderPath = value;
        }
    }
    
    public int ReverseList()
	{
		isDescending = !isDescending;
		// The sign reports the new direction: with 5 songs, it returns 5 after switching to
		// ascending and -5 after switching to descending.
		if (!isDescending) { return Songs.Count; }

		return -Songs.Count;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string get_Item(int i)
	{
		// The index i is ignored, so this returns the folder path for every i.
		return folderPath;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string get_distPath()
	{
		return folderPath;
	}
}
