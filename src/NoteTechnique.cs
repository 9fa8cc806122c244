using System;
using System.Collections.Generic;

/// <summary>
/// One note row of a track as the chart file gives it. Notes at one tick that are played as one
/// (same sustain on guitar) share a ChordRoot and are stored next to each other; ButtonMask is the
/// lane mask of that whole group (bits 0-4 the five frets, 0x20 open).
/// </summary>
public class NoteTechnique : Envelope
{
	public enum RawFret
	{
		OPEN,
		W1,
		W2,
		W3,
		B1,
		B2,
		B3,
		KICK_ORANGE,
		DOUBLEKICK_ORANGE,
		TOM_RED,
		TOM_YELLOW,
		TOM_BLUE,
		TOM_GREEN,
		CYM_YELLOW,
		CYM_BLUE,
		CYM_GREEN,
		FIVELANE_DRUM_GREEN
	}

	public enum Technique
	{
		Strum,
		Hopo,
		Tap
	}

	[Flags]
	public enum TechniqueFlags
	{
		NONE = 0x0,
		CHORD = 0x1,
		DISJOINT = 0x2,
		DISCO = 0x4,
		FLAM = 0x8,
		ACCENT = 0x10,
		GHOST = 0x20
	}

	public RawFret Fret;

	public TechniqueFlags Flags;

	public int ButtonMask;

	public uint SustainLength;

	public Technique NoteType;

	public NoteTechnique ChordRoot;

	internal List<NoteTechnique> ChordNotes;

	public NoteTechnique(uint tick, RawFret fret, int buttonMask, uint sustainLength) : base(tick)
	{
		Fret = fret;
		ButtonMask = buttonMask;
		SustainLength = sustainLength;
		ChordRoot = this;
	}

	/// <summary>
	/// The notes played together with this one as a single note, this one included.
	/// </summary>
	public List<NoteTechnique> GetChordNotes()
	{
		return ChordRoot.ChordNotes;
	}

	public bool IsChord => (Flags & TechniqueFlags.CHORD) != 0;

	public bool IsDisjoint => (Flags & TechniqueFlags.DISJOINT) != 0;

	public bool IsDisco => (Flags & TechniqueFlags.DISCO) != 0;

	public bool IsFlam => (Flags & TechniqueFlags.FLAM) != 0;

	public bool IsDrumAccent => (Flags & TechniqueFlags.ACCENT) != 0;

	public bool IsDrumGhost => (Flags & TechniqueFlags.GHOST) != 0;

	public bool IsTom => Fret == RawFret.TOM_RED || Fret == RawFret.TOM_YELLOW || Fret == RawFret.TOM_BLUE || Fret == RawFret.TOM_GREEN || Fret == RawFret.FIVELANE_DRUM_GREEN;

	public bool IsCymbal => Fret == RawFret.CYM_YELLOW || Fret == RawFret.CYM_BLUE || Fret == RawFret.CYM_GREEN;
}
