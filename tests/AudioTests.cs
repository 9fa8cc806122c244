/*
 * Drives the audio manager against real silent stems in a temporary song folder, stepping game
 * time between calls and reading channel state back through BassNative. Each test begins with
 * StartWithSong, which waits for the library scan to finish before making the song current. Stem
 * and StemVolume reach the manager's private streams array by reflection, so renaming that field
 * breaks them.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class AudioTests
{
	/// <summary>
	/// The stem written here lasts 8 seconds while Make is given 6, so the length of 8 that the
	/// first test expects comes from the stem.
	/// </summary>
	static SongEntry StartWithSong(out string folder)
	{
		string root = TestGame.NewRoot();
		folder = TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", seconds: 6);
		TestSongs.WriteSilentWav(Path.Combine(folder, "song.wav"), 8);
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		GlobalVariables.Instance.CurrentSong = SongLibrary.Songs[0];
		return SongLibrary.Songs[0];
	}

	static int Stem(int index)
	{
		// Index 0 is the stem that the Guitar calls below act on.
		return ((StemStream[])typeof(BassAudioManager).GetField("streams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(BassAudioManager.Instance))[index].streamHandle;
	}

	static float StemVolume(int index)
	{
		BassNative.ChannelGetAttribute(Stem(index), ChannelAttribute.Volume, out float volume);
		return volume;
	}

	[Fact]
	public void StemsLoadWithTheLongestLengthAndPlayPauseAndSeek()
	{
		SongEntry song = StartWithSong(out _);
		BassAudioManager audio = BassAudioManager.Instance;
		audio.LoadSongStems(song, false);
		Assert.True(audio.HasAudio);
		Assert.Equal(8, audio.maxStemSeconds, 2);
		audio.StartPlayback();
		TestGame.Run(1);
		// With precision 1 both sides are rounded to one decimal, which allows about 0.05 s of
		// drift over the second played.
		Assert.Equal(1, audio.GetPlaybackPosition(), 1);
		audio.PausePlayback();
		double paused = audio.GetPlaybackPosition();
		TestGame.Run(1);
		// This is an exact comparison: a paused position must not move at all while time runs.
		Assert.Equal(paused, audio.GetPlaybackPosition());
		audio.SeekPlaybackClamped(5);
		Assert.Equal(5, audio.GetPlaybackPosition(), 2);
	}

	[Fact]
	public void AtAnotherSpeedThePositionRunsScaled()
	{
		SongEntry song = StartWithSong(out _);
		GlobalVariables.Instance.SongSpeed.CurrentValue = 150;
		BassAudioManager.Instance.LoadSongStems(song, true);
		BassAudioManager.Instance.StartPlayback();
		TestGame.Run(1);
		// At speed 150, one second of game time covers 1.5 seconds of song.
		Assert.Equal(1.5, BassAudioManager.Instance.GetPlaybackPosition(), 1);
	}

	[Fact]
	public void AMissMutesThePlayersStemAndAHitBringsItBack()
	{
		SongEntry song = StartWithSong(out _);
		BassAudioManager audio = BassAudioManager.Instance;
		audio.LoadSongStems(song, false);
		audio.SetInstrumentEnabled(Chart.Instrument2.Guitar, false);
		// Muted, the stem takes the mute volume setting; enabled again, it takes the first
		// instrument volume.
		Assert.Equal(GlobalVariables.Instance.MuteVolume.GetFloatPercent, StemVolume(0));
		audio.SetInstrumentEnabled(Chart.Instrument2.Guitar, true);
		Assert.Equal(GlobalVariables.Instance.InstrumentVolumes[0].GetFloatPercent, StemVolume(0));
	}

	[Fact]
	public void AFolderWithoutStemsHasNoAudio()
	{
		SongEntry song = StartWithSong(out string folder);
		foreach (string wav in Directory.GetFiles(folder, "*.wav"))
		{
			File.Delete(wav);
		}
		BassAudioManager.Instance.LoadSongStems(song, false);
		Assert.False(BassAudioManager.Instance.HasAudio);
	}

	[Fact]
	public void APreviewPausedAfterItsStartPlaysOnWhenResumed()
	{
		SongEntry song = StartWithSong(out string folder);
		// LoadSong plays the preview here. Pausing and at once resuming must carry on from one
		// second, so two seconds are reached rather than one.
		TestSongs.WriteSilentWav(Path.Combine(folder, "preview.wav"), 8);
		BassAudioManager audio = BassAudioManager.Instance;
		audio.LoadSong(song);
		TestGame.Run(1);
		audio.PausePlayback();
		audio.StartPlayback();
		TestGame.Run(1);
		Assert.Equal(2, audio.GetPlaybackPosition(), 1);
	}

	[Fact]
	public void AStemEffectSetMidSongKeepsTheStemsPlaceAndReplacesTheEarlierEffect()
	{
		SongEntry song = StartWithSong(out _);
		BassAudioManager audio = BassAudioManager.Instance;
		audio.LoadSongStems(song, false);
		audio.StartPlayback();
		TestGame.Run(2);
		audio.ClearInstrumentFx(Chart.Instrument2.Guitar);
		int stem = Stem(0);
		// Two seconds in, plus the effect's lead of one 2048-sample window at 8 kHz.
		Assert.InRange(BassNative.ChannelBytes2Seconds(stem, BassNative.ChannelGetPosition(stem, StreamFlags.Bytes)), 2.2, 2.3);
		// fxHandles is private; its first entry is the effect that the first ClearInstrumentFx
		// call set.
		int first = ((int[])typeof(BassAudioManager).GetField("fxHandles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio))[0];
		audio.ClearInstrumentFx(Chart.Instrument2.Guitar);
		// Removing that handle fails because the second call has already replaced it.
		Assert.False(BassNative.ChannelRemoveFX(stem, first));
	}
}
