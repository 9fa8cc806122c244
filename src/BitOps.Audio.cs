using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static partial class BitOps
{
	private static readonly char[] ReservedFileNameChars = "<>:\"/\\|?*".ToCharArray();

	/// <summary>
	/// The game's own folder (the one holding the data folder), where the audio plugins are looked for.
	/// </summary>
	public static string GetBasePath()
	{
		return Directory.GetParent(Application.dataPath).FullName;
	}

	/// <summary>
	/// The first existing file named basePath plus one of the extensions, or null. preferred is the index of the
	/// extension to try first (-1 keeps the list order). Where the exact name does not exist, a file whose name
	/// differs only in letter case is taken (guitar.ogg and Guitar.OGG are the same stem).
	/// </summary>
	public static string FindFileWithExtension(string basePath, string[] extensions, int preferred)
	{
		string[] order = preferred >= 0 && preferred < extensions.Length
			? new[] { extensions[preferred] }.Concat(extensions.Where((e, i) => i != preferred)).ToArray()
			: extensions;
		foreach (string extension in order)
		{
			if (File.Exists(basePath + extension))
			{
				return basePath + extension;
			}
		}
		string folder = Path.GetDirectoryName(basePath);
		if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
		{
			return null;
		}
		string[] files = Directory.GetFiles(folder);
		foreach (string extension in order)
		{
			string wanted = Path.GetFileName(basePath) + extension;
			string match = files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), wanted, StringComparison.OrdinalIgnoreCase));
			if (match != null)
			{
				return match;
			}
		}
		return null;
	}

	/// <summary>
	/// The set bits of the mask, each as a mask of its own: the same walk as GetSetBits.
	/// </summary>
	public static MaskEnumerable SetBits(ushort mask)
	{
		return GetSetBits(mask);
	}

	/// <summary>
	/// The name made safe as a file name on every system: characters that Windows or Unix refuse in file names
	/// become '_'. An empty name becomes "_".
	/// </summary>
	public static string GetFileName(string name)
	{
		StringBuilder builder = new StringBuilder(name ?? "");
		for (int i = 0; i < builder.Length; i++)
		{
			if (builder[i] < ' ' || Array.IndexOf(ReservedFileNameChars, builder[i]) >= 0)
			{
				builder[i] = '_';
			}
		}
		string result = builder.ToString().TrimEnd(' ', '.');
		return result.Length == 0 ? "_" : result;
	}
}
