/*
 * Steps two shared animation frame counters, FrameIndex and AltFrameIndex, by elapsed time, at
 * rates read once in Start from the NoteAnimation and StarAnimation settings. Each public method
 * adds Time.deltaTime to both per-instance timers and then spends whole intervals. The variants
 * differ only in which counter moves and whether it wraps to 0 or 1. Start must run before any of
 * them so that the intervals hold their rates.
 */
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;

public class NoteAnimator : MonoBehaviour
{
	public void AdvanceFramesLoop()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		// Whole intervals are drained and the remainder is carried over, so a slow frame advances
		// several steps. At a rate of 20 the interval is 0.05, and a deltaTime of 0.12 gives two
		// steps with 0.02 left for the next call.
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			FrameIndex++;
			// Wraps only on exactly frameCount, so after the first wrap this counter runs from 1
			// to 15, and 0 is reached only before that first wrap.
			if (FrameIndex == frameCount)
			{
				FrameIndex = 1;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex++;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 0;
			}
		}
	}

	public void UpdateAltFramesOnly()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			// The timer is still drained here so it cannot pile up, while FrameIndex stays where
			// it is.
			FrameIndex += 0;
			if (FrameIndex == frameCount)
			{
				FrameIndex = 0;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex++;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 0;
			}
		}
	}

	private void Start()
	{
		// A rate of 0 makes the interval positive infinity, so the loops never run and the
		// counters stay fixed.
		frameInterval = 1f / (float)GlobalVariables.Instance.NoteAnimation.CurrentValue;
		altFrameInterval = 1f / (float)GlobalVariables.Instance.StarAnimation.CurrentValue;
	}

	public void AdvanceFramesCycle()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			FrameIndex++;
			if (FrameIndex == frameCount)
			{
				FrameIndex = 1;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex += 0;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 1;
			}
		}
	}

	public void HoldFrames()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			FrameIndex += 0;
			if (FrameIndex == frameCount)
			{
				FrameIndex = 0;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex += 0;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 0;
			}
		}
	}

	public void UpdateFramesWrapZero()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			FrameIndex++;
			if (FrameIndex == frameCount)
			{
				FrameIndex = 0;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex++;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 0;
			}
		}
	}

	public void AdvanceFramesWrapOne()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			FrameIndex++;
			if (FrameIndex == frameCount)
			{
				FrameIndex = 1;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex += 0;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 1;
			}
		}
	}

	public void HoldFramesAltOne()
	{
		frameTimer += Time.deltaTime;
		altFrameTimer += Time.deltaTime;
		while (frameTimer >= frameInterval)
		{
			frameTimer -= frameInterval;
			FrameIndex += 0;
			if (FrameIndex == frameCount)
			{
				FrameIndex = 0;
			}
		}
		while (altFrameTimer >= altFrameInterval)
		{
			altFrameTimer -= altFrameInterval;
			AltFrameIndex += 0;
			if (AltFrameIndex == frameCount)
			{
				AltFrameIndex = 1;
			}
		}
	}

	public static float DefaultFrameInterval;

	public static float DefaultAltFrameInterval;

	private float altFrameInterval;

	private float frameInterval;

	private float altFrameTimer;

	private float frameTimer;

	/// <summary>
	/// Static, so every NoteAnimator shares it, and each instance that calls an advancing method
	/// steps it again.
	/// </summary>
	public static int FrameIndex;

	/// <summary>
	/// Both counters wrap against this same count.
	/// </summary>
	private int frameCount = 16;

	public static int AltFrameIndex;
}
