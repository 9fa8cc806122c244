using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player's highway: reads the seat's input (or plays by itself for a bot), keeps the notes in the hit window,
/// judges hits and misses, and totals score, streak, multiplier, star power and life. Guitar players judge frets and
/// strums in BaseGuitarPlayer; DrumsPlayer judges pad strikes itself and hands each hit to ProcessNoteEvent and each
/// miss to OnNoteHit.
/// </summary>
public abstract class BasePlayer : MonoBehaviour
{
	public const int NotePoints = 50;

	public const int SustainPointsPerSecond = 25;

	/// <summary>
	/// A full star-power meter lasts this many seconds once deployed; half a meter is needed to deploy.
	/// </summary>
	public const float StarPowerSeconds = 16f;

	public const int StarPowerAction = 7;

	public PlayerSlot Slot;

	public GameManager gameManager;

	public List<Note> Notes;

	public List<NetPlayerState> DrumRolls;

	public List<MergedNote> DrumTrills;

	public bool inputEnabled;

	/// <summary>
	/// Judging goes on while either this or inputEnabled holds: GameManager clears both while the song waits or is
	/// paused and gives back only inputEnabled; a stopped peer has both cleared for good.
	/// </summary>
	public bool canPlay = true;

	public bool isFinished;

	public bool useStemEffects = true;

	public bool isDrums;

	public bool isPrecisionMode;

	public bool usesSustains = true;

	public bool isStarPowerActive;

	public bool overhitEnabled = true;

	public bool requireDynamics;

	public bool hitSoundPending;

	public int Score;

	public int BonusScore;

	public int Combo;

	public int HighestCombo;

	public int NotesHit;

	public int NotesMissed;

	/// <summary>
	/// Notes hit, as the practice counter reads and clears it.
	/// </summary>
	public int pointsForIndictor
	{
		get { return NotesHit; }
		set { NotesHit = value; }
	}

	public int StarPowersHit;

	/// <summary>
	/// 0 (failing) to 1 (perfect); starts halfway, rises with hits and falls with misses.
	/// </summary>
	public float Life = 0.5f;

	public float StarPowerAmount;

	public float hitWindow = 0.07f;

	public float perfectWindow = 0.035f;

	public float beatProgress;

	public ushort laneInput;

	public List<Note> activeNotes = new List<Note>();

	public int activeNoteCount;

	public int overhitCount;

	public int ghostHits;

	public int accentHits;

	public float lastHitOffset;

	public TrackSidebarColoring trackSidebarLeft;

	public TrackSidebarColoring trackSidebarRight;

	public BaseNeckController neckController;

	public ColorPalette2 noteColors;

	public CameraShake trackBouncer;

	public SoloCounter PlayerStateHandler;

	protected int noteIndex;

	protected BaseNoteRenderer noteRenderer;

	private ComboColor comboMeter;

	private SpNeckRenderer starPowerGlow;

	private int shownCombo = -1;

	private bool starPowerPhraseBroken;

	private int overhits;

	private uint lastBeatTick;

	// The seat, as each file names it.
	public PlayerSlot playerSettings => Slot;

	public PlayerSlot playerInform => Slot;

	public PlayerSlot player => Slot;

	public PlayerSlot playerInput => Slot;

	public PlayerSlot PlayerSettings => Slot;

	public PlayerSlot PlayerInfo => Slot;

	public PlayerSlot gameSettings => Slot;

	public PlayerSlot Profile => Slot;

	public PlayerSlot ChartData => Slot;

	public PlayerSlot ʾʵʻʳʷʴʼʲʻʶʷ => Slot;

	public GameManager ˀʹʳʴʸʺʳʴʷʵʽ => gameManager;

	// The note list, as each file names it.
	public List<Note> notes => Notes;

	public List<Note> noteDataPool => Notes;

	public List<Note> ˀʶʵʾʻʹʲʿˀʻˀ => Notes;

	public List<Note> noteList => Notes;

	public List<NetPlayerState> netPlayers => DrumRolls;

	public List<NetPlayerState> ActivationPhrases => DrumRolls;

	public List<MergedNote> LaneMarkers => DrumTrills;

	public float ʲʳʿˁʿʻˁˀˁʶʿ => hitWindow;

	public bool isActive => inputEnabled;

	public bool isLocal => !Slot.IsRemote;

	public bool isPaused => gameManager == null || gameManager.isPaused;

	/// <summary>
	/// The highway's star-power look: true while star power is deployed (not the bot flag).
	/// </summary>
	public bool IsStarPowerActive => isStarPowerActive;

	public bool IsBot => isStarPowerActive;

	public bool ʴʾʵʵʴʾʳˀʼʺʹ => isStarPowerActive;

	/// <summary>
	/// Enough energy banked to deploy star power.
	/// </summary>
	public bool HasStarPower => StarPowerAmount >= 0.5f;

	/// <summary>
	/// Free play: the chart gives this player nothing to hit.
	/// </summary>
	protected BasePlayer InputSource => this;

	public bool IsFreestyle => Notes == null || Notes.Count == 0;

	public int Multiplier => Mathf.Min(1 + Combo / 10, 4) * (isStarPowerActive ? 2 : 1);

	public int ScorePlayer
	{
		get { return BonusScore; }
		set { BonusScore = value; }
	}

	protected virtual void Awake()
	{
		GameObject manager = GameObject.Find("Game Manager");
		gameManager = manager != null ? manager.GetComponent<GameManager>() : null;
		neckController = GetComponent<BaseNeckController>();
		noteRenderer = GetComponent<BaseNoteRenderer>();
		trackBouncer = GetComponentInChildren<CameraShake>();
		comboMeter = GetComponentInChildren<ComboColor>();
		starPowerGlow = GetComponentInChildren<SpNeckRenderer>();
		TrackSidebarColoring[] sidebars = GetComponentsInChildren<TrackSidebarColoring>();
		if (sidebars.Length > 0)
		{
			trackSidebarLeft = sidebars[0];
			trackSidebarRight = sidebars[sidebars.Length - 1];
		}
		if (PlayerStateHandler == null)
		{
			PlayerStateHandler = GetComponentInChildren<SoloCounter>();
		}
		if (PlayerStateHandler != null)
		{
			PlayerStateHandler.GameRef = gameManager;
		}
		// Every visual of the track draws with the player's colour theme; "Random" picks one of the themes.
		if (Slot != null && GlobalVariables.Instance != null && GlobalVariables.Instance.Colors != null && GlobalVariables.Instance.Colors.ColorSettingsList != null)
		{
			ColorManager colors = GlobalVariables.Instance.Colors;
			noteColors = colors.GetSettingsByName(Slot.Entity.colorTheme.CurrentValue) ?? colors.ColorSettingsList[Random.Range(0, colors.ColorSettingsList.Count)];
		}
		noteColors ??= new ColorPalette2();
		foreach (IColorSelector selector in GetComponentsInChildren<IColorSelector>(true))
		{
			selector.Palette = noteColors;
		}
		if (Slot != null && gameManager != null)
		{
			// The seats that play this song are the ones whose players spawn; the first player spawned
			// clears the flags left by the last song.
			if (gameManager.players != null && System.Array.TrueForAll(gameManager.players, p => p == null))
			{
				foreach (PlayerSlot seat in GlobalVariables.Instance.Players)
				{
					seat.IsActive = false;
				}
			}
			Slot.IsActive = true;
		}
		isPrecisionMode = Slot != null && Slot.Entity.HasModifier(StrikeCore.Modifier.Special_AceNoAutoFail);
		if (gameManager != null && gameManager.Chart != null && Slot != null)
		{
			ChartConverter.InstrumentChart chart = ChartConverter.BuildInstrumentChart(this, gameManager.Chart, true);
			Notes = chart.Notes;
			DrumRolls = chart.DrumRolls;
			DrumTrills = chart.DrumTrills;
		}
		if (Notes == null)
		{
			Notes = new List<Note>();
		}
	}

	protected virtual void Start()
	{
		HandleLeftyFlip();
	}

	protected virtual void BeginSession()
	{
	}

	protected virtual void BeginPlayback()
	{
	}

	protected virtual void BeginReplay()
	{
	}

	public virtual void OnDisable()
	{
		activeNotes.Clear();
		activeNoteCount = 0;
	}

	/// <summary>
	/// Mirrors the neck for a left-handed profile.
	/// </summary>
	public virtual void HandleLeftyFlip()
	{
		if (Slot != null && Slot.Entity.leftyFlip.GetBoolValue && neckController != null)
		{
			neckController.ResetState();
		}
	}

	public virtual void RefreshLeftyFlipState()
	{
	}

	public virtual void SyncLeftyFlipState()
	{
	}

	public virtual void ResetLeftyFlipState()
	{
	}

	public virtual void StartTestMode()
	{
	}

	protected virtual void Update()
	{
		if (gameManager == null || Notes == null || isPaused || !canPlay && !inputEnabled)
		{
			return;
		}
		double time = Clock.CurrentTime;
		UpdateBeat();
		if (isStarPowerActive)
		{
			StarPowerAmount -= Time.deltaTime / StarPowerSeconds;
			if (StarPowerAmount <= 0f)
			{
				StarPowerAmount = 0f;
				isStarPowerActive = false;
				if (starPowerGlow != null)
				{
					starPowerGlow.EndDeploy();
				}
				if (comboMeter != null)
				{
					comboMeter.CompleteCombo();
				}
			}
		}
		if (Slot.IsBot())
		{
			RefreshActiveNotes(time);
			// The bot's drums strike each note as it reaches the strike line.
			if (!isDrums || activeNoteCount > 0 && activeNotes[0].Start <= time)
			{
				ApplyLaneVelocities();
			}
			else
			{
				laneInput = 0;
			}
		}
		else if (inputEnabled)
		{
			ProcessLaneInput();
			if (isLocal && Slot.RewiredPlayer != null && Slot.RewiredPlayer.GetButtonDown(StarPowerAction))
			{
				ActivateStarPower();
			}
		}
		if (isDrums && neckController != null)
		{
			// The pads struck this frame press their frets (the guitar players do this from their poll).
			neckController.SetNeckAngle(laneInput);
		}
		ExpireMissedNotes(time);
		RefreshActiveNotes(time);
		if (comboMeter != null && shownCombo != Combo)
		{
			shownCombo = Combo;
			comboMeter.SetCombo(Combo);
		}
		if (!isFinished && noteIndex >= Notes.Count && activeNoteCount == 0)
		{
			isFinished = true;
		}
	}

	/// <summary>
	/// Reads this frame's input into the lane mask. Guitar players name this PollInputButtons.
	/// </summary>
	protected virtual void ProcessLaneInput()
	{
		PollInputButtons();
	}

	protected virtual void PollInputButtons()
	{
		ReadFretInput();
	}

	protected virtual void ReadFretInput()
	{
	}

	/// <summary>
	/// The bot's input: the lanes of the first note in the window, struck as it reaches the strike line.
	/// </summary>
	protected virtual void ApplyLaneVelocities()
	{
		laneInput = 0;
		if (activeNoteCount > 0 && activeNotes[0].Start <= Clock.CurrentTime)
		{
			laneInput = activeNotes[0].IsDisjoint ? activeNotes[0].ChordMask : activeNotes[0].ButtonMask;
		}
	}

	protected virtual bool HasAllFlags(Note note, ushort input)
	{
		return HasAllLanes(note, input);
	}

	protected virtual bool HasAllLanes(Note note, ushort input)
	{
		return MatchesAllLanes(note, input);
	}

	protected virtual bool MatchesAllLanes(Note note, ushort input)
	{
		return (input & note.ButtonMask) == note.ButtonMask;
	}

	protected virtual bool CanPlayNote(Note note)
	{
		return HasAllFlags(note, laneInput);
	}

	/// <summary>
	/// Maps a calibration slider position (seconds) to a hit-window shift; the base keeps it as it is.
	/// </summary>
	protected virtual float MapSlidePosition(float position)
	{
		return position;
	}

	/// <summary>
	/// Moves the beat position on by delta beats.
	/// </summary>
	protected virtual void OnBeatCrossed(float delta, bool force)
	{
		beatProgress += delta;
		if (beatProgress >= 1f || force && beatProgress >= 1f)
		{
			beatProgress -= (int)beatProgress;
		}
	}

	private void UpdateBeat()
	{
		uint tick = gameManager.currentTick;
		float resolution = gameManager.Chart != null ? (float)gameManager.Chart.Resolution : 192f;
		if (tick > lastBeatTick && resolution > 0f)
		{
			OnBeatCrossed((tick - lastBeatTick) / resolution, false);
		}
		else if (tick < lastBeatTick)
		{
			beatProgress = tick % resolution / resolution;
		}
		lastBeatTick = tick;
	}

	/// <summary>
	/// Notes whose window has closed without a hit are missed.
	/// </summary>
	private void ExpireMissedNotes(double time)
	{
		while (noteIndex < Notes.Count)
		{
			Note note = Notes[noteIndex];
			if (note.IsForced || note.IsPlayed || note.IsSlave)
			{
				noteIndex++;
				continue;
			}
			if (note.Start + hitWindow >= time)
			{
				break;
			}
			Note.ChordEnumerator chord = note.Chord.Enumerate();
			while (chord.MoveNext())
			{
				if (!chord.Current.IsForced)
				{
					OnNoteHit(chord.Current);
				}
			}
			noteIndex++;
		}
	}

	/// <summary>
	/// Collects the unjudged chord heads inside the hit window, earliest first.
	/// </summary>
	private void RefreshActiveNotes(double time)
	{
		activeNotes.Clear();
		for (int i = noteIndex; i < Notes.Count; i++)
		{
			Note note = Notes[i];
			if (note.Start - hitWindow > time)
			{
				break;
			}
			if (note.IsSlave || note.IsForced || note.IsPlayed)
			{
				continue;
			}
			activeNotes.Add(note);
		}
		activeNoteCount = activeNotes.Count;
	}

	/// <summary>
	/// The miss of one note: the streak breaks, the note greys out and the part's audio drops.
	/// </summary>
	public virtual void OnNoteHit(Note note)
	{
		note.ForceTap = true;
		NotesMissed++;
		Life = Mathf.Max(0f, Life - 0.04f);
		if (note.HasStarPower)
		{
			starPowerPhraseBroken = true;
		}
		if (note.IsStarPowerEnd)
		{
			starPowerPhraseBroken = false;
		}
		LogNote(note);
		BreakCombo(false);
		CountSolo(note, false);
		if (useStemEffects && !isDrums && BassAudioManager.Instance != null)
		{
			BassAudioManager.Instance.SetInstrumentEnabled(Slot.Entity.Stem, false);
		}
		if (neckController != null)
		{
			neckController.SetHeadAngle(note.ButtonMask);
		}
	}

	/// <summary>
	/// The hit of one note: score at the current multiplier, streak, life, star power and the part's audio back on.
	/// </summary>
	protected virtual void ProcessNoteEvent(Note note)
	{
		note.ForceHopo = true;
		note.IsPlayed = true;
		NotesHit++;
		Combo++;
		HighestCombo = Mathf.Max(HighestCombo, Combo);
		Score += NotePoints * LaneCount(note.ButtonMask) * Multiplier;
		Life = Mathf.Min(1f, Life + 0.02f);
		if (note.IsStarPowerEnd)
		{
			if (note.HasStarPower && !starPowerPhraseBroken)
			{
				StarPowersHit++;
				StarPowerAmount = Mathf.Min(1f, StarPowerAmount + 0.25f);
			}
			starPowerPhraseBroken = false;
		}
		LogNote(note);
		if (useStemEffects && !isDrums && BassAudioManager.Instance != null)
		{
			BassAudioManager.Instance.SetInstrumentEnabled(Slot.Entity.Stem, true);
		}
		CountSolo(note, true);
	}

	/// <summary>
	/// A judged note (a chord once, by its head) moves the solo counter on: its solo begins at the first note, counts
	/// each hit and is graded at the last note. A remote player's counter follows the solo that player sends instead.
	/// </summary>
	private void CountSolo(Note note, bool hit)
	{
		if (!isLocal || note.IsSlave)
		{
			return;
		}
		if (note.IsSoloBegin)
		{
			PlayerStateHandler.BeginTimedSolo();
		}
		if (hit)
		{
			PlayerStateHandler.IncrementSoloStep();
		}
		if (note.IsSoloEnd)
		{
			PlayerStateHandler.AdvanceSoloPercent();
		}
	}

	public void ActivateStarPower()
	{
		if (isStarPowerActive || !HasStarPower)
		{
			return;
		}
		isStarPowerActive = true;
		if (starPowerGlow != null)
		{
			starPowerGlow.StartDeployedGlow();
		}
		else
		{
			ChannelController.Raise(AudioCue.StarPowerDeployed);
		}
		if (comboMeter != null)
		{
			comboMeter.ComboRed();
		}
	}

	/// <summary>
	/// Ends the streak; a counted break (an overhit or a dropped roll) also costs the full combo.
	/// </summary>
	public void BreakCombo(bool counted)
	{
		Combo = 0;
		if (counted)
		{
			Life = Mathf.Max(0f, Life - 0.02f);
			overhits++;
		}
	}

	public void LogNote(Note note)
	{
	}

	public void RecordHitOffset()
	{
	}

	/// <summary>
	/// Puts every note back unplayed and clears the score, for a fresh start or a practice loop.
	/// </summary>
	public virtual void ResetState()
	{
		if (Notes != null)
		{
			foreach (Note note in Notes)
			{
				note.ForceHopo = false;
				note.ForceTap = false;
				note.IsPlayed = false;
				note.IsHeld = false;
			}
		}
		if (DrumRolls != null)
		{
			foreach (NetPlayerState roll in DrumRolls)
			{
				roll.IsReady = true;
			}
		}
		ResetIndex();
		Score = BonusScore = Combo = HighestCombo = NotesHit = NotesMissed = StarPowersHit = 0;
		overhitCount = ghostHits = accentHits = overhits = 0;
		StarPowerAmount = 0f;
		isStarPowerActive = false;
		starPowerPhraseBroken = false;
		Life = 0.5f;
		isFinished = false;
		if (noteRenderer != null)
		{
			noteRenderer.Reset();
		}
		// The solos are those of the notes now played.
		PlayerStateHandler.Reset();
		PlayerStateHandler.RefreshSongs(gameManager.Chart);
	}

	public virtual void ResetIndex()
	{
		noteIndex = 0;
		activeNotes.Clear();
		activeNoteCount = 0;
		lastBeatTick = 0;
		beatProgress = 0f;
	}

	/// <summary>
	/// The points every note and sustain of the chart is worth without multiplier; the stars are measured against it.
	/// </summary>
	public int GetBaseScore()
	{
		int total = 0;
		if (Notes != null)
		{
			foreach (Note note in Notes)
			{
				total += NotePoints * LaneCount(note.ButtonMask);
				if (usesSustains && note.Duration > 0f)
				{
					total += (int)(note.Duration * SustainPointsPerSecond);
				}
			}
		}
		return total;
	}

	public int GetStarPoints()
	{
		return GetBaseScore();
	}

	/// <summary>
	/// What leaves the star meter when this player drops out: their share of it.
	/// </summary>
	public int GetPenaltyPoints()
	{
		return GetBaseScore();
	}

	public PlayerStats GetStrikeStatistics(List<Section> sections)
	{
		PlayerStats stats = new PlayerStats();
		stats.score = Score;
		stats.combo = HighestCombo;
		stats.notesHit = NotesHit;
		stats.totalNotes = Notes != null ? Notes.Count : 0;
		stats.overhits = overhits;
		stats.starPowersHit = StarPowersHit;
		stats.soloScore = BonusScore;
		int count = sections != null ? sections.Count : 0;
		stats.sectionHits = new int[count];
		stats.sectionNotes = new int[count];
		if (Notes != null && count > 0)
		{
			int section = 0;
			foreach (Note note in Notes)
			{
				while (section + 1 < count && note.Tick >= sections[section + 1].Tick)
				{
					section++;
				}
				stats.sectionNotes[section]++;
				if (note.ForceHopo)
				{
					stats.sectionHits[section]++;
				}
			}
		}
		return stats;
	}

	/// <summary>
	/// Another peer stopped playing: its highway stops judging.
	/// </summary>
	public void StopSong()
	{
		canPlay = false;
		inputEnabled = false;
		isFinished = true;
	}

	public void WriteState(SongStartPacket packet)
	{
		packet.Score = Score;
		packet.Combo = Combo;
		packet.Multiplier = Multiplier;
		packet.StarPowerAmount = StarPowerAmount;
		packet.IsStarPowerActive = isStarPowerActive;
		packet.NoteIndex = noteIndex;
		packet.Life = Life;
	}

	/// <summary>
	/// A remote player's state as its peer sent it.
	/// </summary>
	public void ApplyRemoteState(SongStartPacket packet)
	{
		Score = packet.Score;
		Combo = packet.Combo;
		HighestCombo = Mathf.Max(HighestCombo, Combo);
		StarPowerAmount = packet.StarPowerAmount;
		isStarPowerActive = packet.IsStarPowerActive;
		Life = packet.Life;
		if (Notes != null)
		{
			for (int i = noteIndex; i < packet.NoteIndex && i < Notes.Count; i++)
			{
				if (!Notes[i].IsForced)
				{
					Notes[i].ForceHopo = true;
				}
			}
			noteIndex = Mathf.Max(noteIndex, Mathf.Min(packet.NoteIndex, Notes.Count));
		}
	}

	protected static int LaneCount(ushort mask)
	{
		int count = 0;
		for (; mask != 0; mask &= (ushort)(mask - 1))
		{
			count++;
		}
		return count == 0 ? 1 : count;
	}
}
