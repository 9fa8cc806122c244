/*
 * Drives a three-band health gauge. SetLevel compares the new level with the previous one,
 * switches the icons and indicator color only when the band changes, then places the indicator on
 * a two-segment path. Start must run first, because it sets the band thresholds.
 */
using UnityEngine;

public class HealthContainer : MonoBehaviour
{
	public GameObject CriticalIcon;

	public GameObject WarningIcon;

	public GameObject HealthyIcon;

	public Transform IndicatorTransform;

	public SpriteRenderer IndicatorRenderer;

	public float MinLevel;

	public float MaxLevel;

	public float LerpSpeed;

	public float FadeDuration;

	/// <summary>
	/// Starts at zero, so the first SetLevel call is treated as coming from the critical band.
	/// </summary>
	private float lastLevel;

	private float lowThreshold;

	private float highThreshold;

	private Vector3 targetPosition;

	public Color CriticalColor;

	public Color WarningColor;

	public Color HealthyColor;

	public Vector3 MaxPosition;

	public Vector3 MidPosition;

	public Vector3 MinPosition;

	public void SetLevel(float level)
	{
		// An unchanged level skips both the icon update and the repositioning.
		if (level == lastLevel)
		{
			return;
		}
		if (level > highThreshold)
		{
			if (lastLevel <= highThreshold)
			{
				HealthyIcon.SetActive(value: true);
				WarningIcon.SetActive(value: false);
				CriticalIcon.SetActive(value: false);
				IndicatorRenderer.color = HealthyColor;
			}
		}
		else if (level > lowThreshold)
		{
			if (lastLevel > highThreshold)
			{
				HealthyIcon.SetActive(value: false);
				WarningIcon.SetActive(value: true);
				IndicatorRenderer.color = WarningColor;
			}
			else if (lastLevel <= lowThreshold)
			{
				WarningIcon.SetActive(value: true);
				CriticalIcon.SetActive(value: false);
				IndicatorRenderer.color = WarningColor;
			}
		}
		else if (lastLevel > lowThreshold)
		{
			WarningIcon.SetActive(value: false);
			HealthyIcon.SetActive(value: false);
			CriticalIcon.SetActive(value: true);
			IndicatorRenderer.color = CriticalColor;
		}
		// A level of 0.5 lands on MidPosition; 0.75 gives a factor of (0.75 - 0.5) * 2 = 0.5,
		// halfway from MidPosition to MaxPosition, and 0.25 gives a factor of 0.5, halfway from
		// MinPosition to MidPosition.
		if (level >= 0.5f)
		{
			targetPosition = Vector3.Lerp(MidPosition, MaxPosition, (level - 0.5f) * 2f);
		}
		else
		{
			targetPosition = Vector3.Lerp(MinPosition, MidPosition, level * 2f);
		}
		lastLevel = level;
		IndicatorTransform.localPosition = targetPosition;
	}

	private void Start()
	{
		lowThreshold = 1f / 3f;
		highThreshold = 0.72f;
		targetPosition = IndicatorTransform.position;
		CriticalIcon.SetActive(value: false);
		HealthyIcon.SetActive(value: false);
	}
}
