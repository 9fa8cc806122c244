using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flashes of the video calibration, on the Calibrator's object: the flash object is shown for a moment when
/// each beat comes up on the Calibrator's clock. NextBeatIndex is the beat that taps are judged against from now on
/// (the one nearest the current time), so the Calibrator need not scan the beats already gone.
/// </summary>
public class CalVideoRenderer : MonoBehaviour
{
	private const float FlashSeconds = 0.1f;

	[SerializeField]
	private GameObject flash;

	private Calibrator calibrator;

	public int NextBeatIndex { get; private set; }

	private void Awake()
	{
		ShowFlash(false);
	}

	public void Reset()
	{
		NextBeatIndex = 0;
		ShowFlash(false);
	}

	public void UpdateFrame()
	{
		if (calibrator == null)
		{
			calibrator = GetComponent<Calibrator>();
		}
		List<Beat> beats = calibrator.Beats;
		if (beats == null || beats.Count == 0)
		{
			return;
		}
		float now = calibrator.ElapsedTime;
		while (NextBeatIndex < beats.Count - 1
		       && Math.Abs(beats[NextBeatIndex + 1].Time - now) <= Math.Abs(beats[NextBeatIndex].Time - now))
		{
			NextBeatIndex++;
		}
		bool lit = false;
		for (int i = Math.Max(0, NextBeatIndex - 1); i < beats.Count && beats[i].Time <= now; i++)
		{
			lit |= now - beats[i].Time < FlashSeconds;
		}
		ShowFlash(lit);
	}

	private void ShowFlash(bool lit)
	{
		if (flash != null && flash.activeSelf != lit)
		{
			flash.SetActive(lit);
		}
	}
}
