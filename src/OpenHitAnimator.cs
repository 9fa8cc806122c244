/*
 * Animates a hit effect made of two sprites, a flame and an oval, that grow from their default to
 * their end scale while fading out. Play starts it at once, while PrepareAnimation resets it
 * hidden and ShowFlames later reveals and runs it. Update steps frames at a fixed rate, then
 * either loops or calls Pause after six frames. Start must run before the other methods, because
 * it fetches both renderers.
 */
using UnityEngine;

public class OpenHitAnimator : MonoBehaviour
{
	[SerializeField]
	private BasePlayer basePlayer;

	[SerializeField]
	private Transform flamesTransform;

	[SerializeField]
	private Transform ovalTransform;

	private SpriteRenderer flamesRenderer;

	private SpriteRenderer ovalRenderer;

	private bool loop;

	private bool stopped;

	[SerializeField]
	private Vector3 defaultFlamesSize;

	[SerializeField]
	private Vector3 endFlamesSize;

	[SerializeField]
	private Vector3 defaultOvalSize;

	[SerializeField]
	private Vector3 endOvalSize;

	private float frameTimer;

	private int frameIndex;

	private Color defaultColor;

	private Color activeColor;

	private Color currentColor;

	public void Pause()
	{
		base.enabled = false;
		stopped = true;
		flamesRenderer.enabled = (ovalRenderer.enabled = false);
	}

	public void SetActiveColor(Color color)
	{
		activeColor = color;
	}

	public Color DefaultColor
	{
		get
		{
			return defaultColor;
		}
		set
		{
			defaultColor = value;
		}
	}

	public void SetActiveColorCopy(Color color)
	{
		activeColor = color;
	}

	private void Update()
	{
		// Time is used in fixed 0.016 s steps, so a long frame advances several animation frames
		// at once; for example, a deltaTime of 0.05 gives three steps and carries 0.002 s over.
		if ((frameTimer += Time.deltaTime) < 0.016f)
		{
			return;
		}
		while (frameTimer >= 0.016f)
		{
			frameIndex++;
			frameTimer -= 0.016f;
			currentColor.a -= 0.15f;
		}
		// Each frame covers a fifth of the scale change, so frame 5 reaches the end size and frame
		// 6 stays there because Lerp clamps t to 1.
		float t = (float)frameIndex * 0.2f;
		flamesTransform.localScale = Vector3.Lerp(defaultFlamesSize, endFlamesSize, t);
		ovalTransform.localScale = Vector3.Lerp(defaultOvalSize, endOvalSize, t);
		flamesRenderer.color = (ovalRenderer.color = currentColor);
		if (frameIndex < 6)
		{
			return;
		}
		// After six frames the alpha has dropped by 0.9. Looping restarts at frame 0 with a fresh
		// color but hides the oval, so later cycles show only the flames.
		if (loop)
		{
			ovalRenderer.enabled = false;
			frameIndex = 0;
			if (basePlayer.ʴʾʵʵʴʾʳˀʼʺʹ)
			{
				currentColor = ActiveColor;
			}
			else
			{
				currentColor = DefaultColor;
			}
		}
		else
		{
			Pause();
		}
	}

	public void SetActiveColorLegacy(Color color)
	{
		activeColor = color;
	}

	public void PrepareAnimation(bool shouldLoop)
	{
		stopped = false;
		base.enabled = false;
		loop = shouldLoop;
		frameTimer = 0f;
		frameIndex = 0;
		// Unlike Play, this leaves the component disabled and both sprites hidden until ShowFlames
		// runs.
		currentColor = ((!basePlayer.ʴʾʵʵʴʾʳˀʼʺʹ) ? GetDefaultColor() : GetTargetColorLegacy());
		flamesTransform.localScale = defaultFlamesSize;
		ovalTransform.localScale = defaultOvalSize;
		flamesRenderer.enabled = (ovalRenderer.enabled = false);
	}

	public void ShowFlames()
	{
		base.enabled = true;
		stopped = false;
		flamesRenderer.enabled = (ovalRenderer.enabled = true);
	}

	public void Hide()
	{
		base.enabled = true;
		stopped = true;
		flamesRenderer.enabled = (ovalRenderer.enabled = false);
	}

	public void SetActiveColorBackup(Color color)
	{
		activeColor = color;
	}

	public void Play(bool shouldLoop)
	{
		stopped = false;
		base.enabled = true;
		loop = shouldLoop;
		frameTimer = 0f;
		frameIndex = 0;
		currentColor = ((!basePlayer.ʴʾʵʵʴʾʳˀʼʺʹ) ? DefaultColor : ActiveColor);
		flamesTransform.localScale = defaultFlamesSize;
		ovalTransform.localScale = defaultOvalSize;
		flamesRenderer.enabled = (ovalRenderer.enabled = true);
	}

	public Color GetTargetColor()
	{
		return activeColor;
	}

	private void Start()
	{
		// The component stays idle until Play or ShowFlames enables it.
		base.enabled = false;
		flamesRenderer = flamesTransform.GetComponent<SpriteRenderer>();
		ovalRenderer = ovalTransform.GetComponent<SpriteRenderer>();
	}

	public Color GetTargetColorCopy()
	{
		return activeColor;
	}

	public Color GetTargetColorLegacy()
	{
		return activeColor;
	}

	public Color ActiveColor
	{
		get
		{
			return activeColor;
		}
		set
		{
			activeColor = value;
		}
	}

	public Color GetDefaultColor()
	{
		return defaultColor;
	}
}
