/*
 * Slides and fades a list of UI elements in or out one after another, relative to the anchored
 * positions they had on the first enable. ShowAllStaggeredFull starts one coroutine per target and
 * keeps its handle in a parallel list, so a new call stops that target's running animation first.
 * Each coroutine sets its start alpha at once, waits its stagger delay, steps a parameter through
 * both curves, then snaps to the end state. Positions are read by index, so OnEnable must have run
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Transition : MonoBehaviour
{
	public Vector3 ShownOffset;
	public Vector3 HiddenOffset;
	public AnimationCurve PositionCurve;
	public AnimationCurve AlphaCurve;
	public float Duration = 1f;
	public float StaggerDelay = 0.25f;
	public List<Transform> Targets;
	/// <summary>
	/// Filled once in OnEnable, in the same order and length as Targets.
	/// </summary>
	private List<Vector3> originalPositions;
	/// <summary>
	/// Created lazily with one null slot per target; slot j holds target j's coroutine.
	/// </summary>
	private List<Coroutine> runningCoroutines;

	public void ShowAllStaggeredFull(bool show = true, float delay = 0f)
	{
		if (runningCoroutines == null)
		{
			runningCoroutines = new List<Coroutine>();
			for (int i = 0; i < Targets.Count; i++)
			{
				runningCoroutines.Add(null);
			}
		}
		for (int j = 0; j < Targets.Count; j += 1)
		{
			Transform animatedComponent = Targets[j];
			Vector3 originalPosition = originalPositions[j];
			if (runningCoroutines[j] != null)
			{
				StopCoroutine(runningCoroutines[j]);
			}
			if (show)
			{
				// Show staggers first to last: with StaggerDelay 0.25 and three targets, target 2
				// starts 0.5 s after delay.
				runningCoroutines[j] = StartCoroutine(AnimateShow(StaggerDelay * j + delay, animatedComponent, originalPosition, Duration));
			}
			else
			{
				// Hide reverses the order: with three targets, target 2 waits only delay and
				// target 0 waits 0.5 s more.
				runningCoroutines[j] = StartCoroutine(AnimateHide(StaggerDelay * (Targets.Count - 1 - j) + delay, animatedComponent, originalPosition, Duration));
			}
		}
	}

	private void OnEnable()
	{
		// Positions are captured on the first enable and every offset is added to them; a later
		// enable may find the targets still moved by a hide.
		if (originalPositions != null)
		{
			return;
		}
		originalPositions = new List<Vector3>();
		foreach (Transform t in Targets)
		{
			originalPositions.Add((t.transform as RectTransform).anchoredPosition3D);
		}
	}

	private IEnumerator AnimateShow(float _offset, Transform animatedComponent, Vector3 originalPosition, float _speed)
	{
		CanvasRenderer[] renderers = animatedComponent.GetComponentsInChildren<CanvasRenderer>();
		foreach (CanvasRenderer canvasRenderer in renderers)
		{
			canvasRenderer.SetAlpha(0f);
		}
		RectTransform rectTransform = animatedComponent as RectTransform;
		// A Duration of zero or less skips the wait and the animation and jumps straight to the
		// final state.
		if (_speed > 0f)
		{
			yield return new WaitForSecondsRealtime(_offset);
			float time = 0f;
			while (time <= 1f)
			{
				// The curve value blends HiddenOffset at 0 into ShownOffset at 1, and the result
				// is added to the stored position.
				rectTransform.anchoredPosition3D = originalPosition + Vector3.Lerp(HiddenOffset, ShownOffset, PositionCurve.Evaluate(time));
				foreach (CanvasRenderer canvasRenderer in renderers)
				{
					canvasRenderer.SetAlpha(AlphaCurve.Evaluate(time));
				}
				yield return new WaitForEndOfFrame();
				// Duration is used as a rate, not a length: time rises by unscaledDeltaTime times
				// Duration, so Duration 1 takes about one second and Duration 2 about half a
				// second, also while the time scale is zero.
				time += Time.unscaledDeltaTime * _speed;
			}
		}
		// This snap makes the end state exact even when the last step stopped short of or passed
		// time 1.
		rectTransform.anchoredPosition3D = originalPosition + ShownOffset;
		foreach (CanvasRenderer canvasRenderer in renderers)
		{
			canvasRenderer.SetAlpha(1f);
		}
		yield break;
	}

	private IEnumerator AnimateHide(float _offset, Transform animatedComponent, Vector3 originalPosition, float _speed)
	{
		CanvasRenderer[] renderers = animatedComponent.GetComponentsInChildren<CanvasRenderer>();
		foreach (CanvasRenderer canvasRenderer in renderers)
		{
			canvasRenderer.SetAlpha(1f);
		}
		RectTransform rectTransform = animatedComponent as RectTransform;
		if (_speed > 0f)
		{
			// The wait and the animation steps both use unscaled time.
			yield return new WaitForSecondsRealtime(_offset);
			// Hide runs the same curves backwards, from 1 down to 0.
			float time = 1f;
			while (time >= 0f)
			{
				rectTransform.anchoredPosition3D = originalPosition + Vector3.Lerp(HiddenOffset, ShownOffset, PositionCurve.Evaluate(time));
				foreach (CanvasRenderer canvasRenderer in renderers)
				{
					canvasRenderer.SetAlpha(AlphaCurve.Evaluate(time));
				}
				yield return new WaitForEndOfFrame();
				time -= Time.unscaledDeltaTime * _speed;
			}
		}
		rectTransform.anchoredPosition3D = originalPosition + HiddenOffset;
		foreach (CanvasRenderer canvasRenderer in renderers)
		{
			canvasRenderer.SetAlpha(0f);
		}
		yield break;
	}
}
