using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene changes behind a black fade: fades out, loads the next scene, then fades it in. Kept across scenes; made on
/// first use when no scene holds one. Runs on real time, so a paused game (time scale 0) still fades.
/// </summary>
public class FadeBehaviour : MonoBehaviour
{
	private static FadeBehaviour instance;

	public Image fadeImage;

	public float fadeDuration = 0.25f;

	/// <summary>
	/// A fade to another scene is under way (set until that scene has faded in).
	/// </summary>
	public bool fadeStarted;

	private float alpha;

	private bool fadingIn;

	private int loadFrame = -1;

	public static FadeBehaviour Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("Fade").AddComponent<FadeBehaviour>();
			}
			return instance;
		}
	}

	public bool IsFading => fadeStarted || fadingIn;

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// After delay seconds, fades out and loads the scene. A fade already under way wins until its scene has loaded;
	/// one asked for by the new scene replaces the fade-in that is left.
	/// </summary>
	public void FadeOutScene(string sceneName, float delay)
	{
		if (fadeStarted && (!fadingIn || Time.frameCount == loadFrame))
		{
			return;
		}
		StopAllCoroutines();
		fadingIn = false;
		fadeStarted = true;
		StartCoroutine(FadeRoutine(sceneName, delay));
	}

	public void FadeToScene(string sceneName, float delay)
	{
		FadeOutScene(sceneName, delay);
	}

	public void LoadScene(string sceneName, float delay)
	{
		FadeOutScene(sceneName, delay);
	}

	/// <summary>
	/// Waits (in a coroutine) until no fade is running.
	/// </summary>
	public IEnumerator WaitForFade()
	{
		while (IsFading)
		{
			yield return null;
		}
	}

	private IEnumerator FadeRoutine(string sceneName, float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		while (alpha < 1f)
		{
			alpha = Mathf.Min(1f, alpha + Time.unscaledDeltaTime / fadeDuration);
			ApplyAlpha();
			yield return null;
		}
		Time.timeScale = 1f;
		fadingIn = true;
		loadFrame = Time.frameCount;
		SceneManager.LoadScene(sceneName);
		yield return null;
		fadeStarted = false;
		while (alpha > 0f)
		{
			alpha = Mathf.Max(0f, alpha - Time.unscaledDeltaTime / fadeDuration);
			ApplyAlpha();
			yield return null;
		}
		fadingIn = false;
	}

	private void ApplyAlpha()
	{
		if (fadeImage != null)
		{
			Color color = fadeImage.color;
			color.a = alpha;
			fadeImage.color = color;
		}
	}
}
