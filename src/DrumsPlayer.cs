/*
 * Turns drum controller input into lane bits, matches them against the active chart notes and
 * handles drum-specific play: rolls, ghost and accent dynamics, star-power activation notes,
 * overhits and freestyle sounds. laneInput and rawInput are filled by ProcessLaneInput or
 * ApplyLaneVelocities and feed Update, which either plays freestyle sounds from rawInput or runs
 * UpdateScoring. UpdateScoring credits chord notes through ProcessNoteEvent and passes leftover
 * bits to HandleOverhit, while OnNoteHit lets some roll and activation notes skip the base
 * handling. Roll state is shared by these methods and cleared through ResetRoll, and pad
 * velocities captured with the input are compared with ghostThreshold when a note is processed.
 */
using System;
using StrikeCore;
using UnityEngine;

/// <summary>
/// ドラム用プレイヤー
/// </summary>
public class DrumsPlayer : BasePlayer {
	/// <summary>
	/// Lane bits, one per input: four pads, three cymbals at 0x10 to 0x40, then Kick, DoubleKick
	/// and Aux. Each cymbal sits three bits above the tom with the same number, which the &gt;&gt;3
	/// collapse and the doubled-hit math in UpdateScoring rely on.
	/// </summary>
	public const ushort SnareFlag = 1;
	public const ushort Tom1Flag = 2;
	public const ushort Tom2Flag = 4;
	public const ushort Tom3Flag = 8;
	public const ushort Cymbal1Flag = 0x10;
	public const ushort Cymbal2Flag = 0x20;
	public const ushort Cymbal3Flag = 0x40;
	public const ushort AuxFlag = 0x200;
	public const ushort KickFlag = 0x80;
	public const ushort DoubleKickFlag = 0x100;
	/// <summary>
	/// KicksMask marks the hits that leave a roll alone in OnNoteHit and ProcessNoteEvent, and that
	/// can use HandleOverhit's kick grace.
	/// </summary>
	public const ushort TomsMask = Tom1Flag | Tom2Flag | Tom3Flag;
	public const ushort PadsMask = SnareFlag | Tom1Flag | Tom2Flag | Tom3Flag;
	public const ushort CymbalsMask = Cymbal1Flag | Cymbal2Flag | Cymbal3Flag;
	public const ushort KicksMask = KickFlag | DoubleKickFlag;

	private VelocitySettings velocities;

	/// <summary>
	/// All values are in seconds. ExpireWindow and ExpireLookahead bound ExpireOldNotes.
	/// RollRepeatWindow lets re-hits on roll lanes within 75 ms go straight to ProcessNoteEvent.
	/// The last two end a roll after its end note, or after a double-roll cycle stalls.
	/// </summary>
	private const double ExpireWindow = 0.25;
	private const double ExpireLookahead = 10.0;
	private const double RollRepeatWindow = 0.075;
	private const double RollEndTimeout = 0.5;
	private const double RollIdleTimeout = 0.75;

	/// <summary>
	/// A ghost note needs a velocity in [0, threshold); an accent needs one of at least the
	/// threshold.
	/// </summary>
	private uint ghostThreshold;

	/// <summary>
	/// When true, pads are read through ReadModifiedPad, where a modifier picks the tom or the
	/// cymbal, instead of through separate buttons.
	/// </summary>
	private bool modifierMode;

	private bool isProDrums;

	/// <summary>
	/// rollLanes holds every lane of the running roll. pendingRollLanes holds the lanes not yet hit
	/// in the current cycle and is refilled from rollLanes when it empties.
	/// </summary>
	private ushort rollLanes;
	private ushort pendingRollLanes;

	/// <summary>
	/// Taken from the DRUMS_LANE_DOUBLE flag of the most recent note that added lanes. It enables
	/// the idle timeout, the larger extra-hit allowance and the kick grace.
	/// </summary>
	private bool isDoubleRoll;

	/// <summary>
	/// Read by OnNoteHit's repeat window.
	/// </summary>
	private double lastRollHitTime;

	/// <summary>
	/// RollEndTimeout counts from this moment, when the lane-end note was processed.
	/// </summary>
	private double rollEndTime;

	/// <summary>
	/// Start of the current roll cycle. It restarts when all pending lanes are hit or a new lane
	/// joins the roll.
	/// </summary>
	private double rollCycleTime;

	/// <summary>
	/// Roll-lane notes that OnNoteHit processes before falling through to the base handling: 2, or
	/// 4 on a double roll.
	/// </summary>
	private uint rollExtraHits;

	/// <summary>
	/// Non-kick, non-roll notes processed during a roll; the third one ends the roll.
	/// </summary>
	private uint strayHits;

	/// <summary>
	/// One-time allowance for a kick overhit during a double roll, cleared by ResetRoll.
	/// </summary>
	private bool rollGraceUsed;

	private bool rollEnded;

	private bool leftyFlip;

	/// <summary>
	/// Freestyle latch kept by Update; while it is set, input only plays freestyle sounds.
	/// </summary>
	private bool inputLatched;

	/// <summary>
	/// Lane bits before the non-pro cymbal collapse, plus kick, so PlayFreestyleSounds can give
	/// each cymbal its own sound.
	/// </summary>
	private ushort rawInput;

	private Note lastHitNote;

	private bool latchEnabled = true;

	/// <summary>
	/// Lanes whose overhits HandleOverhit ignores in lefty mode while snare and Cymbal3 are both
	/// down.
	/// </summary>
	private uint graceMask = 65u;

	/// <summary>
	/// パッドごとの打鍵強さ
	/// </summary>
	private struct VelocitySettings {
		public int SnareVelocity;
		public int Tom1Velocity;
		public int Tom2Velocity;
		public int Tom3Velocity;
		public int KickVelocity;
		public int Cymbal1Velocity;
		public int Cymbal2Velocity;
		public int Cymbal3Velocity;

		/// <summary>
		/// -1 marks a pad with no measured velocity. PlayFreestyleSounds plays any negative value
		/// at 127, and the ghost and accent checks reject it.
		/// </summary>
		public void ResetVelocities() {
			SnareVelocity = Tom1Velocity = Tom2Velocity = Tom3Velocity = -1;
			KickVelocity = Cymbal1Velocity = Cymbal2Velocity = Cymbal3Velocity = -1;
		}
	}

	/// <summary>
	/// Roll state is cleared and profile values are read before base.Awake. The windows and flags
	/// set after it override anything base.Awake assigns. Precision mode narrows the hit window
	/// from 85 ms to 40 ms and the perfect window from 37.5 ms to 25 ms.
	/// </summary>
	protected override void Awake() {
		rollLanes = 0;
		pendingRollLanes = 0;
		isDoubleRoll = false;
		lastRollHitTime = 0.0;
		rollEndTime = 0.0;
		rollCycleTime = 0.0;
		rollExtraHits = 0;
		strayHits = 0;
		rollGraceUsed = false;
		rollEnded = false;
		lastHitNote = null;
		ghostThreshold = (uint) player.profile.ghostThreshold.CurrentValue;
		velocities.ResetVelocities();
		leftyFlip = player.profile.leftyFlip.GetBoolValue;
		base.Awake();
		isDrums = true;
		if (isPrecisionMode) {
			hitWindow = 0.04f;
			perfectWindow = 0.025f;
			trackSidebarLeft.SetSidebarColor(SidebarColorMode.PrecisionMode);
			trackSidebarRight.SetSidebarColor(SidebarColorMode.PrecisionMode);
		}
		else {
			hitWindow = 0.085f;
			perfectWindow = 0.0375f;
		}
		usesSustains = false;
		modifierMode = player.UsesModifierInput();
		isProDrums = player.profile.instrument == Instrument.ProDrums;
	}

	/// <summary>
	/// Builds laneInput only from buttons first pressed this frame. Inactive and remote players
	/// return before the clear, so they keep their previous bits.
	/// </summary>
	protected override void ProcessLaneInput() {
		if (!isActive) {
			return;
		}
		if (player.profile.isRemotePlayer) {
			return;
		}
		laneInput = 0;
		rawInput = 0;
		if (modifierMode) {
			ReadModifiedPad(1);
			ReadModifiedPad(2);
			ReadModifiedPad(3);
			ReadModifiedPad(0);
		}
		else {
			// Velocity maps the axis from [0.5, 1] onto [0, 127]. An axis of 0.75 gives 0.25×2×127
			// = 63.5, which Math.Round's default to-even rule makes 64. When velocityMode is -1,
			// -1 is stored instead.
			if (player.rewiredPlayer.GetButtonDown(1)) {
				var snareAxis = player.rewiredPlayer.GetAxis(1);
				velocities.SnareVelocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((snareAxis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= SnareFlag;
			}
			if (player.rewiredPlayer.GetButtonDown(2)) {
				var tom1Axis = player.rewiredPlayer.GetAxis(2);
				velocities.Tom1Velocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((tom1Axis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= Tom1Flag;
			}
			if (player.rewiredPlayer.GetButtonDown(3)) {
				var tom2Axis = player.rewiredPlayer.GetAxis(3);
				velocities.Tom2Velocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((tom2Axis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= Tom2Flag;
			}
			if (player.rewiredPlayer.GetButtonDown(0)) {
				var tom3Axis = player.rewiredPlayer.GetAxis(0);
				velocities.Tom3Velocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((tom3Axis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= Tom3Flag;
			}
			if (player.rewiredPlayer.GetButtonDown(37)) {
				var cymbal1Axis = player.rewiredPlayer.GetAxis(37);
				velocities.Cymbal1Velocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((cymbal1Axis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= Cymbal1Flag;
			}
			if (player.rewiredPlayer.GetButtonDown(38)) {
				var cymbal2Axis = player.rewiredPlayer.GetAxis(38);
				velocities.Cymbal2Velocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((cymbal2Axis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= Cymbal2Flag;
			}
			if (player.rewiredPlayer.GetButtonDown(39)) {
				var cymbal3Axis = player.rewiredPlayer.GetAxis(39);
				velocities.Cymbal3Velocity =
					(player.profile.velocityMode.CurrentValue == -1) ? -1 :
					(int) Math.Round((cymbal3Axis - 0.5f) * 2.0f * 127.0f, 0);
				laneInput |= Cymbal3Flag;
			}
		}

		// Mirroring happens before rawInput is copied, so freestyle sounds follow the mirrored
		// lanes too.
		if (leftyFlip) {
			laneInput = MirrorLaneBits(laneInput);
		}
		rawInput = laneInput;
		// Non-pro play has no cymbal lanes, so each cymbal bit shifts down three onto its tom:
		// Cymbal2 0x20 becomes Tom2 0x04. rawInput keeps the uncollapsed bits.
		if (!isProDrums) {
			laneInput = (ushort) ((laneInput & PadsMask) | ((laneInput & CymbalsMask) >> 3));
		}

		// Kick is added to both masks after mirroring and collapsing, and either action triggers
		// it.
		if (player.rewiredPlayer.GetButtonDown(4) ||
		    player.rewiredPlayer.GetButtonDown(24)) {
			laneInput |= KickFlag;
			rawInput |= KickFlag;
		}
	}

	/// <summary>
	/// 入力に合わせてフリー演奏の音を再生
	/// </summary>
	private void PlayFreestyleSounds() {
		// Each lane pressed in rawInput plays its cue at the stored velocity. A negative velocity,
		// meaning unset or an axis below its midpoint, plays at 127.
		if (!isActive) {
			return;
		}

		if ((rawInput & Tom3Flag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleTom3, (short)
				(velocities.Tom3Velocity < 0 ? 127 : velocities.Tom3Velocity));
		}
		if ((rawInput & Tom1Flag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleTom1, (short)
				(velocities.Tom1Velocity < 0 ? 127 : velocities.Tom1Velocity));
		}
		if ((rawInput & Tom2Flag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleTom2, (short)
				(velocities.Tom2Velocity < 0 ? 127 : velocities.Tom2Velocity));
		}
		if ((rawInput & SnareFlag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleSnare, (short)
				(velocities.SnareVelocity < 0 ? 127 : velocities.SnareVelocity));
		}
		if ((rawInput & Cymbal3Flag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleCymbal3, (short)
				(velocities.Cymbal3Velocity < 0 ? 127 : velocities.Cymbal3Velocity));
		}
		if ((rawInput & Cymbal1Flag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleCymbal1, (short)
				(velocities.Cymbal1Velocity < 0 ? 127 : velocities.Cymbal1Velocity));
		}
		if ((rawInput & Cymbal2Flag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleCymbal2, (short)
				(velocities.Cymbal2Velocity < 0 ? 127 : velocities.Cymbal2Velocity));
		}
		if ((rawInput & KickFlag) != 0) {
			BassAudioManager.Instance.PlayStemAtDefaultVolume(
				AudioCue.FreestyleKick, (short)
				(velocities.KickVelocity < 0 ? 127 : velocities.KickVelocity));
		}
	}

	/// <summary>
	/// All three checks are identical. Each is true when every bit of the note's mask is present,
	/// so extra bits never block a match: mask 0x03 with input 0x07 gives 0x03 == 0x03.
	/// </summary>
	protected override bool HasAllFlags(Note note, ushort input) {
		return (input & note.ButtonMask) == note.ButtonMask;
	}

	protected override bool HasAllLanes(Note note, ushort input) {
		return (input & note.ButtonMask) == note.ButtonMask;
	}

	protected override bool MatchesAllLanes(Note note, ushort input) {
		return (input & note.ButtonMask) == note.ButtonMask;
	}

	/// <summary>
	/// Tests against this frame's laneInput.
	/// </summary>
	protected override bool CanPlayNote(Note note) {
		return MatchesAllLanes(note, laneInput);
	}

	/// <summary>
	/// Base.OnNoteHit and SetStemVolume(false) on the note's drum stem run only when none of the
	/// early returns for activation or roll notes apply.
	/// </summary>
	public override void OnNoteHit(Note hitNote) {
		// A fill's activation note (drawn while there is star power to deploy) is not missed.
		if (isLocal && HasStarPower && hitNote.IsDrumActivation) {
			ProcessNoteEvent(hitNote);
			return;
		}

		// Inside a roll, the first 2 such notes (4 on a double roll) are processed as hits.
		// UpdateScoring zeroes rollExtraHits whenever a roll note is actually struck.
		if ((hitNote.ButtonMask & rollLanes) != 0) {
			if (rollExtraHits < (isDoubleRoll ? 4u : 2u)) {
				++rollExtraHits;
				ProcessNoteEvent(hitNote);
				return;
			}
		}

		// A double-lane note on a lane outside the current roll joins the roll and counts toward
		// its extra hits.
		if ((hitNote.Flags & Note.NoteFlags.DRUMS_LANE_DOUBLE) != 0
		    && rollLanes != 0
		    && (rollLanes & hitNote.ButtonMask) == 0) {
			StartRoll(hitNote);
			++rollExtraHits;
			ProcessNoteEvent(hitNote);
			return;
		}

		if ((hitNote.ButtonMask & rollLanes) != 0
		    && Clock.CurrentTime - lastRollHitTime < RollRepeatWindow) {
			ProcessNoteEvent(hitNote);
			return;
		}
		// Kick notes leave the roll intact; any other note that reaches this point ends it.
		if ((hitNote.ButtonMask & KicksMask) == 0) {
			ResetRoll();
		}

		base.OnNoteHit(hitNote);
		int stemIndex = BassAudioManager.GetDrumStemIndex(
			BassAudioManager.Instance.CountActiveStems(Chart.Instrument2.Drums), hitNote.IsDrumTom, hitNote.IsDrumCymbal,
			hitNote.ButtonMask == KickFlag,
			hitNote.IsDrumSnare);
		BassAudioManager.Instance.SetStemVolume(stemIndex, false);
	}

	public override void OnDisable() {
		base.OnDisable();
	}

	protected override void ProcessNoteEvent(Note note) {
		// Counts non-kick notes outside roll lanes while a roll runs; the third one resets the
		// roll.
		if ((note.ButtonMask & KicksMask) == 0
		    && rollLanes != 0
		    && (note.Flags & (Note.NoteFlags.DRUMS_LANE | Note.NoteFlags.DRUMS_LANE_DOUBLE)) == 0) {
			strayHits++;
			if (strayHits >= 3u) {
				ResetRoll();
			}
		}

		if ((note.Flags & Note.NoteFlags.DRUMS_LANE_END) != 0) {
			rollEnded = true;
			rollEndTime = Clock.CurrentTime;
		}

		var velocity = GetNoteVelocity(note);

		// With threshold 40, a velocity of 30 credits a ghost. With requireDynamics on, a mismatch
		// returns before the note is processed at all.
		if (note.IsDrumGhost) {
			if (velocity < ghostThreshold && velocity >= 0) {
				note.IsOpenNote = true;
				LogNote(note);
				ghostHits++;
			}
			else if (requireDynamics) {
				return;
			}
		}
		else if (note.IsDrumAccent) {
			if (velocity >= ghostThreshold && velocity >= 0) {
				note.IsOpenNote = true;
				LogNote(note);
				accentHits++;
			}
			else if (requireDynamics) {
				return;
			}
		}
		// Every processed note gets ForceHopo. UpdateScoring only triggers an activation note
		// whose ForceHopo is still false.
		note.ForceHopo = true;
		lastHitNote = note;

		var stemIndex = BassAudioManager.GetDrumStemIndex(
			BassAudioManager.Instance.CountActiveStems(Chart.Instrument2.Drums), note.IsDrumTom, note.IsDrumCymbal,
			note.ButtonMask == KickFlag,
			note.IsDrumSnare);
		BassAudioManager.Instance.SetStemVolume(stemIndex, true);

		hitSoundPending = false;

		base.ProcessNoteEvent(note);

		LogNote(note);

		UpdateNeck(note);
	}

	/// <summary>
	/// Latches when the input source reports freestyle and releases once notes are active. By
	/// precedence, activeNoteCount == 0 &amp;&amp; !overhitEnabled forms one term, so with no
	/// active notes but overhits enabled, UpdateScoring still runs and charges the presses as
	/// overhits.
	/// </summary>
	protected override void Update() {
		base.Update();
		if (latchEnabled
		    && InputSource.IsFreestyle
		    && !inputLatched) {
			inputLatched = true;
		}
		else if (inputLatched
		         && activeNoteCount != 0) {
			inputLatched = false;
		}
		if (InputSource.IsFreestyle
		    || inputLatched
		    || activeNoteCount == 0
		    && !overhitEnabled) {
			PlayFreestyleSounds();
			return;
		}

		// スコア処理
		UpdateScoring();
	}

	/// <summary>
	/// ノーツのパッドに対応する打鍵強さを取得する
	/// </summary>
	private int GetNoteVelocity(Note note) {
		// Only exact single-lane masks map to a pad. Chords, DoubleKick and Aux fall back to the
		// snare velocity.
		if (note.ButtonMask == SnareFlag) {
			return velocities.SnareVelocity;
		}
		if (note.ButtonMask == Tom1Flag) {
			return velocities.Tom1Velocity;
		}
		if (note.ButtonMask == Tom2Flag) {
			return velocities.Tom2Velocity;
		}
		if (note.ButtonMask == Tom3Flag) {
			return velocities.Tom3Velocity;
		}
		if (note.ButtonMask == KickFlag) {
			return velocities.KickVelocity;
		}
		if (note.ButtonMask == Cymbal1Flag) {
			return velocities.Cymbal1Velocity;
		}
		if (note.ButtonMask == Cymbal2Flag) {
			return velocities.Cymbal2Velocity;
		}
		if (note.ButtonMask == Cymbal3Flag) {
			return velocities.Cymbal3Velocity;
		}
		return velocities.SnareVelocity;
	}

	/// <summary>
	/// A modifier pressed in the same frame as the pad decides the lane. Held modifiers are used
	/// only if neither modifier was pressed this frame. Both can apply at once: pad action 2 with
	/// 40 and 41 held gives Tom1|Cymbal1.
	/// </summary>
	private void ReadModifiedPad(int padAction) {
		var modifierPressed = false;
		if (player.rewiredPlayer.GetButtonDown(padAction)) {
			if (player.rewiredPlayer.GetButtonDown(40)) {
				modifierPressed = true;
				laneInput |= GetLaneBitForButton(padAction, 40);
			}
			if (player.rewiredPlayer.GetButtonDown(41)) {
				modifierPressed = true;
				laneInput |= GetLaneBitForButton(padAction, 41);
			}
			if (!modifierPressed) {
				if (player.rewiredPlayer.GetButton(40)) {
					laneInput |= GetLaneBitForButton(padAction, 40);
				}
				if (player.rewiredPlayer.GetButton(41)) {
					laneInput |= GetLaneBitForButton(padAction, 41);
				}
			}
		}
	}

	/// <summary>
	/// Replaces laneInput with the first active note's lanes, using ChordMask when the note is
	/// disjoint. For a single-lane ghost or accent note it stores a velocity that passes
	/// ProcessNoteEvent's check: ghostThreshold−1 for ghosts (39 for a threshold of 40) and 127 for
	/// accents.
	/// </summary>
	protected override void ApplyLaneVelocities() {
		laneInput = 0;
		if (activeNoteCount == 0) {
			return;
		}

		var firstNote = activeNotes[0];
		var bits = BitOps.SetBits(firstNote.IsDisjoint
			                          ? firstNote.ChordMask
			                          : firstNote.ButtonMask).Enumerate();
		while (bits.MoveNext()) {
			var bit = (ushort) bits.Current;
			laneInput |= bit;
		}

		if (firstNote.IsDrumAccent || firstNote.IsDrumGhost) {
			var velocity = firstNote.IsDrumGhost ? (int) ghostThreshold - 1 :
				firstNote.IsDrumAccent ? 127 : 0;
			switch (firstNote.ButtonMask) {
				case SnareFlag:
					velocities.SnareVelocity = velocity;
					break;
				case Tom1Flag:
					velocities.Tom1Velocity = velocity;
					break;
				case Tom2Flag:
					velocities.Tom2Velocity = velocity;
					break;
				case Tom3Flag:
					velocities.Tom3Velocity = velocity;
					break;
				case Cymbal1Flag:
					velocities.Cymbal1Velocity = velocity;
					break;
				case KickFlag:
					velocities.KickVelocity = velocity;
					break;
				case Cymbal2Flag:
					velocities.Cymbal2Velocity = velocity;
					break;
				case Cymbal3Flag:
					velocities.Cymbal3Velocity = velocity;
					break;
			}
		}
	}

	// 左右反転時の入力ビットの入れ替え
	internal static ushort MirrorLaneBits(ushort input) {
		// Swaps Snare with Tom3, Tom1 with Tom2 and Cymbal1 with Cymbal2, while Cymbal3 and Kick
		// keep their bits. DoubleKick and Aux are not carried over. Example: 0x11 (Snare|Cymbal1)
		// becomes 0x28 (Tom3|Cymbal2).
		ushort flipped = 0;
		if ((input & Tom3Flag) != 0) {
			flipped |= SnareFlag;
		}
		if ((input & Tom1Flag) != 0) {
			flipped |= Tom2Flag;
		}
		if ((input & Tom2Flag) != 0) {
			flipped |= Tom1Flag;
		}
		if ((input & SnareFlag) != 0) {
			flipped |= Tom3Flag;
		}
		if ((input & Cymbal3Flag) != 0) {
			flipped |= Cymbal3Flag;
		}
		if ((input & Cymbal1Flag) != 0) {
			flipped |= Cymbal2Flag;
		}
		if ((input & Cymbal2Flag) != 0) {
			flipped |= Cymbal1Flag;
		}
		if ((input & KickFlag) != 0) {
			flipped |= KickFlag;
		}
		return flipped;
	}

	/// <summary>
	/// 和音がシンバルのみ、またはパッドのみで構成されているか
	/// </summary>
	private static bool IsUniformChord(Note note) {
		// Kick bits are ignored, so Tom1 with Kick counts as uniform, while Tom1 with Cymbal1 does
		// not.
		var chordMask = note.ChordMask;
		var cymbals = chordMask & CymbalsMask;
		var pads = chordMask & PadsMask;
		return (cymbals != 0 && pads == 0)
		       || (pads != 0 && cymbals == 0);
	}

	protected override float MapSlidePosition(float position) {
		// Converts to milliseconds, applies a quadratic curve and converts back. At position 0 the
		// result is 0.013 in precision mode and -0.02 otherwise.
		position *= 1000.0f;
		if (isPrecisionMode) {
			return (float) (13.0
			                - (-0.04 * position - 0.0004 * Math.Pow(position, 2.0)) * 12.4805915) /
			       1000.0f;
		}
		return (float) (-20.0
		                + (0.0110924369747899 * position - 2.628539e-05 * Math.Pow(position, 2.0)) * 170.0) / 1000.0f;
	}

	public void ExpireOldNotes(double currentTime) {
		// Stops at the first entry more than ExpireLookahead past currentTime. An earlier entry
		// that falls before currentTime + OffsetY, or within 0.25 s, loses IsReady and
		// PENDING_SYNC: at time 100, OffsetX 100.2 < 100.25 expires.
		foreach (var state in netPlayers) {
			if (state.OffsetX > currentTime + ExpireLookahead) {
				return;
			}

			if (state.OffsetX < currentTime + state.OffsetY ||
			    state.OffsetX < currentTime + ExpireWindow) {
				state.IsReady = false;
				state.Info.Flags &= ~Note.NoteFlags.PENDING_SYNC;
			}
		}
	}

	internal static ushort GetLaneBitForButton(int padAction, int modifierAction) {
		// Pad action 1 always yields snare. Actions 2, 3 and 0 yield Tom1 to Tom3 with modifier
		// 40, or Cymbal1 to Cymbal3 with 41. Any other pair yields 0.
		if (padAction == 1) {
			return SnareFlag;
		}
		if (padAction == 2) {
			if (modifierAction == 40) {
				return Tom1Flag;
			}
			if (modifierAction == 41) {
				return Cymbal1Flag;
			}
		}
		else if (padAction == 3) {
			if (modifierAction == 40) {
				return Tom2Flag;
			}
			if (modifierAction == 41) {
				return Cymbal2Flag;
			}
		}
		else if (padAction == 0) {
			if (modifierAction == 40) {
				return Tom3Flag;
			}
			if (modifierAction == 41) {
				return Cymbal3Flag;
			}
		}
		return 0;
	}

	protected override void OnBeatCrossed(float delta, bool force) {
		// ExpireOldNotes runs once per beat, when beatProgress passes 0.5 within this delta, and
		// not while paused. The base call always receives force = true.
		if (beatProgress < 0.5f && beatProgress + delta >= 0.5f && !isPaused) {
			ExpireOldNotes(Clock.CurrentTime);
		}

		base.OnBeatCrossed(delta, true);
	}

	private void RegisterRollHit(ushort lanes) {
		// With rollLanes Snare|Tom1, a snare hit leaves 0x02 pending. The Tom1 hit then empties
		// it, which restarts rollCycleTime and refills pending to 0x03.
		lastRollHitTime = Clock.CurrentTime;
		pendingRollLanes &= (ushort) ~lanes;

		if (pendingRollLanes == 0) {
			rollCycleTime = Clock.CurrentTime;
			pendingRollLanes = rollLanes;
		}
	}

	/// <summary>
	/// スコア処理
	/// </summary>
	private void UpdateScoring() {
		// consumed collects the lane bits already credited this frame, so one press hits at most
		// one chord note per lane. The bits still unconsumed at the end are overhits.
		ushort consumed = 0;
		Note activationNote = null;
		if (activeNoteCount > 0) {
			foreach (var note in EnumerableRanges.EnumerateRange(activeNotes, 0, activeNoteCount - 1)) {
				if (note == null) {
					continue;
				}
				var hitOffset = note.Start - Clock.CurrentTime;
				var uniformChord = modifierMode && IsUniformChord(note);
				var chord = note.Chord.Enumerate();
				while (chord.MoveNext()) {
					var chordNote = chord.Current;
					if (chordNote.IsForced) {
						continue;
					}
					if ((chordNote.Flags & Note.NoteFlags.DRUM_ACTIVATION) != 0) {
						activationNote = chordNote;
					}

					// Equals laneInput with the consumed bits removed.
					var newInput = (ushort) ((laneInput ^ consumed) & laneInput);
					// Bit n is set when both Tom(n+1) and Cymbal(n+1) are pressed, since >>4
					// aligns the cymbals and >>1 the toms onto bits 0 to 2. Tom2|Cymbal2 = 0x24
					// gives 0x02 & 0x12 & 7 = 2, and doubledMask expands that back to 0x24.
					var doubled =
						(ushort) ((newInput >> 4) & (newInput >> 1) & 7);
					var doubledMask = (ushort) (doubled << 1 | doubled << 4);
					var isHit = false;

					if (modifierMode) {
						// In a pads-only or cymbals-only chord, a tom-plus-cymbal pair charges
						// newInput as an overhit and consumes the pair. A note on those lanes is
						// then skipped.
						if (uniformChord
						    && doubled != 0) {
							HandleOverhit(newInput);
							consumed |= doubledMask;
							if ((chordNote.ButtonMask & doubledMask) != 0) {
								continue;
							}
						}
						// A note on a doubled lane takes both the tom and its cymbal. For Cymbal2
						// (0x20), collapsed is 0x04, and consumed gains 0x24 limited to the
						// pressed lanes, so the pair credits a single note.
						if ((chordNote.ButtonMask & doubledMask) != 0) {
							isHit = true;
							var collapsed =
								(ushort) ((chordNote.ButtonMask & PadsMask) |
								          (chordNote.ButtonMask & CymbalsMask) >> 3);
							consumed |= (ushort) ((collapsed | ((collapsed << 3) & CymbalsMask)) &
							                      laneInput);
						}
						else if ((newInput & chordNote.ButtonMask) != 0) {
							isHit = true;
							consumed |= chordNote.ButtonMask;
						}
					}
					else if ((newInput & chordNote.ButtonMask) != 0) {
						isHit = true;
						consumed |= chordNote.ButtonMask;
					}

					// Star power activates only for local players who are not bots. Roll notes
					// zero the extra-hit and stray counters, advance the cycle and start or extend
					// the roll before the note is processed.
					if (isHit) {
						if (!player.isBot
						    && isLocal
						    && chordNote.IsDrumActivation) {
							ActivateStarPower();
						}
						if ((chordNote.Flags & (Note.NoteFlags.DRUMS_LANE | Note.NoteFlags.DRUMS_LANE_DOUBLE)) != 0) {
							rollExtraHits = 0;
							strayHits = 0;
							RegisterRollHit(chordNote.ButtonMask);
							StartRoll(chordNote);
						}
						// hitOffset is the note start minus now, so it is positive when the hit is
						// early.
						lastHitOffset =
							(float) hitOffset;
						RecordHitOffset();
						ProcessNoteEvent(chordNote);
					}
				}
			}
		}

		// A roll ends RollEndTimeout after its end note. A double roll that completes no cycle
		// within RollIdleTimeout breaks the combo.
		if (Clock.CurrentTime - rollEndTime > RollEndTimeout
		    && rollLanes != 0
		    && rollEnded) {
			ResetRoll();
		}
		if (Clock.CurrentTime - rollCycleTime > RollIdleTimeout
		    && rollLanes != 0
		    && isDoubleRoll
		    && !rollEnded) {
			BreakCombo(true);
			ResetRoll();
		}

		// Leftover input while an unhit activation note of a live fill is pending triggers that
		// note, and no overhit is charged.
		if (activationNote != null
		    && !activationNote.ForceHopo
		    && isLocal
		    && HasStarPower
		    && (laneInput ^ consumed) != 0
		    && overhitEnabled) {
			if ((activationNote.Flags & (Note.NoteFlags.DRUMS_LANE | Note.NoteFlags.DRUMS_LANE_DOUBLE)) != 0) {
				rollExtraHits = 0;
				strayHits = 0;
				RegisterRollHit(activationNote.ButtonMask);
				StartRoll(activationNote);
			}
			ProcessNoteEvent(activationNote);
			return;
		}

		// Press bits left unconsumed by any note are charged through HandleOverhit when overhits
		// are enabled.
		if ((laneInput ^ consumed) != 0 && overhitEnabled) {
			HandleOverhit((ushort) (laneInput ^ consumed));
		}
	}

	/// <summary>
	/// Passes the star-power state to the neck; kick notes also shake the track.
	/// </summary>
	protected void UpdateNeck(Note note) {
		if (isStarPowerActive) {
			neckController.SetNeckState(note, true, false);
		}
		else {
			neckController.SetNeckState(note, false, false);
		}

		if (note.ButtonMask == KickFlag) {
			trackBouncer.ShakeBy(new Vector3(0, 0.0225f, 0), 0.25f);
		}
	}

	/// <summary>
	/// A finished roll is cleared first. A note on new lanes adds them to both roll masks and
	/// restarts the cycle timer; a note on existing lanes changes nothing.
	/// </summary>
	private void StartRoll(Note rollNote) {
		if (rollEnded) {
			ResetRoll();
		}

		if ((rollLanes & rollNote.ButtonMask) == 0) {
			isDoubleRoll = (rollNote.Flags & Note.NoteFlags.DRUMS_LANE_DOUBLE) != 0;
			rollEnded = false;
			rollLanes |= rollNote.ButtonMask;
			pendingRollLanes |= rollNote.ButtonMask;
			rollCycleTime = Clock.CurrentTime;
		}
	}

	/// <summary>
	/// An overhit is forgiven in three cases: every lane belongs to the roll (it counts as a roll
	/// hit), it is the first kick overhit in a double roll, or it overlaps graceMask in lefty mode
	/// with snare and Cymbal3 down. Otherwise the roll ends, the combo breaks and overhitCount
	/// rises.
	/// </summary>
	private void HandleOverhit(ushort lanes) {
		if ((lanes & rollLanes) == lanes) {
			RegisterRollHit(lanes);
			rollExtraHits = 0;
			return;
		}
		if (rollLanes != 0 && isDoubleRoll && !rollGraceUsed
		    && (lanes & KicksMask) != 0) {
			rollGraceUsed = true;
			rollExtraHits = 0;
			return;
		}
		if (leftyFlip
		    && (laneInput & SnareFlag) == SnareFlag
		    && (laneInput & Cymbal3Flag) == Cymbal3Flag
		    && lanes != 0
		    && (lanes & graceMask) != 0) {
			return;
		}
		ResetRoll();
		BreakCombo(true);
		overhitCount++;
	}

	/// <summary>
	/// Clears the roll lanes and flags but keeps the time stamps and rollExtraHits; the hit paths
	/// reset rollExtraHits themselves.
	/// </summary>
	private void ResetRoll() {
		strayHits = 0;
		rollLanes = 0;
		pendingRollLanes = 0;
		isDoubleRoll = false;
		rollGraceUsed = false;
		rollEnded = false;
	}
}
