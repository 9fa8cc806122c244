using System.IO;
using System.IO.MemoryMappedFiles;

/// <summary>
/// A stem read from an audio file on disk, or from a part of a memory-mapped song package.
/// </summary>
public class SoundLoader : StemStream
{
	private string filePath;

	private MemoryMappedFile mappedFile;

	private long offset;

	private long length;

	/// <summary>
	/// A stem of the file; its stream is created by DoLoadStreams.
	/// </summary>
	public static SoundLoader CreateStream(string path)
	{
		return new SoundLoader { filePath = path };
	}

	/// <summary>
	/// A stem of length bytes from offset in the mapped file. forceAlloc copies the bytes into Data at once;
	/// otherwise they are copied when Data is first needed by DoLoadStreams.
	/// </summary>
	public static SoundLoader Load(MemoryMappedFile file, long offset, long length, bool forceAlloc)
	{
		SoundLoader loader = new SoundLoader { mappedFile = file, offset = offset, length = length };
		if (forceAlloc)
		{
			loader.ReadData();
		}
		return loader;
	}

	public override void DoLoadStreams()
	{
		if (streamHandle != 0)
		{
			return;
		}
		if (filePath != null)
		{
			streamHandle = BassNative.StreamCreateFile(filePath, 0L, 0L, StreamFlags.Decode | StreamFlags.Float);
			return;
		}
		if (Data == null && mappedFile != null)
		{
			ReadData();
		}
		base.DoLoadStreams();
	}

	private void ReadData()
	{
		Data = new byte[length];
		using (MemoryMappedViewStream view = mappedFile.CreateViewStream(offset, length, MemoryMappedFileAccess.Read))
		{
			int read = 0;
			while (read < Data.Length)
			{
				int count = view.Read(Data, read, Data.Length - read);
				if (count <= 0)
				{
					throw new EndOfStreamException("The song package ends inside a stem");
				}
				read += count;
			}
		}
	}
}
