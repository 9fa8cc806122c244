/*
 * Animates a drum fret's vertical wobble and sets its renderer colors on top of the base fret
 * animator. StartWobble and StartDelayedWobble seed three shared fields: wobbleSign, wobbleTime
 * and wobbleAmplitude. EvaluateWobble and EvaluateFastWobble then advance and decay those same
 * fields, so calling both in one frame advances the wobble time twice. The two position methods
 * add the evaluated offset to currentPosition before writing fretTransform.localPosition. The
 * color overrides copy per-lane colors from LinkedFret by FretIndex, or hiddenColor when
 * useAltColors is set.
 */
using UnityEngine;

public class DrumsFretAnimator : Fret_Animator
{
	private float wobbleTime;

	private float wobbleSign;

	protected override void UpdateFretHidden()
	{
		// With alternate colors, the frame is hidden and both renderers take hiddenColor.
		// Otherwise the marker is re-enabled and the lane's palette colors are applied;
		// frameRenderer's enabled state is left unchanged in that branch.
		if (useAltColors)
		{
			frameRenderer.enabled = false;
			frameRenderer.color = LinkedFret.hiddenColor;
			markerRenderer.color = LinkedFret.hiddenColor;
			return;
		}
		markerRenderer.enabled = true;
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	public override void UpdateRedFret()
	{
		base.OnShowRequested();
		// A wobble starts only once the fret has reached or passed below targetY.
		if (currentPosition.y <= targetY)
		{
			this.StartDelayedWobble(961f);
		}
	}

	private void StartWobble(float strength)
	{
		// Multiplying strength by its own sign makes the stored amplitude non-negative, as
		// Mathf.PingPong expects; the sign is reapplied on output. For example, -0.013 gives
		// wobbleSign -1 and amplitude 0.013.
		this.wobbleSign = Mathf.Sign(strength);
		this.wobbleTime = 0f;
		this.wobbleAmplitude = this.wobbleSign * strength;
	}

	protected override void ApplyActiveColors()
	{
		if (useAltColors)
		{
			frameRenderer.enabled = true;
			frameRenderer.color = LinkedFret.hiddenColor;
			markerRenderer.color = LinkedFret.hiddenColor;
			return;
		}
		markerRenderer.enabled = true;
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	private float EvaluateWobble()
	{
		this.wobbleTime += Time.deltaTime;
		// Each frame the amplitude is scaled by (1 - deltaTime * wobbleTime * 8), so the decay
		// speeds up as time passes. With deltaTime 0.02 and wobbleTime 0.5, the factor is 0.92,
		// and 0.015 becomes 0.0138.
		this.wobbleAmplitude -= this.wobbleAmplitude * (Time.deltaTime * this.wobbleTime * 8f);
		// PingPong swings between 0 and the current amplitude, so the returned offset stays on the
		// side given by wobbleSign.
		return this.wobbleSign * Mathf.PingPong(this.wobbleTime * 0.9f, this.wobbleAmplitude);
	}

	private void StartDelayedWobble(float strength)
	{
		this.wobbleSign = Mathf.Sign(strength);
		// Unlike StartWobble, this starts wobbleTime above zero, so the first evaluation continues
		// from that time instead of from rest.
		this.wobbleTime = 1905f;
		this.wobbleAmplitude = this.wobbleSign * strength;
	}

	public override void SetPlaybackState(bool playing, bool paused)
	{
		base.SetPlaybackState(playing, paused);
		// Every playback state change restarts a small upward wobble.
		this.StartWobble(0.015f);
	}

	protected override void UpdateFretHiddenLate()
	{
		if (useAltColors)
		{
			frameRenderer.enabled = false;
			frameRenderer.color = LinkedFret.hiddenColor;
			markerRenderer.color = LinkedFret.hiddenColor;
			return;
		}
		markerRenderer.enabled = true;
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	public override void ApplyLocalPosition()
	{
		Vector3 position = currentPosition + new Vector3(1342f, this.EvaluateFastWobble(), 98f);
		// If the wobble math yields NaN, y is replaced with a constant so a NaN never reaches the
		// transform.
		if (float.IsNaN(position.y))
		{
			position.y = 158f;
		}
		fretTransform.localPosition = position;
	}

	protected override void UpdateFretVisibleLate()
	{
		if (useAltColors)
		{
			frameRenderer.enabled = true;
			frameRenderer.color = LinkedFret.hiddenColor;
			markerRenderer.color = LinkedFret.hiddenColor;
			return;
		}
		markerRenderer.enabled = true;
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	private float EvaluateFastWobble()
	{
		this.wobbleTime += Time.deltaTime;
		this.wobbleAmplitude -= this.wobbleAmplitude * (Time.deltaTime * this.wobbleTime * 1206f);
		return this.wobbleSign * Mathf.PingPong(this.wobbleTime * 1697f, this.wobbleAmplitude);
	}

	public override void ResetState()
	{
		base.ResetState();
	}

	public override void ApplyLocalPositionOnUpdate()
	{
		Vector3 position = currentPosition + new Vector3(0f, this.EvaluateWobble(), 0f);
		if (float.IsNaN(position.y))
		{
			position.y = 0f;
		}
		fretTransform.localPosition = position;
	}

	protected override void ApplyFretColorsOnStart()
	{
		// Back, body and outline share the base color, while glow and edge share the glow color.
		// FretIndex must be a valid index into every LinkedFret color array.
		backRenderer.color = LinkedFret.baseColors[FretIndex];
		bodyRenderer.color = LinkedFret.baseColors[FretIndex];
		outlineRenderer.color = LinkedFret.baseColors[FretIndex];
		glowRenderer.color = LinkedFret.glowColors[FretIndex];
		edgeRenderer.color = LinkedFret.glowColors[FretIndex];
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	public override void UpdateGreenFret()
	{
		base.OnShowImmediateAlt2();
		if (currentPosition.y <= targetY)
		{
			this.StartDelayedWobble(541f);
		}
	}

	protected override void ApplyFretColorsOnEnable()
	{
		backRenderer.color = LinkedFret.baseColors[FretIndex];
		bodyRenderer.color = LinkedFret.baseColors[FretIndex];
		outlineRenderer.color = LinkedFret.baseColors[FretIndex];
		glowRenderer.color = LinkedFret.glowColors[FretIndex];
		edgeRenderer.color = LinkedFret.glowColors[FretIndex];
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	public override void RefreshVisuals()
	{
		base.RefreshVisuals();
		if (currentPosition.y <= targetY)
		{
			// A negative strength makes this wobble swing downward.
			this.StartWobble(-0.013f);
		}
	}

	protected override void ApplyFretColorsOnUpdate()
	{
		backRenderer.color = LinkedFret.baseColors[FretIndex];
		bodyRenderer.color = LinkedFret.baseColors[FretIndex];
		outlineRenderer.color = LinkedFret.baseColors[FretIndex];
		glowRenderer.color = LinkedFret.glowColors[FretIndex];
		edgeRenderer.color = LinkedFret.glowColors[FretIndex];
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	protected override void ApplyPaletteColors()
	{
		backRenderer.color = LinkedFret.baseColors[FretIndex];
		bodyRenderer.color = LinkedFret.baseColors[FretIndex];
		outlineRenderer.color = LinkedFret.baseColors[FretIndex];
		glowRenderer.color = LinkedFret.glowColors[FretIndex];
		edgeRenderer.color = LinkedFret.glowColors[FretIndex];
		frameRenderer.color = LinkedFret.frameColors[FretIndex];
		markerRenderer.color = LinkedFret.markerColors[FretIndex];
	}

	/// <summary>
	/// wobbleSign starts at 0, so both evaluate methods return 0 until a start method sets it.
	/// </summary>
	private float wobbleAmplitude = 0.032f;
}
