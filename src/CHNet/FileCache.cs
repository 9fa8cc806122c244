using System.IO;

/// <summary>
/// A folder for files a session fetches; it is made when first used.
/// </summary>
public class FileCache
{
	public readonly string Folder;

	public FileCache(string folder)
	{
		Folder = folder;
	}

	public bool Prepare()
	{
		try
		{
			Directory.CreateDirectory(Folder);
			return true;
		}
		catch (IOException)
		{
			return false;
		}
	}
}
