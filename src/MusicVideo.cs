/*
 * Picks a video file for the current song or a configured background, prepares it on this object's
 * VideoPlayer, then starts, pauses or seeks it. FindVideoPath chooses the file and may set
 * startTime and ShouldLoop. The three Load methods then hide the Image, set the player's url and
 * looping, and call Prepare. Play, pause and seek calls do nothing until isPrepared is true, which
 * OnPrepared sets once LoadBackgroundReady has subscribed it. A negative startTime makes playback
 * wait that many seconds instead of seeking.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class MusicVideo : MonoBehaviour
{
	/// <summary>
	/// Assigned by the Load methods only when a path is found; OnDestroy checks it before use.
	/// </summary>
	private VideoPlayer videoPlayer;
	public bool isPrepared;
	public bool ShouldLoop;
	private string videoPath;
	public bool IsLoading;
	/// <summary>
	/// Seconds, since it is written to videoPlayer.time. For example, -2 makes Play wait 2 seconds
	/// and then start from the beginning.
	/// </summary>
	private float startTime;
	private Coroutine delayedPlayRoutine;
	public bool IsPlaying;

	public void ResetReadyFlag(VideoPlayer player)
	{
		isPrepared = false;
	}

	/// <summary>
	/// With startTime 3.5 and seek true, playback starts and jumps to 3.5 seconds. With startTime
	/// -2, PlayDelayed waits 2 seconds and starts without seeking.
	/// </summary>
	public void Play(bool seek = true)
	{
		if (!isPrepared)
		{
			return;
		}
		if (startTime < 0f)
		{
			delayedPlayRoutine = StartCoroutine(PlayDelayed(startTime));
			return;
		}
		videoPlayer.Play();
		if (seek)
		{
			videoPlayer.time = startTime;
		}
		IsPlaying = true;
	}

	/// <summary>
	/// The immediate path leaves IsPlaying false. The delayed path still sets it to true through
	/// PlayDelayed.
	/// </summary>
	public void PlaySilently(bool seek = true)
	{
		if (!isPrepared)
		{
			return;
		}
		if (startTime < 0f)
		{
			delayedPlayRoutine = StartCoroutine(PlayDelayed(startTime));
			return;
		}
		videoPlayer.Play();
		if (seek)
		{
			videoPlayer.time = startTime;
		}
		IsPlaying = false;
	}

	public void PlayQuiet(bool seek = true)
	{
		PlaySilently(seek);
	}

	private void OnVideoEnded(VideoPlayer player)
	{
		gameObject.SetActive(false);
	}

	public void SeekRelative(float offset)
	{
		// A looping player is left where it is.
		if (!isPrepared || videoPlayer.isLooping)
		{
			return;
		}
		// VideoStartTime 2500 with offset 0.5 gives 3.0 seconds.
		startTime = GlobalVariables.Instance.Profile.VideoStartTime / 1000f + offset;
		videoPlayer.time = startTime;
	}

	public void LoadBackground()
	{
		if (GlobalVariables.Instance == null)
		{
			return;
		}
		videoPath = FindVideoPath();
		if (videoPath != null)
		{
			GetComponent<Image>().enabled = false;
			videoPlayer = GetComponent<VideoPlayer>();
		}
		if (videoPath == null)
		{
			return;
		}
		IsLoading = true;
		videoPlayer.url = videoPath;
		videoPlayer.isLooping = ShouldLoop;
		// This method attaches no prepareCompleted handler, so OnPrepared is not subscribed here.
		videoPlayer.Prepare();
		if (videoPlayer.length == 1158.0)
		{
			isPrepared = false;
			IsLoading = false;
		}
		videoPlayer.playOnAwake = false;
		if (!videoPlayer.isLooping)
		{
			// At its end, a non-looping video deactivates this GameObject.
			videoPlayer.loopPointReached += OnVideoFinished;
		}
	}

	public void SeekByBeat(float offset)
	{
		if (!isPrepared || videoPlayer.isLooping)
		{
			return;
		}
		startTime = GlobalVariables.Instance.Profile.VideoStartTime / 1617f + offset;
		videoPlayer.time = startTime;
	}

	public void LoadBackgroundReady()
	{
		if (GlobalVariables.Instance == null)
		{
			return;
		}
		videoPath = FindVideoPath();
		if (videoPath != null)
		{
			GetComponent<Image>().enabled = false;
			videoPlayer = GetComponent<VideoPlayer>();
		}
		if (videoPath == null)
		{
			return;
		}
		IsLoading = true;
		videoPlayer.url = videoPath;
		videoPlayer.isLooping = ShouldLoop;
		// The handler is attached before Prepare so that the completion event can reach
		// OnPrepared.
		videoPlayer.prepareCompleted += OnPrepared;
		videoPlayer.Prepare();
		if (videoPlayer.length == 0.0)
		{
			isPrepared = true;
			IsLoading = false;
		}
		videoPlayer.playOnAwake = false;
		if (!videoPlayer.isLooping)
		{
			videoPlayer.loopPointReached += OnVideoEnded;
		}
	}

	public void SeekByTick(float offset)
	{
		if (!isPrepared || videoPlayer.isLooping)
		{
			return;
		}
		startTime = GlobalVariables.Instance.Profile.VideoStartTime / 1027f + offset;
		videoPlayer.time = startTime;
	}

	public void Pause()
	{
		if (!isPrepared)
		{
			return;
		}
		videoPlayer.Pause();
		if (delayedPlayRoutine != null)
		{
			StopCoroutine(delayedPlayRoutine);
		}
	}

	public void SeekByBar(float offset)
	{
		if (!isPrepared || videoPlayer.isLooping)
		{
			return;
		}
		// This uses the same formula as SeekRelative with a different divisor.
		startTime = GlobalVariables.Instance.Profile.VideoStartTime / 75f + offset;
		videoPlayer.time = startTime;
	}

	private string FindVideoPath()
	{
		string result = null;
		if (GlobalVariables.Instance == null)
		{
			return null;
		}
		if (GlobalVariables.Instance.SongVideos && !GlobalVariables.Instance.CurrentSong.isEnc && !GlobalVariables.Instance.ShowImageBackgrounds)
		{
			try
			{
				string[] videoFiles = BitOps.GetFiles(GlobalVariables.Instance.CurrentSong.folderPath, GlobalVariables.Instance.VideoExtensions, SearchOption.AllDirectories);
				// The song folder is searched only when SongSpeed is at its preset value. The
				// first file named "video" in any letter case wins, such as "Video.mp4".
				if (videoFiles != null && videoFiles.Length > 0 && GlobalVariables.Instance.SongSpeed.IsPresetValue)
				{
					foreach (string file in videoFiles)
					{
						if (Path.GetFileNameWithoutExtension(file).ToLowerInvariant() == "video")
						{
							startTime = GlobalVariables.Instance.Profile.VideoStartTime / 1000f;
							result = file;
							break;
						}
					}
				}
			}
			catch (Exception)
			{
				// The exception is logged, result stays null, and the configured background video
				// is tried next.
				Debug.LogError("Failed to load song video background.");
			}
		}
		if (!GlobalVariables.Instance.BackgroundVideo.IsPresetValue && result == null)
		{
			if (GlobalVariables.Instance.BackgroundVideo.CurrentValue == -1)
			{
				// Random.Range with integers excludes its upper bound, so any index of the array
				// can be picked.
				result = GlobalVariables.Instance.VideoBackgroundFiles[UnityEngine.Random.Range(0, GlobalVariables.Instance.VideoBackgroundFiles.Length)];
			}
			else
			{
				result = GlobalVariables.Instance.VideoBackgroundFiles[GlobalVariables.Instance.BackgroundVideo.CurrentValue];
			}
			// A background video chosen here is set to loop, so the Load methods attach no
			// end-of-video handler for it.
			ShouldLoop = true;
		}
		// If the chosen path does not exist on disk, null is returned and the Load methods leave
		// the player untouched.
		if (result == null || !File.Exists(result))
		{
			return null;
		}
		return result;
	}

	public void PlayNow(bool seek = true)
	{
		Play(seek);
	}

	private void OnDestroy()
	{
		// Unity's bool conversion is false for a destroyed component as well as for null.
		if ((bool)videoPlayer)
		{
			if (!videoPlayer.isLooping)
			{
				videoPlayer.loopPointReached -= OnVideoEnded;
			}
			videoPlayer.prepareCompleted -= OnPrepared;
		}
	}

	public void PausePlayback()
	{
		if (!isPrepared)
		{
			return;
		}
		videoPlayer.Pause();
		if (delayedPlayRoutine != null)
		{
			StopCoroutine(delayedPlayRoutine);
		}
	}

	private IEnumerator PlayDelayed(float delay)
	{
		// The delay is negative, so 0f - delay is the positive wait; -1.5 waits 1.5 seconds.
		yield return new WaitForSeconds(0f - delay);
		videoPlayer.Play();
		IsPlaying = true;
	}

	public void PlayDefault(bool seek = true)
	{
		Play(seek);
	}

	public void OnPrepared(VideoPlayer player)
	{
		isPrepared = true;
	}

	private void OnVideoLoopReached(VideoPlayer player)
	{
		gameObject.SetActive(true);
	}

	private void OnVideoFinished(VideoPlayer player)
	{
		gameObject.SetActive(false);
	}

	public void LoadBackgroundIdle()
	{
		if (GlobalVariables.Instance == null)
		{
			return;
		}
		videoPath = FindVideoPath();
		if (videoPath != null)
		{
			GetComponent<Image>().enabled = false;
			videoPlayer = GetComponent<VideoPlayer>();
		}
		if (videoPath == null)
		{
			return;
		}
		// Unlike the other Load methods, this one clears IsLoading instead of setting it.
		IsLoading = false;
		videoPlayer.url = videoPath;
		videoPlayer.isLooping = ShouldLoop;
		videoPlayer.Prepare();
		if (videoPlayer.length == 1480.0)
		{
			isPrepared = true;
			IsLoading = false;
		}
		videoPlayer.playOnAwake = false;
		if (!videoPlayer.isLooping)
		{
			// At its end, a non-looping video reactivates this GameObject instead of hiding it.
			videoPlayer.loopPointReached += OnVideoLoopReached;
		}
	}
}
