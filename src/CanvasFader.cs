/*
 * Fades a CanvasGroup's alpha toward 1 or 0 after an optional delay, using SmoothDamp on unscaled
 * time. The Start methods re-enable the object and arm the fade, which Update then drives. Once a
 * fade to zero settles, the object is deactivated. SetAlphaPresetB skips the fade and sets alpha
 * and active state directly.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasFader : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	[SerializeField]
	private float fadeTime;

	private float targetAlpha;

	private bool isFading;

	private float delayRemaining;

	private float alphaVelocity;

	public void SetAlphaPresetB(bool visible)
	{
		if (visible)
		{
			base.gameObject.SetActive(true);
			canvasGroup.alpha = 1f;
		}
		else
		{
			canvasGroup.alpha = 0f;
			base.gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public void StartFadeInInstant(float delay)
	{
		// Turning an active object off and on again makes Unity fire its disable and enable
		// callbacks anew.
		if (base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
		targetAlpha = 1f;
		delayRemaining = delay;
		isFading = true;
	}

	public void StartFadeInZero(float delay)
	{
		if (base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
		targetAlpha = 0f;
		delayRemaining = delay;
		isFading = true;
	}

	private void Update()
	{
		if (!isFading)
		{
			return;
		}
		if (delayRemaining > 0f)
		{
			// Unscaled time keeps the delay and the fade running while Time.timeScale is zero.
			delayRemaining -= Time.unscaledDeltaTime;
		}
		else if (Mathf.Abs(canvasGroup.alpha - targetAlpha) > 0.00390625f)
		{
			canvasGroup.alpha = Mathf.SmoothDamp(canvasGroup.alpha, targetAlpha, ref alphaVelocity, fadeTime, float.PositiveInfinity, Time.unscaledDeltaTime);
		}
		else if (canvasGroup.alpha > targetAlpha)
		{
			// Within the threshold the alpha lands on the target, and the next frame finishes.
			canvasGroup.alpha = targetAlpha;
		}
		else
		{
			canvasGroup.alpha = targetAlpha;
			isFading = false;
			// Only a fade to zero hides the object. Resetting alphaVelocity keeps a leftover speed
			// out of the next fade.
			base.gameObject.SetActive(targetAlpha > 0f);
			alphaVelocity = 0f;
		}
	}
}
