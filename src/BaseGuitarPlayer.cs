using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fretted highway (five-fret or six-fret). Each frame the player polls the held frets, then a strum hits the first
/// note in the window whose frets match; a hammer-on or pull-off hits on a fret change while the streak holds, a tap
/// on any fret change. Sustains score while their frets stay held. GuitarPlayer and GHLPlayer name the same slots
/// differently (PollInputButtons/ReadFretInput, heldButtons/currentMask, CanHoldTo/IsNoteAllowed, RaiseHitEvent/
/// ApplyShiftThreeMask, NeutralState/NoteFlag): the default of one name calls the other, so either override runs.
/// </summary>
public abstract class BaseGuitarPlayer : BasePlayer
{
	public const int StrumUpAction = 5;

	public const int StrumDownAction = 14;

	protected ushort heldButtons;

	protected int openNoteMode;

	protected bool anchoringEnabled = true;

	/// <summary>
	/// The sustains being held, as the highway draws them.
	/// </summary>
	public List<Note> NoteIndices = new List<Note>();

	public float WhammyValue;

	private ushort lastHeldButtons;

	private double lastHopoHitTime = double.MinValue;

	private float sustainPoints;

	private bool raisingHit;

	protected ushort currentMask
	{
		get { return heldButtons; }
		set { heldButtons = value; }
	}

	protected int lastButtonMode
	{
		get { return openNoteMode; }
		set { openNoteMode = value; }
	}

	protected bool allowExtended
	{
		get { return anchoringEnabled; }
		set { anchoringEnabled = value; }
	}

	public List<Note> ʽʽʼʼʻʾʼʾʲˁʷ => NoteIndices;

	public float ʻʸʾʷʲʺʸʺʿˁʹ => StarPowerAmount;

	public float ʹʷʷʿʻˀˁˁˀʲʼ => WhammyValue;

	/// <summary>
	/// The mask of an open strum (no fret held); GHLPlayer names it NoteFlag.
	/// </summary>
	public virtual ushort NeutralState => NoteFlag;

	public virtual ushort NoteFlag => 64;

	public virtual ushort ChannelId()
	{
		return 0;
	}

	public virtual ushort InvalidState()
	{
		return 0;
	}

	public virtual ushort GetDefaultMask()
	{
		return 0;
	}

	public virtual ushort GetAltMask()
	{
		return 0;
	}

	/// <summary>
	/// Finishes the frame's poll: with no fret held the mask is the open strum, and the neck shows the held frets.
	/// </summary>
	protected override void ReadFretInput()
	{
		if (heldButtons == 0)
		{
			heldButtons = NeutralState;
		}
		if (neckController != null)
		{
			neckController.SetNeckAngle(heldButtons);
		}
	}

	protected virtual void PollAltButtons()
	{
	}

	protected virtual void PollSecondaryButtons()
	{
	}

	protected virtual void PollTertiaryButtons()
	{
	}

	protected virtual void PollQuaternaryButtons()
	{
	}

	protected virtual void ReadButtonInput()
	{
	}

	protected virtual void ReadStrumInput()
	{
	}

	protected virtual void ReadTapInput()
	{
	}

	/// <summary>
	/// Whether the held frets play the note; GHLPlayer names it IsNoteAllowed.
	/// </summary>
	protected virtual bool CanHoldTo(Note note, ushort buttons)
	{
		return IsNoteAllowed(note, buttons);
	}

	protected virtual bool IsNoteAllowed(Note note, ushort buttons)
	{
		return buttons == (note.IsDisjoint ? note.ChordMask : note.ButtonMask);
	}

	protected virtual bool CanTransitionTo(Note note, ushort buttons)
	{
		return CanHoldTo(note, buttons);
	}

	protected virtual bool CanAdvanceTo(Note note, ushort buttons)
	{
		return CanHoldTo(note, buttons);
	}

	protected virtual bool CanReleaseTo(Note note, ushort buttons)
	{
		return CanHoldTo(note, buttons);
	}

	protected virtual bool CanSustainTo(Note note, ushort buttons)
	{
		return CanHoldTo(note, buttons);
	}

	protected virtual bool IsChordAllowed(Note note, ushort buttons)
	{
		return IsNoteAllowed(note, buttons);
	}

	protected virtual bool IsStrumAllowed(Note note, ushort buttons)
	{
		return IsNoteAllowed(note, buttons);
	}

	protected virtual bool IsTapAllowed(Note note, ushort buttons)
	{
		return IsNoteAllowed(note, buttons);
	}

	protected virtual bool IsHopoAllowed(Note note, ushort buttons)
	{
		return IsNoteAllowed(note, buttons);
	}

	/// <summary>
	/// Tells the highway a note was hit; GHLPlayer names it ApplyShiftThreeMask.
	/// </summary>
	protected virtual void RaiseHitEvent(Note note)
	{
		ApplyShiftThreeMask(note);
	}

	protected virtual void ApplyShiftThreeMask(Note note)
	{
		RaiseStateEvent(note);
	}

	protected virtual void ApplyShiftOneMask(Note note)
	{
	}

	protected virtual void ApplyShiftTwoMask(Note note)
	{
	}

	protected virtual void ApplyShiftSevenMask(Note note)
	{
	}

	/// <summary>
	/// The neck shows a note whose state changed (hit, released or dropped).
	/// </summary>
	protected virtual void RaiseStateEvent(Note note)
	{
		if (neckController != null && raisingHit)
		{
			neckController.SetNeckState(note, true, false);
		}
	}

	protected virtual void RaiseReleaseEvent(Note note)
	{
		RaiseStateEvent(note);
		Clock.NoteDispatcher.OnNoteEvent(this, note, note.ButtonMask);
	}

	protected virtual void RaiseBreakEvent(Note note)
	{
		RaiseStateEvent(note);
		Clock.NoteDispatcher.OnNoteEvent(this, note, note.ButtonMask);
	}

	/// <summary>
	/// The bot holds the frets of the next note and strums as it reaches the strike line.
	/// </summary>
	protected override void ApplyLaneVelocities()
	{
		if (activeNoteCount > 0)
		{
			Note next = activeNotes[0];
			heldButtons = next.IsDisjoint ? next.ChordMask : next.ButtonMask;
		}
		else if (NoteIndices.Count > 0)
		{
			heldButtons = NoteIndices[0].IsDisjoint ? NoteIndices[0].ChordMask : NoteIndices[0].ButtonMask;
		}
		if (neckController != null)
		{
			neckController.SetNeckAngle(heldButtons);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (gameManager == null || Notes == null || isPaused || !canPlay && !inputEnabled)
		{
			return;
		}
		double time = Clock.CurrentTime;
		bool bot = Slot.IsBot();
		bool strummed;
		if (bot)
		{
			strummed = activeNoteCount > 0 && activeNotes[0].Start <= time;
		}
		else
		{
			strummed = inputEnabled && isLocal && Slot.RewiredPlayer != null && (Slot.RewiredPlayer.GetButtonDown(StrumUpAction) || Slot.RewiredPlayer.GetButtonDown(StrumDownAction));
		}
		bool fretsChanged = heldButtons != lastHeldButtons;
		lastHeldButtons = heldButtons;
		Note target = activeNoteCount > 0 ? activeNotes[0] : null;
		if (strummed)
		{
			if (target != null && CanHoldTo(target, heldButtons))
			{
				HitNote(target, time);
			}
			else if (time - lastHopoHitTime > hitWindow)
			{
				// A strum with nothing to play (or the wrong frets) is an overstrum.
				BreakCombo(true);
				overhitCount++;
				if (useStemEffects && BassAudioManager.Instance != null)
				{
					BassAudioManager.Instance.SetInstrumentEnabled(Slot.Entity.Stem, false);
				}
			}
		}
		else if (fretsChanged && target != null && (target.IsTap || target.IsHopo && Combo > 0) && CanHoldTo(target, heldButtons))
		{
			HitNote(target, time);
			lastHopoHitTime = time;
		}
		UpdateSustains(time, bot);
	}

	private void HitNote(Note head, double time)
	{
		lastHitOffset = (float)(head.Start - time);
		RecordHitOffset();
		Note.ChordEnumerator chord = head.Chord.Enumerate();
		while (chord.MoveNext())
		{
			Note note = chord.Current;
			ProcessNoteEvent(note);
			if (usesSustains && note.Duration > 0f)
			{
				note.IsHeld = true;
				NoteIndices.Add(note);
			}
		}
		raisingHit = true;
		RaiseHitEvent(head);
		raisingHit = false;
		activeNotes.Remove(head);
		activeNoteCount = activeNotes.Count;
	}

	private void UpdateSustains(double time, bool bot)
	{
		WhammyValue = 0f;
		for (int i = NoteIndices.Count - 1; i >= 0; i--)
		{
			Note note = NoteIndices[i];
			if (time >= note.EndTime)
			{
				note.IsHeld = false;
				NoteIndices.RemoveAt(i);
				RaiseReleaseEvent(note);
				continue;
			}
			if (!bot && !CanHoldTo(note, heldButtons))
			{
				// Let go too early: the rest of the tail is dropped.
				note.IsHeld = false;
				note.ForceTap = true;
				NoteIndices.RemoveAt(i);
				RaiseBreakEvent(note);
				continue;
			}
			sustainPoints += Time.deltaTime * SustainPointsPerSecond * Multiplier;
		}
		if (sustainPoints >= 1f)
		{
			Score += (int)sustainPoints;
			sustainPoints -= (int)sustainPoints;
		}
	}

	public override void ResetState()
	{
		base.ResetState();
		NoteIndices.Clear();
		sustainPoints = 0f;
		lastHopoHitTime = double.MinValue;
	}
}
