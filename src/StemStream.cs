using System;

/// <summary>
/// One audio stem of a song (guitar, bass, drums_1, ...): where its data comes from and, once DoLoadStreams has run,
/// the BASS decoding stream that BassAudioManager plugs into its mixer. stemType is the stem's index in
/// BassAudioManager.StemNames.
/// </summary>
public class StemStream : IDisposable
{
	public int streamHandle;

	public int stemType;

	/// <summary>
	/// The stem's encoded file when it is held in memory (stems of a song package); null for stems read from disk.
	/// </summary>
	public byte[] Data;

	/// <summary>
	/// Creates the decoding stream when there is none yet; streamHandle stays 0 when the data cannot be read.
	/// </summary>
	public virtual void DoLoadStreams()
	{
		if (streamHandle == 0 && Data != null)
		{
			streamHandle = BassNative.StreamCreateFile(Data, 0L, 0L, StreamFlags.Decode | StreamFlags.Float);
		}
	}

	/// <summary>
	/// Frees the stream; DoLoadStreams can create it again.
	/// </summary>
	public void Dispose()
	{
		if (streamHandle != 0)
		{
			BassNative.StreamFree(streamHandle);
			streamHandle = 0;
		}
	}

	/// <summary>
	/// Frees the stream and lets go of the data as well.
	/// </summary>
	public void Release()
	{
		Dispose();
		Data = null;
	}
}
