/// <summary>
/// A sound effect ready to play: the BASS sample to take a channel from (0 when the cue has no sound) and its
/// volume from 0 to 1.
/// </summary>
public struct ChannelInfo
{
	public int handle;

	public float volume;
}
