using System.IO;

/// <summary>
/// Reads whole files for the chart loader.
/// </summary>
public static class FileReader
{
	public static byte[] ReadAllBytes(string path)
	{
		return File.ReadAllBytes(path);
	}
}
