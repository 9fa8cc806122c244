/*
 * Drives all game audio through the BASS native library from one persistent Unity object.
 * InitAudio configures and starts BASS and sizes the per-stem arrays to StemNames. LoadSong or
 * LoadSongStems then fills streams and attaches each stream to one mixer, which is either plain or
 * wrapped in a tempo stream. Playback time is the mixer position plus _positionOffset: pause and
 * seek reset the mixer to zero and store the song time in the offset. Pitch-shift effects,
 * mute-on-miss volumes and a fade-out end sync work on the same stem indices. StopPlayback frees
 * BASS itself, so LoadPlugins must run again before any further audio.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using StrikeCore;

public class BassAudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys itself, so every call through Instance
    /// reaches that first object.
    /// </summary>
    public static BassAudioManager Instance;

    /// <summary>
    /// Indexed like StemNames; a slot is null when no audio was loaded for that stem.
    /// </summary>
    private StemStream[] streams;
    /// <summary>
    /// Pitch-shift effect handle for each stem index, 0 when that stem has no effect.
    /// </summary>
    private int[] fxHandles;
    /// <summary>
    /// Instrument (cast to int) whose effect was last built on each stem, or -1. A soft RemoveAllFx
    /// keeps these values so that ClearAllFx can rebuild the effects later.
    /// </summary>
    private int[] fxAssigned;

    [HideInInspector] public bool isLoaded;
    private bool _songEnded;
    public bool isInitialized;
    [HideInInspector] public SongEntry currentSong;
    [HideInInspector] public bool isPlaying;
    private bool _isPaused;
    private bool _isFadingOut;
    public bool isAudioStarted;

    /// <summary>
    /// Length in seconds of the longest loaded stream; songSeconds copies it and is the upper bound
    /// that SeekPlaybackClamped accepts.
    /// </summary>
    [HideInInspector] public double maxStemSeconds;
    [HideInInspector] public double songSeconds;
    [HideInInspector] public float volumeLevel;

    private int _longestStreamHandle;
    /// <summary>
    /// Output handle that is played. With tempo it is the tempo stream, and the stems are attached
    /// to its source mixer instead.
    /// </summary>
    private int _mixerHandle;
    /// <summary>
    /// Stays 0 until UpdateFftSettings first runs. GetFxLatencyBytes also uses it as the effect
    /// delay in samples.
    /// </summary>
    private int _fftSize;
    private int _oversampling;

    private bool _fxDisabled;
    private bool _isEncrypted;
    private bool _endSyncRegistered;
    private bool _useTempo;

    /// <summary>
    /// Song time in seconds at the point where the mixer position was last reset to 0.
    /// </summary>
    private double _positionOffset;

    private int _defaultFftSize = 2048;
    private int _defaultOversampling = 32;

    /// <summary>
    /// Maps a channel handle to the pointer of a GCHandle that pins a CallbackContext. Each entry
    /// is freed either when the end sync fires or in ReleaseStems.
    /// </summary>
    private Dictionary<int, IntPtr> _syncHandles = new Dictionary<int, IntPtr>();
    private List<int> _pluginHandles = new List<int>();
    private FftParameters _pitchShiftParams = new FftParameters();

    /// <summary>
    /// The order fixes the stem indices used by every method: bass 1, rhythm 2, vocals 3–5, drums
    /// 6–10, keys 11, song 12, crowd 13 (the last slot, which load counting leaves out).
    /// </summary>
    public static string[] StemNames =
    {
        "guitar", "bass", "rhythm", "vocals", "vocals_1", "vocals_2", "drums", "drums_1", "drums_2", "drums_3",
        "drums_4", "keys", "song", "crowd"
    };

    public static string[] AudioExtensions = new string[]
    {
        ".ogg",
        ".mp3",
        ".wav",
        ".opus",
    };
    private static string[] PluginNames = { "bassopus" };

    /// <summary>
    /// Set only by LoadSongStems, when more than one non-crowd stem loaded; mute-on-miss volume
    /// changes are skipped while it is false.
    /// </summary>
    public bool HasAudio { get; private set; }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        LoadPlugins();
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Frees BASS before each song's songEnc is disposed, then forces a collection.
    /// </summary>
    private void OnApplicationQuit()
    {
        StopPlayback();

        foreach (SongEntry song in SongLibrary.songEntries)
        {
            song.songEnc?.Dispose();
            song.songEnc = null;
        }
        GC.Collect();
    }

    /// <summary>
    /// Runs only when settings are initialized, pause-on-focus-lost is on and audio has started.
    /// Resuming skips reapplying volumes, so any fade or mute level set on the stems carries over.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (GlobalVariables.Instance.Initialized && (bool)GlobalVariables.Instance.PauseOnFocusLost && isAudioStarted)
        {
            if (focus)
            {
                StartPlayback(false);
                return;
            }

            PausePlayback();
        }
    }

    /// <summary>
    /// Each plugin handle is kept so that StopPlayback can free it. Plugins load before InitAudio
    /// runs, so BASS is started after they are in place.
    /// </summary>
    public void LoadPlugins()
    {
        string basePath = BitOps.GetBasePath();
        foreach (string plugin in PluginNames)
        {
            int pluginHandle = BassNative.PluginLoad(Path.Combine(basePath, plugin));
            _pluginHandles.Add(pluginHandle);
        }

        InitAudio((OutputDevice)((NumericGameSetting<int>)GlobalVariables.Instance.AudioDevice).CurrentValue);
    }

    /// <summary>
    /// Configuration is written before Init. The 48000 Hz output rate matches the mixer rate in
    /// CreateMixer. If Init fails, the error is logged and isInitialized stays false, but the
    /// arrays are still allocated.
    /// </summary>
    public void InitAudio(OutputDevice device = OutputDevice.Default)
    {
        Debug.Log(string.Format("Bass: {0} BassFx: {1} BassMix: {2}", BassNative.GetVersion(), BassFxNative.GetVersion(), BassMixNative.GetVersion()));
        BassNative.Configure(BassConfig.IncludeDefaultDevice, true);
        BassNative.Configure(BassConfig.FloatDSP, true);
        BassNative.Configure(BassConfig.AsyncFileBuffer, 10000000);
        BassNative.Configure(BassConfig.UpdateThreads, 2);

        // The device buffer is set before Init and the playback buffer after it
        // (ApplyPlaybackBuffer below).
        ApplyDeviceBuffer();

        Debug.Log(MapDriverIndex(((NumericGameSetting<int>)GlobalVariables.Instance.AudioBackend).CurrentValue));
        // The backend enum value from MapDriverIndex is OR'd into the init flags next to Latency.
        if (!BassNative.Init((int)device, 48000,
                InitFlags.Latency | (InitFlags)MapDriverIndex(((NumericGameSetting<int>)GlobalVariables.Instance.AudioBackend).CurrentValue), IntPtr.Zero, IntPtr.Zero))
        {
            Debug.Log(BassNative.GetLastError());
        }
        else
        {
            isInitialized = true;
        }

        ApplyPlaybackBuffer();

        // Each call replaces the fx and stream arrays. Every fxAssigned slot starts at -1, meaning
        // no effect owner.
        fxHandles = new int[StemNames.Length];
        fxAssigned = new int[StemNames.Length];

        for (var i = 0; i < fxAssigned.Length; i++)
        {
            fxAssigned[i] = -1;
        }

        streams = new StemStream[StemNames.Length];
        ChannelController.Initialize();
        ApplySampleVolume();

        // -1 means full percent, giving master setting × 100.
        SetMasterVolume(-1);
    }

    private void ApplySampleVolume()
    {
        BassNative.Configure(BassConfig.GlobalSampleVolume, 10000);
    }

    /// <summary>
    /// LatencyMode 0, 1 and 2 step from the smallest buffers to the largest; for example mode 1
    /// sets buffer 20 and period 20. Any other value leaves the current configuration unchanged.
    /// </summary>
    public void ApplyDeviceBuffer()
    {
        switch (((NumericGameSetting<int>)GlobalVariables.Instance.LatencyMode).CurrentValue)
        {
            case 0:
                BassNative.SetDeviceBufferLength(10);
                BassNative.Configure(BassConfig.DevicePeriod, 5);
                return;
            case 1:
                BassNative.SetDeviceBufferLength(20);
                BassNative.Configure(BassConfig.DevicePeriod, 20);
                return;
            case 2:
                BassNative.SetDeviceBufferLength(50);
                BassNative.Configure(BassConfig.DevicePeriod, 25);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Uses the same LatencyMode steps as ApplyDeviceBuffer, but for the playback buffer and update
    /// period; other values change nothing.
    /// </summary>
    public void ApplyPlaybackBuffer()
    {
        switch (((NumericGameSetting<int>)GlobalVariables.Instance.LatencyMode).CurrentValue)
        {
            case 0:
                BassNative.SetPlaybackBufferLength(30);
                BassNative.SetUpdatePeriod(5);
                return;
            case 1:
                BassNative.SetPlaybackBufferLength(150);
                BassNative.SetUpdatePeriod(20);
                return;
            case 2:
                BassNative.SetPlaybackBufferLength(250);
                BassNative.SetUpdatePeriod(25);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Index 1 selects DirectSound; 0 and every unknown index fall back to WASAPI.
    /// </summary>
    public static AudioDriver MapDriverIndex(int index)
    {
        switch (index)
        {
            case 0:
                return AudioDriver.WASAPI;
            case 1:
                return AudioDriver.DirectSound;
            default:
                return AudioDriver.WASAPI;
        }
    }

    /// <summary>
    /// Rebuilds the whole audio stack: StopPlayback frees BASS and the plugins, then LoadPlugins
    /// loads them again and reinitializes.
    /// </summary>
    public void ResetAudio()
    {
        StopPlayback();
        LoadPlugins();
    }

    /// <summary>
    /// Does more than stop: it releases the stems, frees every plugin and frees BASS, leaving
    /// isInitialized false.
    /// </summary>
    public void StopPlayback()
    {
        ChannelController.StopAll();
        ReleaseStems();

        foreach (int pluginHandle in _pluginHandles)
        {
            BassNative.PluginFree(pluginHandle);
        }

        BassNative.Free();
        isInitialized = false;
    }

    /// <summary>
    /// Global stream volume is the master setting × percent, e.g. master 80 with the default gives
    /// 8000, and with 50 gives 4000.
    /// </summary>
    public void SetMasterVolume(int volumePercent = -1)
    {
        BassNative.Configure(BassConfig.GlobalStreamVolume,
            ((NumericGameSetting<int>)GlobalVariables.Instance.MasterVolume).CurrentValue * (volumePercent != -1 ? volumePercent : 100));
    }

    /// <summary>
    /// Uses each stem's own InstrumentVolumes entry at the same index, or one uniform percent/100
    /// for all stems. For encrypted songs the volume never drops below 0.325.
    /// </summary>
    public void ApplyVolume(int volumePercent = -1)
    {
        if (!isLoaded) return;

        for (int i = 0; i < streams.Length; i++)
        {
            if (streams[i] != null)
            {
                float volume = volumePercent == -1
                    ? GlobalVariables.Instance.InstrumentVolumes[i].GetFloatPercent
                    : volumePercent / 100f;
                if (GlobalVariables.Instance.CurrentSong.isEnc && volume < 0.325f)
                {
                    volume = 0.325f;
                }

                BassNative.ChannelSetAttribute(streams[i].streamHandle, ChannelAttribute.Volume, volume);
            }
        }
    }

    /// <summary>
    /// Scales a 0–1 volume by the master volume fraction; used for one-shot samples.
    /// </summary>
    public float ScaleVolume(float volume)
    {
        return GlobalVariables.Instance.MasterVolume.GetFloatPercent * volume;
    }

    private static double GetStreamLengthSeconds(int handle)
    {
        long length = BassNative.ChannelGetLength(handle, StreamFlags.Bytes);
        return BassNative.ChannelBytes2Seconds(handle, length);
    }

    /// <summary>
    /// Maps an instrument to an inclusive range of stem indices. Guitar, GuitarCoop and any value
    /// not listed keep the initial IntPoint.Zero range. None gives 99..99, which callers treat as
    /// "no stem".
    /// </summary>
    private static IntPoint GetStemRange(Chart.Instrument2 instrument)
    {
        IntPoint range = IntPoint.Zero;
        switch (instrument)
        {
            case Chart.Instrument2.Bass:
            case Chart.Instrument2.GHLBass:
                range.X = range.Y = 1;
                break;
            case Chart.Instrument2.Rhythm:
                range.X = range.Y = 2;
                break;
            case Chart.Instrument2.Vocals:
                range.X = 3;
                range.Y = 5;
                break;
            case Chart.Instrument2.Drums:
            case Chart.Instrument2.ProDrums:
                range.X = 6;
                range.Y = 10;
                break;
            case Chart.Instrument2.Keys:
                range.X = range.Y = 11;
                break;
            case Chart.Instrument2.Song:
                range.X = range.Y = 12;
                break;
            case Chart.Instrument2.Crowd:
                range.X = range.Y = 13;
                break;
            case Chart.Instrument2.None:
                range.X = range.Y = 99;
                break;
            case Chart.Instrument2.Guitar:
                break;
            case Chart.Instrument2.GuitarCoop:
                break;
        }

        return range;
    }

    /// <summary>
    /// Picks a drum stem by how many drum stems exist. With 1 it is 6. With 2, the kick lane is 7,
    /// anything else 8. With 3, kick 7, snare 8, rest 9. With 4, kick lane 7, snare lane 8, then
    /// hasKick 9, hasSnare 10, else 6. Any other count gives 6.
    /// </summary>
    public static int GetDrumStemIndex(int stemCount, bool hasKick, bool hasSnare, bool isKickLane, bool isSnareLane)
    {
        switch (stemCount)
        {
            case 1:
                return 6;
            case 2:
                if (isKickLane)
                    return 7;
                return 8;
            case 3:
                if (isKickLane)
                    return 7;
                if (isSnareLane)
                    return 8;
                return 9;
            case 4:
                if (isKickLane)
                    return 7;
                if (isSnareLane)
                    return 8;
                if (hasKick)
                    return 9;
                if (hasSnare)
                    return 10;
                return 6;
            default:
                return 6;
        }
    }

    /// <summary>
    /// Mute-on-miss entry point. Muting an instrument also resets its pitch shift to 0 semitones.
    /// For None the loop reaches index 99, which SetStemVolume rejects.
    /// </summary>
    public void SetInstrumentEnabled(Chart.Instrument2 instrument, bool setEnabled)
    {
        if (!HasAudio || !(bool)GlobalVariables.Instance.MuteOnMiss) return;

        IntPoint range = GetStemRange(instrument);

        if (range.X == -1) return;

        for (int i = range.X; i <= range.Y; i++)
        {
            SetStemVolume(i, setEnabled);
        }

        if (!setEnabled)
        {
            Instance.SetInstrumentSemitones(instrument, 0f);
        }
    }

    /// <summary>
    /// Enabled uses the stem's instrument volume and disabled uses the shared MuteVolume. The 0.325
    /// floor for encrypted songs also limits how far a miss can mute.
    /// </summary>
    public void SetStemVolume(int index, bool setEnabled)
    {
        if (!HasAudio || !(bool)GlobalVariables.Instance.MuteOnMiss) return;
        if (index == -1 || index == 99) return;

        if (streams[index] == null)
        {
            return;
        }

        int stream = streams[index].streamHandle;
        float volume = setEnabled
            ? GlobalVariables.Instance.InstrumentVolumes[index].GetFloatPercent
            : GlobalVariables.Instance.MuteVolume.GetFloatPercent;
        if (GlobalVariables.Instance.CurrentSong.isEnc && volume < 0.325f)
        {
            volume = 0.325f;
        }

        if (stream != 0)
        {
            BassNative.ChannelSetAttribute(stream, ChannelAttribute.Volume, volume);
        }
    }

    /// <summary>
    /// Counts stems in the instrument's range that have a live handle; None returns 0.
    /// </summary>
    public int CountActiveStems(Chart.Instrument2 instrument)
    {
        IntPoint range = GetStemRange(instrument);

        if (range.X == -1 || range.X == 99) return 0;

        int count = 0;
        for (int i = range.X; i <= range.Y; i++)
        {
            if (streams[i] != null && streams[i].streamHandle != 0)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Converts semitones to a pitch ratio of 2^(-s/12): 12 gives 0.5, -12 gives 2, and 0 maps to
    /// 1. Returns early when the shared ratio is already 1 and 0 is requested. Only stems that
    /// already have an effect from ClearInstrumentFx are changed, and the first stem of the range
    /// must be playing.
    /// </summary>
    public void SetInstrumentSemitones(Chart.Instrument2 instrument, float semitones)
    {
        if (_pitchShiftParams.PitchShift == 1f && semitones == 0f) return;

        IntPoint range = GetStemRange(instrument);

        if (range.X == -1 || range.X == 99) return;

        if (streams[range.X] == null)
        {
            return;
        }
        if (_fxDisabled) return;

        if (BassNative.ChannelIsActive(streams[range.X].streamHandle) != ChannelState.Playing)
        {
            return;
        }

        if (semitones == 0f)
        {
            semitones = 1f;
        }
        else
        {
            semitones = Mathf.Pow(2f, -semitones / 12f);
        }

        for (int i = range.X; i <= range.Y; i++)
        {
            int fxHandle = fxHandles[i];
            if (fxHandle != 0)
            {
                // _pitchShiftParams is shared, so the last ratio written stays in it for every
                // later FXSetParameters call.
                _pitchShiftParams.PitchShift = semitones;

                if (!BassNative.FXSetParameters(fxHandle, (FxParameterHandle)_pitchShiftParams))
                    Debug.Log(string.Format("Bass FxSetParameters pitchshift error: {0}", BassNative.GetLastError()));
            }
        }
    }

    /// <summary>
    /// Calling UpdateFftSettings(0) first sets the FFT parameters. It can also re-enable effects
    /// and call ClearAllFx, which calls back here; the recursion stops because _fxDisabled is
    /// cleared first.
    /// </summary>
    public void ClearInstrumentFx(Chart.Instrument2 instrument)
    {
        UpdateFftSettings(0f);

        IntPoint range = GetStemRange(instrument);

        if (range.X == -1 || range.X == 99) return;

        if (streams[range.X] == null)
        {
            return;
        }

        if (BassNative.ChannelIsActive(streams[range.X].streamHandle) != ChannelState.Playing)
        {
            return;
        }

        // For each stem, replaces any old effect with a new neutral pitch shift and records the
        // instrument as its owner.
        for (int i = range.X; i <= range.Y; i++)
        {
            if (streams[i] == null) continue;

            int stream = streams[i].streamHandle;
            if (stream != 0)
            {
                if (fxHandles[i] != 0) BassNative.ChannelRemoveFX(stream, fxHandles[i]);
                fxHandles[i] = BassNative.ChannelSetFX(stream, EffectType.PitchShift, 1);
                int fxHandle = fxHandles[i];
                if (fxHandle == 0)
                    Debug.Log(string.Format("Bass SetFx pitchshift error: {0}", BassNative.GetLastError()));

                _pitchShiftParams.PitchShift = 1f;
                if (!BassNative.FXSetParameters(fxHandle, (FxParameterHandle)_pitchShiftParams))
                    Debug.Log(string.Format("Bass FxSetParameters pitchshift error: {0}", BassNative.GetLastError()));

                fxAssigned[i] = (int)instrument;
                // Moves the stem ahead by the effect latency so its delayed output lines up with
                // the other stems; for example, an FFT size of 2048 at 48000 Hz is about 0.043 s.
                BassMixNative.ChannelSetPosition(stream, BassNative.ChannelSeconds2Bytes(stream, GetPlaybackPosition()) + GetFxLatencyBytes(stream), StreamFlags.Bytes);
            }
        }
    }

    /// <summary>
    /// Rebuilds effects from the recorded owners. An instrument that spans several stems is rebuilt
    /// once for each of its assigned stems.
    /// </summary>
    public void ClearAllFx()
    {
        for (int i = 0; i < fxAssigned.Length; i++)
        {
            if (fxAssigned[i] != -1)
            {
                ClearInstrumentFx((Chart.Instrument2)fxAssigned[i]);
            }
        }
    }

    /// <summary>
    /// A soft reset keeps fxAssigned so the effects can be rebuilt later; a hard reset, used on
    /// release, forgets the owners.
    /// </summary>
    private void RemoveAllFx(bool doHardReset = false)
    {
        for (int i = 0; i < fxHandles.Length; i++)
        {
            if (fxHandles[i] != 0)
            {
                ResetFx(streams[i].streamHandle, i);
                if (doHardReset) fxAssigned[i] = -1;
            }
        }
    }

    /// <summary>
    /// Moves the channel back to the current time without the latency offset, since the effect that
    /// caused the delay is removed.
    /// </summary>
    private void ResetFx(int channel, int index)
    {
        BassNative.ChannelRemoveFX(channel, fxHandles[index]);
        BassMixNative.ChannelSetPosition(channel, BassNative.ChannelSeconds2Bytes(channel, GetPlaybackPosition()), StreamFlags.Bytes);

        fxHandles[index] = 0;
    }

    /// <summary>
    /// With image backgrounds shown, a speed other than 0 removes every effect and disables new
    /// ones. Speed 0 after that re-enables the effects and rebuilds them. The FFT defaults are
    /// copied into the parameters only when the size changes, so the first call fills them in.
    /// </summary>
    private void UpdateFftSettings(float speed)
    {
        if (GlobalVariables.Instance.ShowImageBackgrounds && speed != 0f)
        {
            RemoveAllFx(false);
            _fxDisabled = true;
            return;
        }

        if (GlobalVariables.Instance.ShowImageBackgrounds && speed == 0f && _fxDisabled)
        {
            _fxDisabled = false;
            ClearAllFx();
        }

        int fftSize = _defaultFftSize;
        int oversampling = _defaultOversampling;
        if (_fftSize != fftSize)
        {
            _fftSize = fftSize;
            _oversampling = oversampling;
            _pitchShiftParams.FftSize = _fftSize;
            _pitchShiftParams.Oversampling = _oversampling;
            _pitchShiftParams.Channel = StereoPan.All;
        }
    }

    /// <summary>
    /// The effect latency is fftSize samples, turned into seconds at the channel's frequency and
    /// then into bytes.
    /// </summary>
    public long GetFxLatencyBytes(int channel)
    {
        return BassNative.ChannelSeconds2Bytes(channel, _fftSize / (double)BassNative.ChannelGetInfo(channel).GetFrequency());
    }

    /// <summary>
    /// FxFreeSource ties the source's lifetime to the tempo stream, so freeing the tempo stream
    /// releases the mixer under it too.
    /// </summary>
    private int CreateTempoStream(int source, float tempo)
    {
        int tempoStream = BassFxNative.TempoCreate(source, MixerFlags.FxFreeSource);

        BassNative.ChannelSetAttribute(tempoStream, ChannelAttribute.Tempo, tempo);
        BassNative.ChannelSetAttribute(tempoStream, ChannelAttribute.TempoPreventClick, 1f);

        return tempoStream;
    }

    /// <summary>
    /// Callers pass SongSpeed − 100, e.g. speed 120 gives tempo 20. With tempo, the mixer is
    /// created as decoding so that the tempo stream can pull from it.
    /// </summary>
    private void CreateMixer(int tempo = -1)
    {
        _mixerHandle = tempo != -1
            ? CreateTempoStream(BassMixNative.CreateMixerStream(48000, 2, MixerFlags.Decode | MixerFlags.Float), tempo)
            : BassMixNative.CreateMixerStream(48000, 2, MixerFlags.Float);
        BassNative.ChannelSetAttribute(_mixerHandle, ChannelAttribute.MixerThreads, 2f);
    }

    /// <summary>
    /// Under tempo the stems must join the source mixer, not the tempo stream that is played.
    /// </summary>
    private int GetMixerTarget()
    {
        if (!_useTempo)
        {
            return _mixerHandle;
        }

        return BassFxNative.TempoGetSource(_mixerHandle);
    }

    /// <summary>
    /// Writes the Tempo attribute of the output handle, then updates the effect state for that
    /// value.
    /// </summary>
    public void SetMixerVolume(float value)
    {
        BassNative.ChannelSetAttribute(_mixerHandle, ChannelAttribute.Tempo, value);
        UpdateFftSettings(value);
    }

    /// <summary>
    /// Loads audio for a song preview. Without a preview file it loads every stem except crowd and
    /// starts at previewStart: milliseconds divided by 1000, 20 s when it is -1, or 0 when the song
    /// is shorter than 20 s. For example, 45000 gives 45 s. A preview file instead goes alone into
    /// slot 0 behind a tempo mixer and starts at 0.
    /// </summary>
    public void LoadSong(SongEntry song)
    {
        ReleaseStems();

        string previewPath = BitOps.FindFileWithExtension(Path.Combine(song.folderPath, "preview"), AudioExtensions, -1);
        _endSyncRegistered = false;

        float startSeconds;
        if (previewPath == null)
        {
            // Tempo is used only when the speed setting is not at its preset value. The None
            // exclusion is 99..99, so it excludes nothing.
            LoadSongStems(song, !((NumericGameSetting<int>)GlobalVariables.Instance.SongSpeed).IsPresetValue,
                Chart.Instrument2.Crowd, Chart.Instrument2.None);

            startSeconds = song.previewStart;
            if (startSeconds == -1f)
            {
                startSeconds = 20f;
            }
            else
            {
                startSeconds /= 1000f;
            }

            if (maxStemSeconds < 20d)
            {
                startSeconds = 0f;
            }
        }
        else
        {
            CreateMixer(((NumericGameSetting<int>)GlobalVariables.Instance.SongSpeed).CurrentValue - 100);
            _useTempo = true;

            streams[0] = SoundLoader.CreateStream(previewPath);
            streams[0].DoLoadStreams();

            // On failure the method returns without marking anything loaded or starting playback.
            if (streams[0].streamHandle == 0)
            {
                streams[0].Dispose();
                return;
            }

            BassMixNative.MixerAddChannel(GetMixerTarget(), streams[0].streamHandle, MixerFlags.Default);
            _longestStreamHandle = streams[0].streamHandle;
            startSeconds = 0f;
            songSeconds = maxStemSeconds = GetStreamLengthSeconds(streams[0].streamHandle);
        }

        isLoaded = true;
        _songEnded = false;
        // Seeking before starting sets the stem positions and the offset; StartAllStems then fades
        // in from silence.
        SeekPlaybackClamped(startSeconds);
        StartAllStems();
    }

    /// <summary>
    /// Fills streams either from the song's decrypted StemStream list, matched by stemType, or from
    /// files named after StemNames with any supported extension. Each loaded stem joins the mixer
    /// target and may become the longest stream. A missing or failed file is skipped.
    /// </summary>
    public void LoadSongStems(SongEntry song, bool useTempo, Chart.Instrument2 exceptStem = Chart.Instrument2.None, Chart.Instrument2 exceptStemLastNote = Chart.Instrument2.None)
    {
        ReleaseStems();
        _isEncrypted = song.isEnc;
        if (!_isEncrypted && !Directory.Exists(song.folderPath))
        {
            return;
        }

        int loadedCount = 0;

        HasAudio = false;
        _songEnded = false;

        _useTempo = useTempo;

        IntPoint exceptRange = GetStemRange(exceptStem);
        IntPoint lastNoteRange = GetStemRange(exceptStemLastNote);

        CreateMixer(_useTempo ? ((NumericGameSetting<int>)GlobalVariables.Instance.SongSpeed).CurrentValue - 100 : -1);

        for (int i = 0; i < streams.Length; i++)
        {
            // A stem is loaded only if its index lies outside both exclusion ranges.
            if (i < exceptRange.X || i > exceptRange.Y)
            {
                if (i < lastNoteRange.X || i > lastNoteRange.Y)
                {
                    if (_isEncrypted)
                    {
                        foreach (StemStream stem in song.songEnc.Textures)
                        {
                            if (stem.stemType == i)
                            {
                                stem.DoLoadStreams();
                                if (stem.streamHandle != 0)
                                {
                                    streams[i] = stem;
                                }
                            }
                        }
                    }
                    else
                    {
                        string filePath = BitOps.FindFileWithExtension(
                            Path.Combine(song.folderPath, StemNames[i]), AudioExtensions, -1);

                        if (filePath == null) continue;

                        streams[i] = SoundLoader.CreateStream(filePath);

                        if (streams[i] == null) continue;
                        streams[i].DoLoadStreams();

                        if (streams[i].streamHandle == 0)
                        {
                            streams[i].Dispose();
                            streams[i] = null;
                            continue;
                        }
                    }

                    if (streams[i] != null)
                    {
                        // The crowd stem (the last index) still plays but does not count toward
                        // HasAudio.
                        if (i < StemNames.Length - 1)
                        {
                            loadedCount++;
                        }

                        double seconds = GetStreamLengthSeconds(streams[i].streamHandle);
                        if (seconds > maxStemSeconds)
                        {
                            _longestStreamHandle = streams[i].streamHandle;
                            maxStemSeconds = seconds;
                        }

                        BassMixNative.MixerAddChannel(GetMixerTarget(), streams[i].streamHandle, MixerFlags.Default);
                    }
                }
            }
        }

        // When there is no bass stem, the rhythm stem moves into slot 1, so Bass volume and effect
        // calls act on the rhythm audio. It stays attached to the mixer.
        if (streams[1] == null)
        {
            streams[1] = streams[2];
            streams[2] = null;
        }

        if (loadedCount > 1)
        {
            HasAudio = true;
        }

        isLoaded = true;
        songSeconds = maxStemSeconds;
    }

    public void ReleaseSong()
    {
        ReleaseStems();
    }

    /// <summary>
    /// Does nothing unless a song is loaded. It resets all playback flags and the offset, frees the
    /// mixer, removes effects and forgets their owners. It then stops and disposes each stem,
    /// freeing any pinned sync context keyed by that stem's handle.
    /// </summary>
    private void ReleaseStems()
    {
        if (!isLoaded) return;

        isLoaded = false;
        isAudioStarted = false;
        isPlaying = false;
        _isPaused = false;
        _songEnded = false;
        _isFadingOut = false;
        _isEncrypted = false;
        _endSyncRegistered = false;

        _positionOffset = 0d;
        songSeconds = maxStemSeconds = _longestStreamHandle = 0;

        FreeStream(_mixerHandle);
        RemoveAllFx(true);

        for (int i = 0; i < streams.Length; i++)
        {
            if (streams[i] != null)
            {
                BassNative.ChannelStop(streams[i].streamHandle);

                IntPtr gcHandle;
                if (_syncHandles.TryGetValue(streams[i].streamHandle, out gcHandle))
                {
                    GCHandle.FromIntPtr(gcHandle).Free();
                    _syncHandles.Remove(streams[i].streamHandle);
                }

                streams[i].Dispose();
                streams[i] = null;
            }
        }
    }

    private void FreeStream(int channel)
    {
        BassNative.StreamFree(channel);
    }

    /// <summary>
    /// Starts the mixer silent and slides it to PreviewVolume over 2000 ms. That slide also fires a
    /// registered slide sync, which OnEndSync ignores because the volume is not 0.
    /// </summary>
    public void StartAllStems()
    {
        if (!isLoaded) return;

        BassNative.ChannelSetAttribute(_mixerHandle, ChannelAttribute.Volume, 0f);
        BassNative.ChannelSlideAttribute(_mixerHandle, ChannelAttribute.Volume, GlobalVariables.Instance.PreviewVolume.GetFloatPercent, 2000, false);
        StartPlayback(true);
        isAudioStarted = true;
    }

    /// <summary>
    /// Does nothing once a seek has passed the end. Otherwise it plays the mixer, whose position
    /// pause and seek keep at 0 while _positionOffset carries the song time.
    /// </summary>
    public void StartPlayback(bool applyVolume = true)
    {
        if (!isLoaded || _songEnded) return;

        if (applyVolume)
        {
            SetMasterVolume(-1);
            ApplyVolume(-1);
        }

        BassNative.ChannelPlay(_mixerHandle, true);
        isPlaying = true;
        _isFadingOut = false;
        _isPaused = false;
    }

    /// <summary>
    /// Saves the song time, pauses and zeroes the mixer, then re-seeks the stems to the saved time.
    /// _isPaused is set first, so the seek does not call back into this method.
    /// </summary>
    public void PausePlayback()
    {
        if (!isLoaded || _isPaused) return;

        _positionOffset = GetPlaybackPosition();
        BassNative.ChannelPause(_mixerHandle);
        BassNative.ChannelSetPosition(_mixerHandle, 0L, StreamFlags.Bytes);
        _isPaused = true;
        isPlaying = false;
        SeekPlaybackClamped((float)_positionOffset);
    }

    /// <summary>
    /// For example, after a pause at 30 s the offset is 30 and the mixer 0; two seconds after
    /// resuming this returns 32.
    /// </summary>
    public double GetPlaybackPosition()
    {
        if (isLoaded)
        {
            long position = BassNative.ChannelGetPosition(_mixerHandle, StreamFlags.Bytes);
            return BassNative.ChannelBytes2Seconds(_mixerHandle, position) + _positionOffset;
        }

        return 0d;
    }

    /// <summary>
    /// Always leaves playback paused, so callers must call StartPlayback. A time beyond songSeconds
    /// sets _songEnded instead of seeking. Stems shorter than the target keep their current
    /// position, and stems with an effect are moved ahead by its latency.
    /// </summary>
    public void SeekPlaybackClamped(float seconds)
    {
        if (!isLoaded) return;

        if (!_isPaused) PausePlayback();
        else BassNative.ChannelSetPosition(_mixerHandle, 0L, StreamFlags.Bytes);

        if (seconds < 0f) { seconds = 0f; }
        if (seconds > songSeconds)
        {
            _songEnded = true;
            return;
        }

        _songEnded = false;
        _positionOffset = seconds;
        for (int i = 0; i < streams.Length; i++)
        {
            if (streams[i] != null)
            {
                long length = BassNative.ChannelGetLength(streams[i].streamHandle, StreamFlags.Bytes);
                long position = BassNative.ChannelSeconds2Bytes(streams[i].streamHandle, seconds);

                if (position < length)
                {
                    if (fxAssigned[i] != -1 && !_fxDisabled)
                    {
                        position += GetFxLatencyBytes(streams[i].streamHandle);
                    }
                    BassMixNative.ChannelSetPosition(streams[i].streamHandle, position, StreamFlags.Bytes);
                }
            }
        }
    }

    /// <summary>
    /// Runs only while playing and not already fading. It registers one slide sync on the mixer
    /// with a pinned context, then fades the mixer to silence over 1000 ms. If the sync cannot be
    /// set, the handle is freed but the fade still runs.
    /// </summary>
    public void RegisterEndSync(SyncCallback endCallback = null)
    {
        if (!isLoaded || !isPlaying || _isFadingOut)
        {
            return;
        }

        if (!_endSyncRegistered)
        {
            GCHandle handle = GCHandle.Alloc(new CallbackContext { Owner = this, EndCallback = endCallback });
            if (BassNative.ChannelSetSync(_mixerHandle, SyncType.Slide, 0L, new NativeSyncProc(OnEndSync), GCHandle.ToIntPtr(handle)) != 0)
            {
                _syncHandles.Add(_mixerHandle, GCHandle.ToIntPtr(handle));
                _endSyncRegistered = true;
            }
            else
            {
                handle.Free();
            }
        }

        BassNative.ChannelSlideAttribute(_mixerHandle, ChannelAttribute.Volume, 0f, 1000, false);

        _isFadingOut = true;
    }

    /// <summary>
    /// Passes OnStreamEnded so that isPlaying is cleared once the fade completes.
    /// </summary>
    public void RegisterEndSyncIfPlaying()
    {
        if (!isPlaying) return;

        RegisterEndSync(OnStreamEnded);
    }

    /// <summary>
    /// Behaves exactly like RegisterEndSyncIfPlaying.
    /// </summary>
    public void ReregisterEndSync()
    {
        if (!isPlaying) return;

        RegisterEndSync(OnStreamEnded);
    }

    private void OnStreamEnded(int syncHandle, int channel)
    {
        isPlaying = false;
    }

    /// <summary>
    /// Static, so native code can call it; the instance is reached through the pinned context. Only
    /// when data has the 2 bit set and the volume has reached 0 does it clear the flags, run the
    /// callback, remove the sync and free the pin. Any other slide leaves the registration in
    /// place.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(NativeSyncProc))]
    private static void OnEndSync(int syncHandle, int channel, int data, IntPtr user)
    {
        GCHandle handle = GCHandle.FromIntPtr(user);
        CallbackContext context = (CallbackContext)handle.Target;

        float volume;
        BassNative.ChannelGetAttribute(channel, ChannelAttribute.Volume, out volume);

        if ((data & 2) == 2 && volume == 0f)
        {
            context.Owner._isFadingOut = false;
            context.Owner.isPlaying = false;

            context.EndCallback?.Invoke(syncHandle, channel);
            BassNative.ChannelRemoveSync(channel, syncHandle);
            context.Owner._syncHandles.Remove(channel);
            handle.Free();
            context.Owner._endSyncRegistered = false;
        }
    }

    public void PlayStemAtDefaultVolume(AudioCue cue, short variant = 0)
    {
        PlayStemSimple(cue, variant, GlobalVariables.Instance.FreestyleDrumsVolume.GetFloatPercent);
    }

    public void PlayStemSimple(AudioCue cue)
    {
        PlayStemSimple(cue, (short)0, GlobalVariables.Instance.SoundsVolume.GetFloatPercent);
    }

    /// <summary>
    /// Plays a new channel taken from the cue's sample, at master × cue volume × the given volume.
    /// A cue without a sample handle is skipped.
    /// </summary>
    private void PlayStemSimple(AudioCue cue, short variant = 0, float volume = 100f)
    {
        ChannelInfo info = ChannelController.GetChannel(cue, variant);
        int sample = info.handle;
        if (sample == 0)
        {
            return;
        }

        int channel = BassNative.SampleGetChannel(sample, false);
        BassNative.ChannelSetAttribute(channel, ChannelAttribute.Volume, ScaleVolume(info.volume * volume));
        BassNative.ChannelPlay(channel, false);
    }

    /// <summary>
    /// Looks up BASS error information for the code and returns its message text.
    /// </summary>
    public string GetBassErrorMessage(int errorCode)
    {
        ErrorInfo info = default;
        BassNative.GetErrorInfo(errorCode, ref info);
        return info.GetMessage();
    }

    /// <summary>
    /// Returns the same text as GetBassErrorMessage.
    /// </summary>
    public string GetBassErrorText(int errorCode)
    {
        ErrorInfo info = default;
        BassNative.GetErrorInfo(errorCode, ref info);
        return info.GetMessage();
    }

    /// <summary>
    /// Pinned with a GCHandle and passed through the native user pointer, so the static sync
    /// callback can reach this manager and the caller's callback.
    /// </summary>
    private class CallbackContext
    {
        public BassAudioManager Owner;
        public SyncCallback EndCallback;
    }

    /// <summary>
    /// Values are OR'd into the init flags in InitAudio.
    /// </summary>
    public enum AudioDriver
    {
        WASAPI = 0,
        DirectSound = 262144,
    }

    public delegate void SyncCallback(int syncHandle, int channel);

    /// <summary>
    /// Cast to the device index passed to Init; Default is -1.
    /// </summary>
    public enum OutputDevice
    {
        Default = -1,
        NoOutput = 0,
        Device1 = 1,
        Device2 = 2,
        Device3 = 3,
        Device4 = 4,
        Device5 = 5,
        Device6 = 6,
        Device7 = 7,
        Device8 = 8,
    }
}
