/*
 * Pairs a primary note with an optional secondary note, and keeps its own start, duration, tick
 * and index. The combined button mask adds the secondary note's buttons only when UseSecondary is
 * set.
 */
using System;
using UnityEngine;

public class MergedNote : ChartItem
{
	private float start;

	private float duration;

	private bool useSecondary;

	private uint tick;

	private int index;

	private Note primaryNote;

	private Note secondaryNote;

	public float Duration
	{
		get
		{
			return duration;
		}
		set
		{
			duration = value;
		}
	}

	public Note SecondaryNote
	{
		get
		{
			return secondaryNote;
		}
		set
		{
			secondaryNote = value;
		}
	}

	public bool UseSecondary
	{
		get
		{
			return useSecondary;
		}
		set
		{
			useSecondary = value;
		}
	}

	public Note PrimaryNote
	{
		get
		{
			return primaryNote;
		}
		set
		{
			primaryNote = value;
		}
	}

	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	/// <summary>
	/// PrimaryNote must be set, and SecondaryNote must be set whenever UseSecondary is true.
	/// Example: masks 0x1 and 0x4 with UseSecondary give 0x5.
	/// </summary>
	public ushort ButtonMask
	{
		get
		{
			return (ushort)(PrimaryNote.ButtonMask | (UseSecondary ? SecondaryNote.ButtonMask : 0));
		}
	}

	public uint Tick
	{
		get
		{
			return tick;
		}
		set
		{
			tick = value;
		}
	}

	public float Start
	{
		get
		{
			return start;
		}
		set
		{
			start = value;
		}
	}
}
