// Stand-in for the BASS audio library (bass and its bassopus plugin): reading the format and length of an audio
// file (WAV header; OGG Vorbis through NVorbis; Ogg Opus from its pages; MP3 through NLayer). Not the library;
// written from the game's calls.
using System;
using System.IO;
using System.Text;

internal sealed class AudioFileInfo
{
	public int Frequency;
	public int Channels;
	public double Seconds;
	public bool IsOpus;

	/// <summary>Reads the file, or the part of it from offset for length bytes (0 = to the end); null if unreadable.</summary>
	public static AudioFileInfo Read(string path, long offset, long length)
	{
		try
		{
			using (FileStream file = File.OpenRead(path))
			{
				if (offset == 0 && length == 0)
				{
					return Read(file);
				}
				file.Position = offset;
				byte[] part = new byte[length > 0 ? length : file.Length - offset];
				int read = 0;
				while (read < part.Length)
				{
					int n = file.Read(part, read, part.Length - read);
					if (n <= 0)
					{
						break;
					}
					read += n;
				}
				return Read(new MemoryStream(part, 0, read));
			}
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>Reads a file held in memory; null if unreadable.</summary>
	public static AudioFileInfo Read(byte[] data)
	{
		try
		{
			return Read(new MemoryStream(data, false));
		}
		catch (Exception)
		{
			return null;
		}
	}

	static AudioFileInfo Read(Stream stream)
	{
		byte[] head = new byte[64];
		int got = stream.Read(head, 0, head.Length);
		stream.Position = 0;
		string magic = Encoding.ASCII.GetString(head, 0, Math.Min(4, got));
		if (magic == "RIFF")
		{
			return ReadWave(stream);
		}
		if (magic == "OggS")
		{
			return Encoding.ASCII.GetString(head, 0, got).Contains("OpusHead") ? ReadOpus(stream, head) : ReadVorbis(stream);
		}
		if (magic.StartsWith("ID3") || (got > 1 && head[0] == 0xFF && (head[1] & 0xE0) == 0xE0))
		{
			NLayer.MpegFile mpeg = new NLayer.MpegFile(stream);
			return mpeg.SampleRate > 0 ? new AudioFileInfo { Frequency = mpeg.SampleRate, Channels = mpeg.Channels, Seconds = mpeg.Duration.TotalSeconds } : null;
		}
		return null;
	}

	static AudioFileInfo ReadWave(Stream stream)
	{
		BinaryReader reader = new BinaryReader(stream);
		reader.ReadBytes(8);
		if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
		{
			return null;
		}
		AudioFileInfo info = null;
		int blockAlign = 0;
		while (stream.Position + 8 <= stream.Length)
		{
			string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
			long size = reader.ReadUInt32();
			long next = stream.Position + size + (size & 1);
			if (id == "fmt ")
			{
				reader.ReadUInt16();
				info = new AudioFileInfo { Channels = reader.ReadUInt16(), Frequency = (int)reader.ReadUInt32() };
				reader.ReadUInt32();
				blockAlign = reader.ReadUInt16();
			}
			else if (id == "data")
			{
				if (info == null || blockAlign == 0 || info.Frequency == 0)
				{
					return null;
				}
				long bytes = Math.Min(size, stream.Length - stream.Position);
				info.Seconds = bytes / blockAlign / (double)info.Frequency;
				return info;
			}
			stream.Position = next;
		}
		return null;
	}

	static AudioFileInfo ReadVorbis(Stream stream)
	{
		using (NVorbis.VorbisReader vorbis = new NVorbis.VorbisReader(stream, false))
		{
			return new AudioFileInfo { Frequency = vorbis.SampleRate, Channels = vorbis.Channels, Seconds = vorbis.TotalTime.TotalSeconds };
		}
	}

	/// <summary>Opus always decodes at 48 kHz; the length is the last page's granule position less the pre-skip.</summary>
	static AudioFileInfo ReadOpus(Stream stream, byte[] head)
	{
		int at = Encoding.ASCII.GetString(head).IndexOf("OpusHead", StringComparison.Ordinal);
		if (at < 0 || at + 12 > head.Length)
		{
			return null;
		}
		int channels = head[at + 9];
		int preSkip = head[at + 10] | (head[at + 11] << 8);
		int tail = (int)Math.Min(stream.Length, 65536 + 27 + 255 * 255);
		byte[] end = new byte[tail];
		stream.Position = stream.Length - tail;
		int read = 0;
		while (read < tail)
		{
			int n = stream.Read(end, read, tail - read);
			if (n <= 0)
			{
				break;
			}
			read += n;
		}
		for (int i = read - 27; i >= 0; i--)
		{
			if (end[i] == 'O' && end[i + 1] == 'g' && end[i + 2] == 'g' && end[i + 3] == 'S')
			{
				long granule = BitConverter.ToInt64(end, i + 6);
				return new AudioFileInfo { Frequency = 48000, Channels = channels, Seconds = Math.Max(0, granule - preSkip) / 48000d, IsOpus = true };
			}
		}
		return null;
	}
}
