using UnityEngine;
public class AudioSyncClock
{
	private float syncThreshold = 0.003f;

	private bool canResync = true;

	private float pendingCorrection;

	private float appliedCorrection;

	private double audioTime;

	private float playbackRate;

	private double songTime;

	private double inputLatency;

	private double offset;

	private double calibrationOffset;

	private float timeScale = 1f;

	private bool pastEnd = false;

	public bool HasStarted => songTime >= 0.0;

	/// <summary>
	/// The song was sent back before its start (a restart's lead-in).
	/// </summary>
	public bool isRestarting => !HasStarted;

	public float PlaybackRate
	{
		set
		{
			playbackRate = value;
		}
	}

	public double SongTime
	{
		set
		{
			songTime = value;
			pastEnd = false;
		}
	}

	public double InputTime => AdjustedTime - inputLatency;

	public double AdjustedTime => songTime + calibrationOffset;

	public double InputLatency
	{
		set
		{
			inputLatency = value;
		}
	}

	public double Offset
	{
		set
		{
			offset = value;
		}
	}

	public double CalibrationOffset
	{
		set
		{
			calibrationOffset = value;
		}
	}

	public float TimeScale
	{
		set
		{
			timeScale = value;
		}
	}

	public double DisplayTime => AdjustedTime + offset;

	public void UpdateClock()
	{
		// Audio position is divided by the playback rate to get song seconds; at 1.5x, 3 s of
		// audio is 2 s of song.
		audioTime = BassAudioManager.Instance.GetPlaybackPosition() / (double)playbackRate;
		songTime += Time.deltaTime * timeScale;
		float drift = (float)(audioTime - songTime);
		// Within the last second before the longest stem ends, syncing stops until SongTime is set
		// again, so the song clock runs on frame time alone.
		if (!pastEnd && songTime > BassAudioManager.Instance.maxStemSeconds / playbackRate - 1.0)
		{
			pastEnd = true;
		}
		if (pastEnd)
		{
			return;
		}
		// Once the applied correction has covered the pending one, the leftover carries over and a
		// new measurement is allowed.
		if (Mathf.Abs(appliedCorrection) >= Mathf.Abs(pendingCorrection))
		{
			pendingCorrection -= appliedCorrection;
			appliedCorrection = 0f;
			canResync = true;
		}
		if (audioTime > 0.0 && canResync && Mathf.Abs(drift) > syncThreshold && BassAudioManager.Instance.isPlaying && audioTime < BassAudioManager.Instance.maxStemSeconds / playbackRate - 1.0)
		{
			pendingCorrection = drift;
			canResync = false;
		}
		if (Mathf.Abs(pendingCorrection) > syncThreshold)
		{
			// The drift is spread across frames at its own size per second. For example, 0.01 s
			// pending at 60 fps adds about 0.00017 s each frame.
			float correctionStep = pendingCorrection * Time.deltaTime;
			appliedCorrection += correctionStep;
			songTime += correctionStep;
		}
		else
		{
			canResync = true;
		}
	}

	[global::System.Runtime.CompilerServices.SpecialName]
	public void SetSongTime(double time)
	{
		songTime = time;
	}
}
