/*
 * Runs one song's gameplay scene. Awake reads global settings, the background and the latency
 * values. Start waits for the profile when online, then runs LoadSong to load the audio stems,
 * profile data and chart and to spawn the players. After that it either begins playback or, with
 * ShowImageBackgrounds set, shows the results panel and leaves playback to StartSongSection. Each
 * running Update frame advances songTimer and derives songTime, displayTime, currentTick and the
 * frame's advance, then checks the end time, pause input and section index. SetPaused records the
 * stream position in pausePosition, which ResumeFromPause and ResumeAt later seek back to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;



[RequireComponent(typeof(NoteAnimator))]
public class GameManager : MonoBehaviour
{
	//Components
	NoteAnimator anim;
	[HideInInspector]
	public GlobalVariables globals;
	
	[SerializeField]
	public PracticeUI practiceUI;
	[SerializeField]
	MusicVideo musicVideo;
	[SerializeField]
	private StarProgress starProgress;
	public LyricDisplay lyricDisplay;

	/// <summary>
	/// Song time in seconds at which Update ends the song, or restarts it when ShowImageBackgrounds
	/// is set. LoadSong sets it to the stem length plus one second, and StartSongSection to the end
	/// tick's time plus one second.
	/// </summary>
	public double songEndTime;
	[HideInInspector]
	public BasePlayer[] players;
	/// <summary>
	/// Seconds subtracted from chart tick times when seeking. GetSongOffset sets it during
	/// LoadSong, and the same value becomes the clock's calibration offset.
	/// </summary>
	private float chartOffset;
	/// <summary>
	/// Song-time seconds gained since the previous frame. Every running Update zeroes it first, so
	/// a paused frame reports no motion.
	/// </summary>
	public float frameDelta;
	/// <summary>
	/// Awake sets inputLatency to VideoOffset minus AudioOffset and visualLatency to AudioOffset.
	/// LoadSong then hands visualLatency to songTimer.InputLatency and inputLatency to
	/// songTimer.Offset.
	/// </summary>
	public float inputLatency;
	public float visualLatency;
	public double songTime;
	public double displayTime;
	public double lastSongTime;
	/// <summary>
	/// Furthest song time reached so far. Update sets isAdvancing only on frames where songTime
	/// passes it, so time replayed after a rewind is not counted again.
	/// </summary>
	public double peakSongTime;
	[SerializeField]
	Image backgroundImage;
	[HideInInspector]
	public bool isPaused;

	public bool ˀˀʺʿʳʺʵʿʹʻʵ => isPaused;

	public double ʷʴʺʵʵʸʾʵʳʵʻ => displayTime;
	[HideInInspector]
	public bool isEnding;
	[SerializeField]
	private GameObject FPSText;
	public Chart Chart;
	public ScoreManager scoreManager;

	/// <summary>
	/// True only on frames that moved past peakSongTime. ConsumeSteps, GetProgressPercent and
	/// GetProgressSeconds all return zero when it is false.
	/// </summary>
	public bool isAdvancing;
	bool songLoaded, songLoadFailed;
	/// <summary>
	/// Start and UpdateMeasureTicks derive these from the chart resolution. measureTicks holds
	/// eight measures of the current time signature, progressTicks is thirty times the resolution,
	/// and tickStep is the step size ConsumeSteps counts in.
	/// </summary>
	int measureTicks, progressTicks, tickStep;
	/// <summary>
	/// Update copies currentTick into previousTick before recomputing it, so their difference is
	/// the tick advance of one frame.
	/// </summary>
	public uint currentTick;
	uint previousTick;
	public uint ticksPerQuarter;
	/// <summary>
	/// Number of sections after practiceStart that StartSongSection plays. RestartSong reuses it.
	/// </summary>
	int practiceLength;
	/// <summary>
	/// Start time of the last practice range, without the practice delay.
	/// </summary>
	public double seekTime;
	/// <summary>
	/// Practice speed offset in percent, changed in steps of 5. Update keeps it between -90 and
	/// 4900.
	/// </summary>
	float globalPitchIncrement;
	/// <summary>
	/// Zero means no loop point is set, and StartSongSection then falls back to section ticks.
	/// </summary>
	public uint loopStartTick;
	public bool isEnd;
	public uint loopEndTick;
	bool hasBots;
	/// <summary>
	/// Audio stream position captured at the end of SetPaused. It is in stream seconds, so it is
	/// divided by song speed wherever it is compared with songTime.
	/// </summary>
	double pausePosition;
	public int pauseCount;
	public uint lastStartTick;
	public uint lastEndTick;
	[HideInInspector]
	public int selectedIndex;
	[SerializeField]
	GameObject pauseMenu;
	public GameObject resultsPanel;
	/// <summary>
	/// Last ResumeMusic coroutine started. SetPaused stops it so playback cannot restart while
	/// paused.
	/// </summary>
	Coroutine musicRoutine;
	[HideInInspector]
	public bool[] playerActive;
	bool isRunning;
	[HideInInspector]
	public bool playersReady;
	[HideInInspector]
	public BasePlayer primaryPlayer;
	/// <summary>
	/// Created in Awake so that Start can call Begin on it. Update feeds it Accumulated and
	/// Refresh, and OnDestroy disposes it.
	/// </summary>
	FretMapper counter;
	int outputHueId;
	public int nextSectionIndex;
	Coroutine sectionCoroutine;
	[HideInInspector]
	public int playerCount;
	/// <summary>
	/// Both start at zero, so the first running Update always calls OnScreenResolutionUpdate.
	/// </summary>
	int lastScreenWidth, lastScreenHeight;
	public FretMapper Counter
	{
		get
		{
			return counter;
		}
		private set
		{
			counter = value;
		}
	}
	public AudioSyncClock songTimer = new AudioSyncClock();
	/// <summary>
	/// Stays -2 until StartSongSection stores the first practiced section.
	/// </summary>
	public int practiceStart = -2;
	int practiceEndSection = -1;
	/// <summary>
	/// Practice playback multiplier. Update changes it by 0.05 per button press and copies it into
	/// songTimer.TimeScale.
	/// </summary>
	float practiceSpeed = 1f;

	public Highway Highway
	{
		get
		{
			return Chart.Registry;
		}
	}

	/// <summary>
	/// True while the song replays time it already covered, for example after a rewind.
	/// </summary>
	public bool IsBehindPeak
	{
		get
		{
			return songTime < peakSongTime;
		}
	}

	/// <summary>
	/// Skips empty, disabled, entity-less and remote players, and clears both inputEnabled and
	/// canPlay. EnablePlayers restores only inputEnabled.
	/// </summary>
	public void DisablePlayers()
	{
		BasePlayer[] playerList = players;
		for (int i = 0; i < playerList.Length; i++)
		{
			BasePlayer player = playerList[i];
			if (player == null || !player.enabled || player.Slot.Entity == null || player.Slot.Entity.isRemotePlayer) continue;
			player.inputEnabled = false;
			player.canPlay = false;
		}
	}

	IEnumerator Start()
	{
		// Starts paused, so a controller disconnect or focus loss before playback does not open
		// the pause menu. ResumeMusic clears the flag.
		isPaused = true;
		ReInput.ControllerPreDisconnectEvent += OnControllerDisconnected;
		Counter.Begin();

		// When connected but not yet ready, the profile data arrives through the lobby, so the
		// coroutine waits until the profile reports it is loaded.
		if (CHNetManager.Instance.IsConnected && !CHNetManager.Instance.IsReady)
		{
			while (!GlobalVariables.Instance.Profile.IsLoaded)
				yield return null;
		}

		StartCoroutine(LoadSong());
		// Polls the two flags that LoadSong sets when it completes or fails.
		while (!songLoaded && !songLoadFailed)
			yield return null;

		// Clears the shared flag, so the wait at the top of a later Start blocks again.
		GlobalVariables.Instance.Profile.IsLoaded = false;
		if (songLoadFailed)
		{
			if (CHNetManager.Instance.IsConnected)
			{
				OnlineLobby.Instance.ResetSession();
			}
			GlobalVariables.Instance.HighContrast = true;
			FadeBehaviour.Instance.FadeOutScene("Main Menu", 1f);
			yield break;
		}

		if ((bool)GlobalVariables.Instance.DebugFps)
		{
			FPSText.SetActive(true);
		}
		anim = GetComponent<NoteAnimator>();
		// With ShowImageBackgrounds set, the results panel appears and the frame loop starts at
		// once, but audio waits for StartSongSection. Otherwise BeginPlayback runs offline, while
		// online it is left to StartMusicRoutine.
		if (GlobalVariables.Instance.ShowImageBackgrounds || musicVideo.ShouldLoop)
		{
			musicVideo.PlayNow(true);
		}
		if (GlobalVariables.Instance.ShowImageBackgrounds)
		{
			resultsPanel.SetActive(true);
			isRunning = true;
		}
		else
		{
			if (!CHNetManager.Instance.IsConnected)
			{
				StartCoroutine(BeginPlayback());
			}
			Destroy(resultsPanel);
		}
		// Integer division, so resolution 192 gives tickStep 7 and ticksPerQuarter 48. Any
		// resolution below 25 is raised to 25, which keeps tickStep at least 1.
		tickStep = Mathf.Max((int)Chart.ResolutionInt, 25) / 25;
		ticksPerQuarter = (uint)Chart.Resolution / 4u;
		progressTicks = 30 * (int)Chart.ResolutionInt;
		GlobalVariables.Instance.ApplyFrameRate(GlobalVariables.Instance.ShowImageBackgrounds);
	}

	public void OnSongFinished()
	{
		// Releases audio and restores the frame rate before totals are recalculated and the
		// EndOfSong scene fades in.
		BassAudioManager.Instance.ReleaseSong();
		GlobalVariables.Instance.ApplyFrameRate(true);
		ScoreTracker.RecalculateTotals();
		FadeBehaviour.Instance.FadeOutScene("EndOfSong", 0f);
	}

	void UpdateMeasureTicks()
	{
		// Before time zero measureTicks keeps its old value, zero at first, and GetProgressSeconds
		// returns zero while it is zero.
		if (songTime <= 0d)
		{
			return;
		}
		TimeSignatureEvent timeSignature = Chart.GetTimeSignatureAt(currentTick);
		// At resolution 192 in 4/4 this is 192*4/4*4 = 768 ticks per measure, times 8 = 6144. In
		// 6/8 it is 192*4/8*6 = 576, times 8 = 4608.
		measureTicks = (int)(Chart.ResolutionInt * 4f / timeSignature.Denominator * timeSignature.Numerator) * 8;
	}

	void OnScreenResolutionUpdate(float width, float height)
	{
		for (int i = 0; i < players.Length; i++)
		{
			BasePlayer player = players[i];
			if (player == null || !player.Slot.IsRemoteControlled)
			{
				continue;
			}
			// The screen aspect divided by 16:9. A 1920x1080 screen gives 1, a 2560x1080 screen
			// about 1.33. Only the rect height changes; x, y and width are kept.
			float viewHeight = width / height / 1.7777778f;
			Camera cam = player.transform.Find("Camera").GetComponent<Camera>();
			Rect rect = cam.rect;
			rect.height = viewHeight;
			cam.rect = rect;
		}
	}

	/// <summary>
	/// Turns a tick count into whole tickStep steps. Without roundUp the remainder stays in ticks
	/// for the caller's next call: with tickStep 7 and ticks 20 it returns 2 and leaves 6. With
	/// roundUp it returns Ceil(20/7) = 3 and sets ticks to 0.
	/// </summary>
	public int ConsumeSteps(ref int ticks, bool roundUp)
	{
		if (!isAdvancing)
		{
			return 0;
		}
		if (roundUp)
		{
			float steps = (float)ticks / tickStep;
			ticks = 0;
			return Mathf.CeilToInt(steps);
		}
		int count = 0;
		while (ticks >= tickStep)
		{
			ticks -= tickStep;
			count++;
		}
		return count;
	}

	void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		// Only pauses; a disconnect while already paused is ignored.
		if (!isPaused)
		{
			SetPaused(null);
		}
	}

	IEnumerator ResumeFromPause()
	{
		// Resumes straight at pausePosition before time zero, with ShowImageBackgrounds set, or
		// while behind the peak. It does the same when the rewind would start before the stream's
		// beginning.
		if (songTime < 0d || GlobalVariables.Instance.ShowImageBackgrounds || songTime < peakSongTime)
		{
			ResumeAt();
			yield break;
		}
		double rewind = 1.5;
		float elapsed = 0f;
		if (pausePosition - rewind < 0d)
		{
			ResumeAt();
			yield break;
		}
		// Rewinds 1.5 song seconds, which is 1.5 times the speed in stream seconds. At speed 1.5,
		// a pause at stream 60 s seeks to 57.75 s.
		pausePosition -= rewind * GlobalVariables.Instance.SongSpeed.GetFloatPercent;
		double targetTime = songTime - rewind;
		BassAudioManager.Instance.SeekPlaybackClamped((float)pausePosition);
		ChannelController.Raise(AudioCue.HighwayRewind);
		if (musicVideo.IsPlaying && !musicVideo.ShouldLoop)
		{
			musicVideo.SeekRelative((float)pausePosition);
		}
		// Animates the highway back at twice real speed, so the 1.5 s rewind takes about 0.75 s.
		// SetPaused has already set timeScale back to 1, so deltaTime advances.
		while (elapsed < rewind)
		{
			float step = Time.deltaTime * 2f;
			songTime -= step;
			displayTime -= step;
			elapsed += step;
			yield return null;
		}
		// Snaps to the exact target after the animation, then rebuilds the clock from the stream
		// position. In the example above, 57.75 / 1.5 gives song time 38.5.
		songTime = targetTime;
		songTimer.SongTime = pausePosition / GlobalVariables.Instance.SongSpeed.GetFloatPercent;
		displayTime = songTimer.DisplayTime;
		yield return ResumeMusic();
	}

	string GetPlayerPrefabPath(PlayerSlot slot)
	{
		// SpawnPlayers appends playerCount to this prefix, giving for example
		// "Prefabs/Gameplay/Players/Drums Player 2". Guitar, GHLGuitar, Drums and ProDrums have a
		// prefix; any other controller type logs an error and returns null.
		string path = "Prefabs/Gameplay/Players/";
		switch ((StrikeCore.ControllerType)slot.Entity.controllerType.CurrentValue)
		{
			case StrikeCore.ControllerType.Guitar:
				return path + "Guitar Player ";
			case StrikeCore.ControllerType.GHLGuitar:
				return path + "GHL Player ";
			case StrikeCore.ControllerType.Drums:
			case StrikeCore.ControllerType.ProDrums:
				return path + "Drums Player ";
			default:
				Debug.LogError("Unable to select player prefab!");
				return null;
		}
	}

	public List<Vector2> GetLanePoints(PlayerSlot slot)
	{
		return Chart.GetTrack(slot.Entity.Stem, slot.Entity.TrackDifficulty).LanePoints;
	}

	float GetSongOffset()
	{
		// A non-zero profile Delay, in milliseconds, replaces the negated chart offset rather than
		// adding to it. The result is then divided by speed: a 50 ms delay at speed 1.25 gives
		// -0.05 / 1.25 = -0.04.
		float offset = 0f;
		if (Chart.Offset != 0f)
		{
			offset = -Chart.Offset;
		}
		if (globals.Profile.Delay != 0)
		{
			offset = -globals.Profile.Delay / 1000f;
		}
		float speed = GlobalVariables.Instance.SongSpeed.GetFloatPercent;
		offset /= speed;
		return offset;
	}

	public void StartSongCoroutine(int startSection)
	{
		// Stops any running PlaySection loop first, so only one section loop runs at a time.
		if (sectionCoroutine != null)
		{
			StopCoroutine(sectionCoroutine);
		}
		sectionCoroutine = StartCoroutine(PlaySection(startSection));
	}

	private void OnDestroy()
	{
		// Unsubscribes from the static Rewired event, so a destroyed manager receives no more
		// disconnects. The song file is saved and the counter disposed.
		ReInput.ControllerPreDisconnectEvent -= OnControllerDisconnected;
		if (globals != null)
		{
			globals.SaveCurrentSongFile(true);
			globals.StartSaveSequence();
		}
		Counter?.Dispose();
		Counter = null;
	}

	public void EnablePlayers()
	{
		BasePlayer[] playerList = players;
		for (int i = 0; i < playerList.Length; i++)
		{
			BasePlayer player = playerList[i];
			if (player == null)
			{
				continue;
			}
			if (!player.enabled)
			{
				continue;
			}
			if (player.Slot.Entity == null)
			{
				continue;
			}
			if (!player.Slot.Entity.isRemotePlayer)
			{
				player.inputEnabled = true;
			}
		}
	}

	public void StartSongSection(int startSection, int sectionCount, bool showSections)
	{
		practiceStart = startSection;
		practiceLength = sectionCount;
		practiceEndSection = startSection + sectionCount;
		float startTime, endTime;
		// The start comes from loopStartTick, else from the chosen section. The end comes from
		// loopEndTick, else from one tick before the section after practiceEndSection, else from
		// the chart's last tick. For example, start 2 with count 3 gives practiceEndSection 5 and
		// ends at Sections[6].Tick - 1 when Sections has more than six entries.
		uint startTick = loopStartTick > 0u ? loopStartTick : Chart.Sections[startSection].Tick;
		uint endTick;
		if (loopEndTick > 0u)
		{
			endTick = loopEndTick;
		}
		else if (Chart.Sections.Count > practiceEndSection + 1 && practiceEndSection >= 0)
		{
			endTick = Chart.Sections[practiceEndSection + 1].Tick - 1u;
		}
		else
		{
			endTick = Chart.GetLastTick();
		}
		seekTime = startTime = Chart.TickToSeconds(startTick) - chartOffset;
		// The practice lead-in is scaled by practiceSpeed only when SongSpeed is at its preset.
		// The clamp keeps the start no earlier than -5 s.
		if (GlobalVariables.Instance.SongSpeed.IsPresetValue)
		{
			startTime -= GlobalVariables.Instance.PracticeDelay.GetFloatSecond * practiceSpeed;
		}
		else
		{
			startTime -= GlobalVariables.Instance.PracticeDelay.GetFloatSecond;
		}
		startTime = Mathf.Clamp(startTime, -5f, float.PositiveInfinity);
		// Resetting peakSongTime to the start makes isAdvancing true again as soon as the new
		// range plays.
		songTimer.SongTime = peakSongTime = startTime;
		endTime = Chart.TickToSeconds(endTick) + 1f;
		songEndTime = endTime;
		bool practiceSp = (bool)GlobalVariables.Instance.PracticeSp;
		ChartConverter.InstrumentChart instrumentChart = ChartConverter.BuildInstrumentChart(primaryPlayer, Chart, practiceSp);
		List<Note> sectionNotes = ChartConverter.SliceSoloNotes(instrumentChart.Notes, startTick, endTick);
		primaryPlayer.DrumRolls = instrumentChart.DrumRolls;
		primaryPlayer.DrumTrills = instrumentChart.DrumTrills;
		int noteCount = 0;
		float noteSpan = 0f;
		// An empty slice leaves primaryPlayer with an empty list, either by clearing the existing
		// one or by creating a new one. noteSpan is the time from the first sliced note to the
		// last.
		if (sectionNotes.Count > 0)
		{
			primaryPlayer.Notes = sectionNotes;
			noteCount = CountNonSlaveNotes(sectionNotes);
			Note firstNote = sectionNotes[0];
			Note lastNote = sectionNotes[sectionNotes.Count - 1];
			noteSpan = noteCount > 0 ? lastNote.Start - firstNote.Start : 0f;
		}
		else if (primaryPlayer.Notes != null)
		{
			primaryPlayer.Notes.Clear();
		}
		else
		{
			primaryPlayer.Notes = new List<Note>();
		}
		primaryPlayer.GetComponent<BeatRenderer>().ResetIndex();
		primaryPlayer.ResetState();
		if (showSections)
		{
			// The list holds sectionCount + 1 sections beginning at startSection. A negative
			// startSection passes null instead.
			List<Section> sections = null;
			if (startSection >= 0)
			{
				sections = new List<Section>();
				for (int i = 0; i < sectionCount + 1; i++)
				{
					sections.Add(Chart.Sections[i + startSection]);
				}
			}
			practiceUI.SetProgress(sections, noteCount, noteSpan);
		}
		else
		{
			practiceUI.SetProgress(noteCount, noteSpan);
		}
		resultsPanel.SetActive(false);
		// Song seconds are multiplied by speed to give the stream position to seek to.
		BassAudioManager.Instance.SeekPlaybackClamped(startTime * GlobalVariables.Instance.SongSpeed.GetFloatPercent);
		musicRoutine = StartCoroutine(ResumeMusic());
		ResetPlayerFlags();
		EnablePlayers();
		GlobalVariables.Instance.ApplyFrameRate(false);
		lastStartTick = startTick;
		lastEndTick = endTick;
	}

	void SpawnPlayers()
	{
		// Removes every object tagged Player, so respawning never leaves old highways behind.
		foreach (GameObject oldPlayer in GameObject.FindGameObjectsWithTag("Player"))
		{
			Destroy(oldPlayer);
		}
		GameObject playerObject = null;
		float xStart = 0f;
		float xStep = 0f;
		// Starts from ChartIndex. ShowImageBackgrounds forces 1; online, a spectator drops one and
		// OnlyShowLocalPlayers forces 1.
		playerCount = GlobalVariables.Instance.ChartIndex;
		if (GlobalVariables.Instance.ShowImageBackgrounds)
		{
			playerCount = 1;
		}
		if (CHNetManager.Instance.IsConnected)
		{
			if (OnlineLobby.Instance.IsSpectator)
			{
				playerCount--;
			}
			else if ((bool)globals.OnlyShowLocalPlayers)
			{
				playerCount = 1;
			}
		}
		// Indexed by slot, so any slot that is not spawned stays null.
		players = new BasePlayer[4];
		Transform hud = GameObject.Find("HUD").transform;
		Vector3 hudPosition = hud.position;
		hud.localPosition = GetRootOffset();
		// Horizontal camera offsets per count. Two players get -0.5 and 0.5, three get -0.67, 0
		// and 0.67, and four get -0.741, -0.247, 0.247 and 0.741. A single player uses
		// HighwayPlacement / 10 unless that setting is at its preset.
		switch (playerCount)
		{
			case 1:
				if (!GlobalVariables.Instance.HighwayPlacement.IsPresetValue)
				{
					xStart = GlobalVariables.Instance.HighwayPlacement.CurrentValue / 10f;
				}
				break;
			case 2:
				xStart = -0.5f;
				xStep = 1f;
				break;
			case 3:
				xStart = -0.67f;
				xStep = 0.67f;
				break;
			case 4:
				xStart = -0.741f;
				xStep = 0.494f;
				break;
		}
		int spawned = 0;
		int firstSlot = -1;
		bool allBots = true;
		hasBots = false;
		Dictionary<string, object> analytics = new Dictionary<string, object>();
		analytics.Add("player_count", GlobalVariables.Instance.ChartIndex);
		analytics.Add("is_practice", GlobalVariables.Instance.ShowImageBackgrounds);
		HashSet<Instrument> usedInstruments = new HashSet<Instrument>();
		for (int i = 0; i < 4; i++)
		{
			PlayerSlot slot = GlobalVariables.Instance.Players[i];
			if (!slot.IsRemoteControlled)
			{
				continue;
			}
			GameObject prefab = Resources.Load<GameObject>(GetPlayerPrefabPath(slot) + playerCount.ToString());
			// The prefab is made inactive before cloning, so the clone is set up with Slot and
			// Road before it activates.
			prefab.SetActive(false);
			// Each player is placed 100 units further along x than the one before it.
			playerObject = Instantiate(prefab, new Vector3(spawned * 100, 0f, 0f), Quaternion.identity);
			float viewHeight = (float)Screen.width / Screen.height / 1.7777778f;
			if (GlobalVariables.Instance.ChartIndex == 1 && slot.Entity.HasModChartModifier)
			{
				hud.position = hudPosition;
				playerObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, viewHeight);
			}
			else
			{
				playerObject.transform.Find("Camera").GetComponent<Camera>().rect = new Rect(xStart + spawned * xStep, 0f, 1f, viewHeight);
			}
			BasePlayer player = playerObject.GetComponent<BasePlayer>();
			player.Slot = slot;
			playerObject.GetComponent<TrackFadeManager>().Road = slot;
			playerObject.SetActive(true);
			if (!GlobalVariables.Instance.ShowImageBackgrounds)
			{
				player.ResetState();
				starProgress.AddPoints(player.GetStarPoints());
			}
			players[i] = player;
			spawned++;
			// Stem effects are turned off when ShowImageBackgrounds is set, when speed is above
			// 100, when WhammySfx is off, when there is no audio, and for either drum instrument.
			if (globals.ShowImageBackgrounds || (int)globals.SongSpeed > 100 || !(bool)GlobalVariables.Instance.WhammySfx || !BassAudioManager.Instance.HasAudio || slot.Entity.instrument == Instrument.ProDrums || slot.Entity.instrument == Instrument.Drums)
			{
				players[i].useStemEffects = false;
			}
			// A repeated instrument goes through this loop, which compares the current player
			// against itself.
			if (usedInstruments.Contains(slot.Entity.instrument))
			{
				for (int j = 0; j < i; j++)
				{
					if (players[i].Slot.Entity.instrument == slot.Entity.instrument)
					{
						players[i].useStemEffects = false;
					}
				}
			}
			else
			{
				usedInstruments.Add(slot.Entity.instrument);
			}
			if (players[i].useStemEffects)
			{
				BassAudioManager.Instance.ClearInstrumentFx(slot.Entity.Stem);
			}
			analytics.Add("instrument_name_" + i.ToString(), slot.Entity.instrument.ToString());
			analytics.Add("difficulty_name_" + i.ToString(), slot.Entity.difficulty.ToString());
			firstSlot = firstSlot == -1 ? i : firstSlot;
			if (BotPlayerExtensions.IsBot(slot))
			{
				hasBots = true;
			}
			if (allBots && !BotPlayerExtensions.IsBot(slot))
			{
				allBots = false;
			}
			// With ShowImageBackgrounds set, only the first matching slot is spawned.
			if (GlobalVariables.Instance.ShowImageBackgrounds)
			{
				break;
			}
		}
		if (!GlobalVariables.Instance.ShowImageBackgrounds)
		{
			analytics.Remove("is_practice");
			analytics.Add("has_bots", hasBots);
		}
		// The HUD is hidden when every spawned slot is a bot and ShowBotScore is off. It is also
		// hidden in Hidden mode unless ShowImageBackgrounds is set.
		if ((allBots && !(bool)GlobalVariables.Instance.ShowBotScore) || (globals.Mode == GameMode.Hidden && !GlobalVariables.Instance.ShowImageBackgrounds))
		{
			hud.gameObject.SetActive(false);
		}
		DiscordController.Instance.SetGameplayPresence(GlobalVariables.Instance.ShowImageBackgrounds, GlobalVariables.Instance.ChartIndex > 1, GlobalVariables.Instance.CurrentSong, GlobalVariables.Instance.Players[firstSlot]);
		AnalyticsEvent.GameStart(analytics);
		AutoFlipPlayers();
		// primaryPlayer is set here only when ShowImageBackgrounds is set; StartSongSection and
		// RestartSong depend on it.
		if (GlobalVariables.Instance.ShowImageBackgrounds)
		{
			for (int i = 0; i < players.Length; i++)
			{
				if (players[i] != null)
				{
					primaryPlayer = players[i];
					break;
				}
			}
		}
		playersReady = true;
	}

	void Update()
	{
		if (!isRunning)
			return;

		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
		{
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			OnScreenResolutionUpdate(Screen.width, Screen.height);
		}

		// Per-frame values are reset before the pause check, so a paused frame reports no advance.
		frameDelta = 0f;
		previousTick = currentTick;
		isAdvancing = false;

		if (isPaused && !CHNetManager.Instance.IsConnected) return;

		// Above 200 fps the counter gains 200/fps each frame, for example 0.833 at 240 fps. At 200
		// fps or lower it gains nothing.
		float fpsCount = Mathf.Round(1f / Time.unscaledDeltaTime);
		if (200f / fpsCount < 1f)
		{
			Counter.Accumulated += 200f / fpsCount;
		}
		Counter.Refresh();
		// The clock must update before songTime, displayTime and currentTick are read from it.
		songTimer.UpdateClock();
		songTime = songTimer.InputTime;
		displayTime = songTimer.DisplayTime;
		anim.UpdateFramesWrapZero();
		UpdateMeasureTicks();
		Highway.UpdatePosition(songTime);
		frameDelta = (float)(songTime - lastSongTime);
		lastSongTime = songTime;
		currentTick = Chart.SecondsToTick((float)songTime, true);
		if (songTime > peakSongTime) { isAdvancing = true; peakSongTime = songTime; }
		// In ShowImageBackgrounds mode, the end of the range restarts it. Otherwise the finish
		// sequence starts once, unless a fade is already running.
		if (songTime >= songEndTime)
		{
			if (GlobalVariables.Instance.ShowImageBackgrounds)
			{
				RestartSong();
			}
			else if (!FadeBehaviour.Instance.fadeStarted)
			{
				RunFinishSequence();
			}
		}
		if (globals.PrimaryPlayer != null && globals.PrimaryPlayer.RewiredPlayer.GetButtonDown(16))
		{
			SetPaused(globals.PrimaryPlayer);
		}
		UpdateSection();
		if (GlobalVariables.Instance.ShowImageBackgrounds)
		{
			foreach (var g in GlobalVariables.Instance.Players)
			{
				if (g.IsRemoteControlled)
				{
					if (g.RewiredPlayer.GetButtonDown(6))
					{
						RestartSong();
					}
					// Speed buttons work only at 100% song speed. Both this return and the limit
					// returns below leave Update entirely, skipping the remaining players. Each
					// press moves practiceSpeed by 0.05 and the offset by 5, and the UI shows 100
					// plus the offset, from 10 to 5000.
					if (GlobalVariables.Instance.SongSpeed.CurrentValue != 100)
					{
						return;
					}
					if (g.RewiredPlayer.GetButtonDown(31))
					{
						if (globalPitchIncrement >= 4900f)
						{
							return;
						}
						practiceSpeed += 0.05f;
						globalPitchIncrement += 5;
						songTimer.TimeScale = practiceSpeed;
						ApplySpeedChange();
						practiceUI.SetSpeed(100 + (int)globalPitchIncrement);
					}
					else if (g.RewiredPlayer.GetButtonDown(32))
					{
						if (globalPitchIncrement <= -90f)
						{
							return;
						}
						practiceSpeed -= 0.05f;
						globalPitchIncrement -= 5;
						songTimer.TimeScale = practiceSpeed;
						ApplySpeedChange();
						practiceUI.SetSpeed(100 + (int)globalPitchIncrement);
					}
				}
			}
		}
	}

	void ResumeAt()
	{
		// Seeks back to the stored stream position without any rewind animation.
		BassAudioManager.Instance.SeekPlaybackClamped((float)pausePosition);
		musicRoutine = StartCoroutine(ResumeMusic());
	}

	IEnumerator LoadSong()
	{
		// A chart that is already loaded means nothing is reloaded.
		if (Chart != null) yield break;

		SongEntry song = GlobalVariables.Instance.CurrentSong;
		Debug.Log("Loading Song: " + song.Artist.Text + " - " + song.Name.Text);

		bool readMetadata = false;
		GlobalVariables.Instance.ShowVideoBackgrounds = false;

		// Stems are loaded for speed change when SongSpeed is not at its preset or
		// ShowImageBackgrounds is set.
		bool speedChanged = !GlobalVariables.Instance.SongSpeed.IsPresetValue || GlobalVariables.Instance.ShowImageBackgrounds;

		BassAudioManager.Instance.LoadSongStems(song, speedChanged, GlobalVariables.Instance.ShowImageBackgrounds ? Chart.Instrument2.Song : Chart.Instrument2.Crowd, Chart.Instrument2.None);

		if (!CHNetManager.Instance.IsConnected || CHNetManager.Instance.IsReady)
		{
			try
			{
				GlobalVariables.Instance.Profile.LoadData(song);
			}
			catch (Exception e)
			{
				songLoadFailed = true;
				Debug.LogError("Error reading metadata: " + e.StackTrace);
				yield break;
			}

			// Song length in song seconds is the stem length divided by speed, so 180 s at speed
			// 1.5 gives 120 s. The host stores it in Profile.Speed and sends it to the lobby;
			// other connected clients read it back from there.
			songEndTime = BassAudioManager.Instance.maxStemSeconds / GlobalVariables.Instance.SongSpeed.GetFloatPercent;
			globals.Profile.Speed = songEndTime;
			readMetadata = true;
			if (CHNetManager.Instance.IsConnected)
			{
				OnlineLobby.Instance.SendChartSettings(globals.Profile);
			}
		}
		else
		{
			songEndTime = GlobalVariables.Instance.Profile.Speed;
			chartOffset = GlobalVariables.Instance.Profile.Delay;
		}

		// A zero length fails the load before the chart is read.
		if (songEndTime == 0d)
		{
			Debug.LogError(string.Format("Song length is 0! Is responsible for brokenness: {0}", readMetadata));
			songLoadFailed = true;
			yield break;
		}

		// Adds one second of tail after the audio; ResumeMusic skips restarting audio inside that
		// last second.
		songEndTime += 1d;
		Chart = song.LoadChart();
		if (Chart == null)
		{
			songLoadFailed = true;
			yield break;
		}
		// With EndEvents on, the end is capped at the chart's end event plus one second.
		if (GlobalVariables.Instance.Profile.EndEvents && Chart.EndEvent != null)
		{
			songEndTime = Math.Min(Chart.TickToSeconds(Chart.EndEvent.Tick) + 1d, songEndTime);
		}
		chartOffset = GetSongOffset();
		// The clock starts one second before time zero, and song and peak times start from its
		// input time.
		songTimer.SongTime = -1d;
		songTimer.CalibrationOffset = chartOffset;
		songTimer.InputLatency = visualLatency;
		songTimer.Offset = inputLatency;
		songTimer.PlaybackRate = GlobalVariables.Instance.SongSpeed.GetFloatPercent;
		peakSongTime = songTime = songTimer.InputTime;
		displayTime = songTimer.DisplayTime;
		lyricDisplay.Initialize(this);
		pauseCount = 0;
		pausePosition = 0d;
		scoreManager = GetComponent<ScoreManager>();

		musicVideo.LoadBackgroundReady();
		// When a video is loading, players are not spawned until it reports prepared.
		if (musicVideo.IsLoading)
		{
			while (!musicVideo.isPrepared)
				yield return null;
		}

		SpawnPlayers();
		if (GlobalVariables.Instance.HasActivePlayer())
		{
			GlobalVariables.Instance.InputMode = ControlMode.Bot;
		}
		songLoaded = true;
	}

	public void DisablePracticePlayers()
	{
		BasePlayer[] playerList = players;
		// Starts at index 1, so the player in slot 0 keeps its input. Only local players are
		// affected.
		for (int i = 1; i < playerList.Length; i++)
		{
			BasePlayer player = playerList[i];
			if (player == null)
			{
				continue;
			}
			if (!player.enabled)
			{
				continue;
			}
			if (player.Slot.Entity == null)
			{
				continue;
			}
			if (!player.Slot.Entity.isRemotePlayer)
			{
				player.inputEnabled = false;
			}
		}
	}

	IEnumerator BeginPlayback()
	{
		// Players stay disabled through the scene fade and a further 0.25 s. After that the frame
		// loop starts, necks begin updating and audio resumes.
		DisablePlayers();
		yield return FadeBehaviour.Instance.WaitForFade();
		yield return new WaitForSeconds(0.25f);
		isRunning = true;
		EnablePlayers();
		ChannelController.Raise(AudioCue.Beginning);
		foreach (BasePlayer player in players)
		{
			if ((bool)player && player.isActiveAndEnabled)
			{
				player.GetComponent<BaseNeckController>().BeginNeckUpdate();
			}
		}
		musicRoutine = StartCoroutine(ResumeMusic());
	}

	private void Awake()
	{
		outputHueId = Shader.PropertyToID("_OutputHue");
		// Resets the global output hue for every shader using _OutputHue.
		Shader.SetGlobalFloat(outputHueId, 0f);
		// Without GlobalVariables the scene cannot run, so it returns to the main menu before
		// anything else reads settings.
		if (GlobalVariables.Instance == null)
		{
			SceneManager.LoadScene("Main Menu");
			return;
		}
		if (GlobalVariables.Instance.PlaylistActive)
		{
			GlobalVariables.Instance.SongSpeed.CurrentValue = SongLibrary.PlaylistSpeeds[GlobalVariables.Instance.PlaylistIndex];
		}
		globals = GlobalVariables.Instance;
		GlobalVariables.Instance.SaveCurrentSongFile(false);
		// Clears both loop points, so StartSongSection uses section ticks until they are set.
		loopStartTick = loopEndTick = 0u;
		backgroundImage.sprite = LoadBackground();
		if (backgroundImage.sprite != null)
		{
			backgroundImage.enabled = true;
		}
		inputLatency = GlobalVariables.Instance.VideoOffset.GetFloatSecond;
		visualLatency = GlobalVariables.Instance.AudioOffset.GetFloatSecond;
		inputLatency -= visualLatency;
		Counter = new FretMapper(this);
	}

	public void RestartSong()
	{
		// Rewinds all times to zero and replays the stored practice range, without showing the
		// section list again.
		peakSongTime = songTime = displayTime = 0d;
		primaryPlayer.ResetIndex();
		StartSongSection(practiceStart, practiceLength, false);
	}

	public float GetProgressPercent()
	{
		if (!isAdvancing)
		{
			return 0f;
		}
		// The frame's tick advance as a fraction of progressTicks. At resolution 192 an advance of
		// 96 ticks gives 96 / 5760 ≈ 0.0167.
		return (float)(int)(currentTick - previousTick) / progressTicks;
	}

	void ApplySpeedChange()
	{
		// Passes the practice speed offset, in percent, to the mixer.
		BassAudioManager.Instance.SetMixerVolume(globalPitchIncrement);
	}

	public void StopPlayback()
	{
		// Stops the section loop, then pauses audio.
		if (sectionCoroutine != null)
		{
			StopCoroutine(sectionCoroutine);
		}
		BassAudioManager.Instance.PausePlayback();
	}

	public float GetProgressSeconds()
	{
		if (!isAdvancing)
		{
			return 0f;
		}
		// Same frame advance as a fraction of measureTicks. That is zero until the first
		// UpdateMeasureTicks after time zero, so no progress is counted during the lead-in.
		return measureTicks == 0 ? 0f : (float)(int)(currentTick - previousTick) / measureTicks;
	}

	public void StartMusicRoutine()
	{
		// Public entry to BeginPlayback, which Start calls itself only when offline.
		StartCoroutine(BeginPlayback());
	}

	private void OnApplicationFocus(bool focus)
	{
		// Pauses only on focus loss, with PauseOnFocusLost enabled, and when the game is not
		// already paused.
		if (focus || !GlobalVariables.Instance.PauseOnFocusLost.GetBoolValue || isPaused)
		{
			return;
		}
		if (!isPaused)
		{
			SetPaused(null);
		}
	}

	private void AutoFlipPlayers()
	{
		// Skipped offline, when OnlineHighwayPlacement is off, with a single chart, for
		// spectators, and when only local players are shown.
		if (!CHNetManager.Instance.IsConnected || !(bool)GlobalVariables.Instance.OnlineHighwayPlacement || GlobalVariables.Instance.ChartIndex == 1)
		{
			return;
		}
		if (CHNetManager.Instance.IsConnected && OnlineLobby.Instance.IsSpectator)
		{
			return;
		}
		if ((bool)GlobalVariables.Instance.OnlyShowLocalPlayers)
		{
			return;
		}
		int players_found = 0;
		// target is the local peer's player. other is the first spawned player when two exist,
		// otherwise the second. With three players in slots 0, 1 and 2 and a local index of 2, the
		// cameras of slots 2 and 1 swap rects.
		BasePlayer first_p1 = null, first_p2 = null, target = players[OnlineLobby.Instance.LocalPeerIndex];
		foreach (var player in players)
		{
			if (player == null) continue;
			players_found++;
			if (first_p1 == null)
				first_p1 = player;
			else if (first_p2 == null)
				first_p2 = player;
		}
		if (players_found < 2 || target == null) return;
		BasePlayer other = players_found == 2 ? first_p1 : first_p2;
		if (target == other) return;

		Camera c_p1 = other.transform.Find("Camera").GetComponent<Camera>();
		Camera c_p2 = target.transform.Find("Camera").GetComponent<Camera>();
		Rect rect = c_p1.rect;
		Rect rect2 = c_p2.rect;
		c_p1.rect = rect2;
		c_p2.rect = rect;
	}

	private void ResetPlayerFlags()
	{
		// Clears isFinished on every spawned player before a practice range starts.
		foreach (BasePlayer player in players)
		{
			if (player == null)
			{
				continue;
			}
			player.isFinished = false;
		}
	}

	// Track chart location as the song plays
	void UpdateSection()
	{
		if (Chart.Sections.Count == 0)
		{
			nextSectionIndex = -1;
			return;
		}
		// Advances at most one section per frame, once the next section's start is earlier than
		// songTime. A chart with no sections leaves the index at -1.
		int thresholdIndex = nextSectionIndex + 1;
		if (thresholdIndex <= Chart.Sections.Count - 1)
		{
			if (Chart.Sections[thresholdIndex].Start < songTime)
			{
				nextSectionIndex++;
			}
		}
	}

	public Vector3 GetRootOffset()
	{
		switch (playerCount)
		{
			case 1:
				// A single player with both HighwayPlacement and HudPosition changed gets a
				// computed HUD x. Placement -3 gives (-1 + 0.2*2) * 4.25 = -2.55, and placement 2
				// gives (-2.7 + 0.4) * 4.25 = -9.775. The other counts use fixed values, and
				// anything else falls through to HudPosition.
				if (!GlobalVariables.Instance.HighwayPlacement.IsPresetValue && !GlobalVariables.Instance.HudPosition.IsAtDefault)
				{
					int highwayPlacement = GlobalVariables.Instance.HighwayPlacement.CurrentValue;
					float guitar_spacing = 0.2f;
					if (highwayPlacement < 0)
					{
						guitar_spacing = (-1f + guitar_spacing * (highwayPlacement + 5)) * 4.25f;
						return new Vector3(guitar_spacing, -1.38f, 0f);
					}
					guitar_spacing = (-2.7f + guitar_spacing * highwayPlacement) * 4.25f;
					return new Vector3(guitar_spacing, -1.38f, 0f);
				}
				break;
			case 2:
				return new Vector3(-6f, 2f, 0f);
			case 3:
				return new Vector3(0.9f, 3f, 0f);
			case 4:
				return new Vector3(0.9f, 3f, 0f);
		}
		return GlobalVariables.Instance.HudPosition.Value;
	}

	/// <summary>
	/// Instructs the game to start finishing up, refreshing the scores and fading to the results scene.
	/// </summary>
	public void RunFinishSequence()
	{
		// isEnding makes this run once and also blocks later pauses. Online, OnSongFinished is not
		// called here.
		if (!isEnding)
		{
			isEnding = true;
			ScoreTracker.RefreshFromSong(Chart, players);
			if (!CHNetManager.Instance.IsConnected)
			{
				OnSongFinished();
			}
		}
	}

	/// <summary>
	/// Gets the background for a song. If the song folder holds background images, a random one
	/// of them will be used. Else, it will check against the global background list for
	/// what to use.
	/// </summary>
	/// <returns>
	/// Background for the song. Can return null if an exception is thrown along the way.
	/// </returns>
	public Sprite LoadBackground()
	{
		int index = 0;
		SongEntry entry;
		if ((bool)GlobalVariables.Instance.SongBackgrounds)
		{
			try
			{
				entry = GlobalVariables.Instance.CurrentSong;
				// An encrypted entry returns its embedded background if it has one. Otherwise the
				// code falls through to the global list.
				if (entry.isEnc)
				{
					if (entry.songEnc.HasContent(AssetKind.BACKGROUND))
					{
						return GlobalVariables.CreateSprite(entry.songEnc.GetTexture(AssetKind.BACKGROUND));
					}
				}
				else
				{
					List<String> tempList = new List<string>();
					foreach (String chPath in Directory.GetFiles(entry.folderPath))
					{
						// Matches on substrings rather than extensions: a path must contain an
						// image extension and the word background anywhere, ignoring case.
						if ((chPath.Contains(".png", StringComparison.OrdinalIgnoreCase) || chPath.Contains(".jpg", StringComparison.OrdinalIgnoreCase) || chPath.Contains(".jpeg", StringComparison.OrdinalIgnoreCase))
						   && chPath.Contains("background", StringComparison.OrdinalIgnoreCase))
						{
							tempList.Add(chPath);
						}
					}
					if (tempList.Count > 0)
					{
						index = Random.Range(0, tempList.Count);
						return GlobalVariables.CreateSprite(GlobalVariables.LoadTexture(tempList[index]));
					}
				}
			}
			catch (Exception)
			{
				Debug.LogError("Failed to load song background.");
				return null;
			}
		}

		if (GlobalVariables.Instance.BackgroundImage.IsPresetValue)
			return null;

		try
		{
			// -1 or an out-of-range index picks a random global file. With an empty list,
			// Random.Range(0, 0) returns 0, indexing throws, and the catch returns null.
			if (GlobalVariables.Instance.BackgroundImage.CurrentValue == -1 || GlobalVariables.Instance.BackgroundImage.CurrentValue >= GlobalVariables.Instance.ImageBackgroundFiles.Length)
			{
				index = Random.Range(0, GlobalVariables.Instance.ImageBackgroundFiles.Length);
				return GlobalVariables.CreateSprite(GlobalVariables.LoadTexture(GlobalVariables.Instance.ImageBackgroundFiles[index]));
			} else
			return GlobalVariables.CreateSprite(GlobalVariables.LoadTexture(GlobalVariables.Instance.ImageBackgroundFiles[GlobalVariables.Instance.BackgroundImage.CurrentValue]));
		}
		catch (IndexOutOfRangeException e)
		{
			Debug.LogError($"Attempted to load non-existant background index {GlobalVariables.Instance.BackgroundImage.CurrentValue}.\n{e.ToString()}");
			return null;
		}
	}

	private int CountNonSlaveNotes(IEnumerable<Note> notes)
	{
		int count = 0;
		foreach (Note item in notes)
		{
			// Notes marked IsSlave are not counted.
			if (!item.IsSlave)
			{
				count++;
			}
		}
		return count;
	}

	IEnumerator PlaySection(int startSection)
	{
		yield return new WaitForSeconds(1f);
		// Section bounds are multiplied by speed to give stream positions. The last section ends
		// at the chart's last tick.
		float sectionStart = Chart.Sections[startSection].Start * GlobalVariables.Instance.SongSpeed.GetFloatPercent;
		float sectionEnd;
		if (startSection + 1 >= Chart.Sections.Count)
		{
			sectionEnd = Chart.TickToSeconds(Chart.GetLastTick());
		}
		else
		{
			sectionEnd = Chart.Sections[startSection + 1].Start;
		}
		sectionEnd *= GlobalVariables.Instance.SongSpeed.GetFloatPercent;
		// Loops until stopped: seek, play, then wait out the section. A section from 30 s to 45 s
		// at speed 1.5 plays stream 45 to 67.5 and waits 22.5 / 1.5 = 15 s before repeating.
		while (true)
		{
			BassAudioManager.Instance.SeekPlaybackClamped(sectionStart);
			BassAudioManager.Instance.StartPlayback(true);
			yield return new WaitForSeconds((sectionEnd - sectionStart) / GlobalVariables.Instance.SongSpeed.GetFloatPercent);
		}
	}

	public void SetPaused(PlayerSlot slot)
	{
		// Called while paused, this resumes instead. Offline it restores timeScale and rewinds
		// through ResumeFromPause; online it only clears isPaused.
		if (isPaused)
		{
			if (!CHNetManager.Instance.IsConnected)
			{
				Time.timeScale = 1;
				StartCoroutine(ResumeFromPause());
			}
			else
			{
				isPaused = false;
			}
			GlobalVariables.Instance.ApplyFrameRate(false);
			EnablePlayers();
			return;
		}
		if (isEnding)
		{
			return;
		}
		DisablePlayers();
		GlobalVariables.Instance.ApplyFrameRate(true);
		// Offline, pausing stops audio, video, time and any pending ResumeMusic. Online these keep
		// running.
		if (!CHNetManager.Instance.IsConnected)
		{
			BassAudioManager.Instance.PausePlayback();
			if (musicVideo.IsPlaying)
			{
				musicVideo.Pause();
			}
			isPaused = true;
			Time.timeScale = 0;
			if (musicRoutine != null)
			{
				StopCoroutine(musicRoutine);
			}
			if (GlobalVariables.Instance.InputMode == ControlMode.Normal && !GlobalVariables.Instance.ShowImageBackgrounds)
			{
				// Counts pauses that come within 20 s of song time after the last pause position
				// (kept in stream seconds, so divided by speed). The fourth such pause switches the
				// control mode to Pause; a pause after a longer gap starts the count again at one.
				if (songTime - pausePosition / GlobalVariables.Instance.SongSpeed.GetFloatPercent < 20d)
				{
					pauseCount++;
					if (pauseCount > 3)
					{
						GlobalVariables.Instance.InputMode = ControlMode.Pause;
					}
				}
				else
				{
					pauseCount = 1;
				}
			}
		}
		PauseMenu pmscript = pauseMenu.GetComponent<PauseMenu>();
		pmscript.SetupPause(slot);
		pmscript.HideMenu();
		// pausePosition is read last, so the pause-count check above compares against the previous
		// pause.
		isPaused = true;
		pausePosition = BassAudioManager.Instance.GetPlaybackPosition();
	}

	IEnumerator ResumeMusic()
	{
		// isPaused clears even when audio does not restart, so Update keeps running to reach the
		// end check.
		isPaused = false;
		if (songTime >= songEndTime - 1d && !GlobalVariables.Instance.ShowImageBackgrounds)
		{
			yield break;
		}
		// Audio and video start only once songTimer reports it has started.
		while (!songTimer.HasStarted)
		{
			yield return null;
		}
		BassAudioManager.Instance.StartPlayback(true);
		musicVideo.PlayNow(!musicVideo.ShouldLoop);
	}
}
