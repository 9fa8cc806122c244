/*
 * Drives a staged star progress bar whose stage advances as a score crosses thresholds scaled from
 * a running point total. AddPoints grows the total, recomputes the thresholds and resets the stage
 * state, unless image backgrounds are shown. SetProgress then climbs stages from zero, setting
 * both renderers' sprite and playing particles for each threshold crossed, and sizes the fill and
 * places the tip by the fraction reached within the current stage. Start must run first, because
 * it turns tipRange into an offset from tipStartX.
 */
using UnityEngine;

public class StarProgress : MonoBehaviour
{
	public Transform FillTransform;

	public Transform TipTransform;

	public SpriteRenderer PrimaryRenderer;

	public SpriteRenderer SecondaryRenderer;

	public Sprite[] stageSprites;

	[SerializeField]
	private ParticleSystem starParticles;

	private int currentStage;

	private int stageStartPoints;

	private int stageLength;

	private int totalPoints;

	private float tipY;

	private float previousFraction;

	private int[] thresholds = new int[9];

	private int maxStage = 7;

	private float fillWidth = 3.51f;

	private float tipStartX = 1.07f;

	private float tipRange = 1.63f;

	private float fraction = -1f;

	private int lastProgress = -1;

	public static readonly float[] ThresholdWeights = new float[9] { 0.1f, 0.5f, 1f, 2f, 2.8f, 3.6f, 4.4f, 5.2f, 6f };

	public void SetProgress(int points)
	{
		// A repeated score returns early; Reset sets lastProgress to -1 so the next call always
		// runs.
		if (thresholds == null || currentStage == maxStage || points == lastProgress)
		{
			return;
		}
		int nextThreshold = thresholds[currentStage];
		lastProgress = points;
		while (currentStage < maxStage && points >= nextThreshold)
		{
			stageStartPoints = nextThreshold;
			nextThreshold = thresholds[++currentStage];
			PrimaryRenderer.sprite = (SecondaryRenderer.sprite = stageSprites[currentStage]);
			starParticles.Play();
			if (currentStage == maxStage)
			{
				FillTransform.localScale = new Vector3(fillWidth, 0.15f, 1f);
				TipTransform.localPosition = new Vector3(tipStartX + tipRange, tipY, 0f);
				return;
			}
			stageLength = nextThreshold - stageStartPoints;
		}
		previousFraction = fraction;
		// stageLength stays 0 until a threshold is crossed, so stage 0 measures against the first
		// threshold.
		if (stageLength > 0)
		{
			// With 1000 total points and a score of 300, stage 1 spans 100 to 500, giving a
			// fraction of 0.5.
			fraction = (float)(points - stageStartPoints) / (float)stageLength;
		}
		else
		{
			fraction = (float)points / (float)nextThreshold;
		}
		if (fraction != previousFraction)
		{
			FillTransform.localScale = new Vector3(fillWidth * fraction, 0.15f, 1f);
			TipTransform.localPosition = new Vector3(tipStartX + tipRange * fraction, tipY, 0f);
		}
	}

	public void AddPoints(int points)
	{
		if (!GlobalVariables.Instance.ShowImageBackgrounds)
		{
			totalPoints += points;
			// Thresholds change with the total, so stages are recomputed from zero on the next
			// SetProgress, even for an unchanged score.
			Reset();
			for (int i = 0; i < thresholds.Length; i++)
			{
				// With 1000 total points, stage 1 starts at 100, stage 2 at 500 and stage 3 at
				// 1000.
				thresholds[i] = Mathf.CeilToInt(totalPoints * ThresholdWeights[i]);
			}
		}
	}

	public void Start()
	{
		PrimaryRenderer.sprite = (SecondaryRenderer.sprite = null);
		// Turns 1.63 into 0.56, so the tip moves from x 1.07 to 1.63.
		tipRange -= tipStartX;
		tipY = TipTransform.localPosition.y;
		if (!GlobalVariables.Instance.Particles)
		{
			ParticleSystem.EmissionModule emission = starParticles.emission;
			emission.enabled = false;
		}
	}

	public void Reset()
	{
		currentStage = 0;
		lastProgress = -1;
		stageLength = 0;
		stageStartPoints = 0;
		PrimaryRenderer.sprite = (SecondaryRenderer.sprite = null);
	}
}
