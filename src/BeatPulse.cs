/*
 * Turns song time into a position within the current beat of the highway's beat list; Start
 * disables itself with under two beats, and Update advances beats as time passes.
 */
using UnityEngine;

public class BeatPulse : MonoBehaviour
{
	private GameManager gameManager;

	public Highway Track;

	public float BeatProgress;

	private float currentBeatTime;

	private float nextBeatTime;

	private float beatLength;

	private float lastSongTime;

	private int beatIndex = -1;

	private void AdvanceBeat()
	{
		beatIndex++;
		currentBeatTime = Track.beatTimes[beatIndex];
		nextBeatTime = Track.beatTimes[beatIndex + 1];
		beatLength = nextBeatTime - currentBeatTime;
	}

	private void Update()
	{
		if (!(gameManager.songTime < 0.0))
		{
			if (gameManager.songTime < lastSongTime)
			{
				return;
			}
			// Stops while beatIndex + 1 is the last entry, so AdvanceBeat never indexes past the
			// list.
			while (beatIndex + 2 < Track.beatTimes.Count)
			{
				if (nextBeatTime <= gameManager.songTime)
				{
					AdvanceBeat();
				}
				else
				{
					break;
				}
			}
			// Runs from 0 toward -1 across a beat: beats at 1.0 and 1.5 with song time 1.25 give
			// -0.5.
			BeatProgress = (currentBeatTime - (float)gameManager.songTime) / beatLength;
			lastSongTime = (float)gameManager.songTime;
		}
	}

	private void Start()
	{
		gameManager = Object.FindObjectOfType<GameManager>();
		Track = gameManager.Highway;
		if (Track.BeatCount < 2L)
		{
			base.enabled = false;
			return;
		}
		AdvanceBeat();
	}
}
