using System;
using StrikeCore;

/// <summary>
/// Maps a fret to the highway part (sustain flame) that shows it; an instance takes the steps of 1/200 s that
/// GameManager adds on frames faster than 200 per second.
/// </summary>
public class FretMapper : IDisposable
{
	public float Accumulated;

	private GameManager owner;

	private bool running;

	public FretMapper(GameManager owner)
	{
		this.owner = owner;
	}

	/// <summary>
	/// Frets 0-4 are their own parts and 5 the open lane; a six-fret highway shows a black and a white fret on one of
	/// three lanes, and the open lane as the fourth.
	/// </summary>
	public static int GetFretPartIndex(int fret, Instrument instrument)
	{
		if (instrument == Instrument.GHLGuitar || instrument == Instrument.GHLBass)
		{
			return fret >= 5 ? 3 : fret % 3;
		}
		return fret;
	}

	public static int ʽʹʳʻʼʹʵʻʵʾʺ(int fret, Instrument instrument)
	{
		return GetFretPartIndex(fret, instrument);
	}

	public void Begin()
	{
		Accumulated = 0f;
		running = true;
	}

	/// <summary>
	/// Drops every whole step accumulated so far.
	/// </summary>
	public void Refresh()
	{
		if (!running || owner == null)
		{
			return;
		}
		while (Accumulated >= 1f)
		{
			Accumulated -= 1f;
		}
	}

	public void Dispose()
	{
		running = false;
		owner = null;
	}
}
