using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Small helpers shared across the game: files and folders here, bit masks and positions in the other parts.
/// </summary>
public static partial class BitOps
{
	/// <summary>
	/// Creates the folder when it is missing; false when it cannot be made.
	/// </summary>
	public static bool EnsureDirectory(string directory)
	{
		try
		{
			Directory.CreateDirectory(directory);
			return true;
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			return false;
		}
	}

	/// <summary>
	/// The files under the folder whose extension is one of a '|'-separated list such as ".png|.jpg", in any case.
	/// </summary>
	public static string[] GetFiles(string directory, string extensions, SearchOption searchOption)
	{
		string[] wanted = extensions.ToLowerInvariant().Split('|');
		return Directory.GetFiles(directory, "*", searchOption).Where(f => wanted.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray();
	}

	public static bool IsCaseSensitiveFileSystem()
	{
		return !OperatingSystem.IsWindows() && !OperatingSystem.IsMacOS();
	}

	public static string GetThumbnailFolder()
	{
		return Path.Combine(Application.persistentDataPath, "thumbnails");
	}

	public static int PopCount(ushort value)
	{
		int count = 0;
		for (; value != 0; value &= (ushort)(value - 1))
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// A mask with a bit for each graphics interface on offer: the first one only.
	/// </summary>
	public static int GetAvailableGraphicsApis()
	{
		return 1;
	}
}
