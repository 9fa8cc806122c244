/*
 * Moves a fret's sprite stack up and down each frame and restyles it from where it sits. A stored
 * position slides down toward a rest or pressed height and is copied to the body's transform.
 * Sorting order, frame visibility, colors and masking are then chosen from that height. Start must
 * run first: it reads the body's starting y to fix three heights and sets the base palette. The
 * state overrides only set the highlight or selection flags, or snap the position to the raised
 * height, and Update does the rest.
 */
using UnityEngine;

public class Fret_Animator : BaseFretAnimator
{
	private float raisedY;

	private float restY;

	private float pressedY;

	/// <summary>
	/// Units per second that the fret descends, before any speed factor.
	/// </summary>
	private float slideSpeed = 0.275f;

	protected bool useAltColors;

	protected Transform fretTransform;

	public SpriteRenderer bodyRenderer;

	public SpriteRenderer outlineRenderer;

	public SpriteRenderer backRenderer;

	public SpriteRenderer glowRenderer;

	public SpriteRenderer edgeRenderer;

	public SpriteRenderer frameRenderer;

	public SpriteRenderer markerRenderer;

	public SpriteMask fretMask;

	public Sprite primarySprite;

	public Sprite secondarySprite;

	public Sprite tertiarySprite;

	public Sprite quaternarySprite;

	public Color tintColor;

	protected Vector3 currentPosition;

	protected float targetY;

	public override void OnHideRequested()
	{
		IsHighlighted = false;
	}

	public override void SetPlaybackState(bool isSelected, bool useAlt)
	{
		IsSelected = isSelected;
		// Snaps the fret up to the raised height; UpdateSlide lowers it again once IsSelected is
		// false.
		currentPosition.y = raisedY;
		useAltColors = useAlt;
	}

	public override void OnShowRequested()
	{
		IsHighlighted = true;
	}

	private void UpdateLayering()
	{
		// Above rest, the whole stack draws in the 20000 tier. At or below rest, alt colors are
		// switched off.
		if (currentPosition.y > restY)
		{
			ApplyHighSortingOrder();
		}
		else
		{
			useAltColors = false;
			ApplyLowSortingOrder();
		}
		if (IsHighlighted)
		{
			useAltColors = false;
			frameRenderer.enabled = true;
		}
		else
		{
			frameRenderer.enabled = false;
		}
		// Runs every frame, after the alt flag may have been cleared above, so highlighted or
		// lowered frets use palette colors.
		ApplyActiveColors();
	}

	private void Start()
	{
		fretTransform = bodyRenderer.transform;
		// Heights are offsets from the starting y: raised is 0.0375 above it and pressed is 0.0175
		// below it.
		raisedY = fretTransform.position.y + 0.0375f;
		restY = fretTransform.position.y;
		pressedY = fretTransform.position.y - 0.0175f;
		ApplyPaletteColors();
		ApplyLowSortingOrder();
	}

	public override void RefreshVisuals()
	{
		IsHighlighted = false;
	}

	public virtual void ApplyLocalPosition()
	{
		fretTransform.localPosition = currentPosition;
	}

	public virtual void ApplyLocalPositionOnShow()
	{
		fretTransform.localPosition = currentPosition;
	}

	protected virtual void ApplyPaletteColors()
	{
		backRenderer.color = LinkedFret.BaseColors[FretIndex];
		bodyRenderer.color = LinkedFret.BaseColors[FretIndex];
		outlineRenderer.color = LinkedFret.BaseColors[FretIndex];
		glowRenderer.color = LinkedFret.GlowColors[FretIndex];
		edgeRenderer.color = LinkedFret.GlowColors[FretIndex];
		frameRenderer.color = LinkedFret.FrameColors[FretIndex];
		markerRenderer.color = LinkedFret.MarkerColors[FretIndex];
	}

	public virtual void ApplyLocalPositionOnUpdate()
	{
		fretTransform.localPosition = currentPosition;
	}

	private void ApplyLowSortingOrder()
	{
		// Both tiers keep one stacking order: back, then outline and glow level with each other,
		// then body, marker, frame and edge.
		backRenderer.sortingOrder = -999;
		outlineRenderer.sortingOrder = -998;
		glowRenderer.sortingOrder = -998;
		bodyRenderer.sortingOrder = -997;
		markerRenderer.sortingOrder = -996;
		frameRenderer.sortingOrder = -995;
		edgeRenderer.sortingOrder = -994;
	}

	private void ApplyHighSortingOrder()
	{
		backRenderer.sortingOrder = 20000;
		outlineRenderer.sortingOrder = 20001;
		glowRenderer.sortingOrder = 20001;
		bodyRenderer.sortingOrder = 20002;
		markerRenderer.sortingOrder = 20003;
		frameRenderer.sortingOrder = 20004;
		edgeRenderer.sortingOrder = 20005;
	}

	public override void OnHideImmediate()
	{
		IsHighlighted = false;
	}

	public override void ResetState()
	{
		IsHighlighted = true;
	}

	public override void OnShowImmediateAlt()
	{
		IsHighlighted = true;
	}

	public override void OnShowImmediateAlt2()
	{
		IsHighlighted = true;
	}

	private void UpdateMasking()
	{
		// Below rest, the outline is hidden and the body, marker and frame are clipped to the
		// mask, so a pressed fret looks sunk.
		if (fretTransform.localPosition.y < restY)
		{
			outlineRenderer.enabled = false;
			frameRenderer.maskInteraction = markerRenderer.maskInteraction = bodyRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
			fretMask.enabled = true;
			return;
		}
		outlineRenderer.enabled = true;
		frameRenderer.maskInteraction = markerRenderer.maskInteraction = bodyRenderer.maskInteraction = SpriteMaskInteraction.None;
		fretMask.enabled = false;
	}

	public override void RestoreState(bool isSelected, bool useAlt)
	{
		IsSelected = isSelected;
		currentPosition.y = raisedY;
		useAltColors = useAlt;
	}

	protected virtual void ApplyActiveColors()
	{
		if (useAltColors)
		{
			// Alt mode turns on the frame; palette mode instead turns on the marker.
			frameRenderer.enabled = true;
			frameRenderer.color = LinkedFret.AltColor;
			markerRenderer.color = LinkedFret.AltColor;
			return;
		}
		markerRenderer.enabled = true;
		frameRenderer.color = LinkedFret.FrameColors[FretIndex];
		markerRenderer.color = LinkedFret.MarkerColors[FretIndex];
	}

	protected virtual void ApplyInactiveColors()
	{
		if (useAltColors)
		{
			frameRenderer.enabled = false;
			frameRenderer.color = LinkedFret.AltColor;
			markerRenderer.color = LinkedFret.AltColor;
			return;
		}
		markerRenderer.enabled = false;
		frameRenderer.color = LinkedFret.FrameColors[FretIndex];
		markerRenderer.color = LinkedFret.MarkerColors[FretIndex];
	}

	public override void ReloadState(bool isSelected, bool useAlt)
	{
		IsSelected = isSelected;
		currentPosition.y = raisedY;
		useAltColors = useAlt;
	}

	private void UpdateSlide()
	{
		if (!IsSelected)
		{
			// An unselected fret heads for pressed height while highlighted and for rest height
			// otherwise.
			targetY = (IsHighlighted ? pressedY : restY);
			if (currentPosition.y > targetY)
			{
				if (!IsSelected)
				{
					float speedFactor = 1f;
					if (currentPosition.y < restY)
					{
						// Below rest the fret falls twice as fast. With a deltaTime of 0.02 it
						// drops 0.0055 per frame above rest and 0.011 below.
						speedFactor = 2f;
					}
					currentPosition.y -= Time.deltaTime * slideSpeed * speedFactor;
				}
			}
			else
			{
				// Upward moves are instant. An unhighlighted fret below rest jumps straight back
				// to rest height.
				currentPosition.y = targetY;
			}
		}
	}

	private void Update()
	{
		// Slide first so that layering sees the new height. Masking reads the transform, so it
		// must come after the position is applied.
		UpdateSlide();
		UpdateLayering();
		ApplyLocalPositionOnUpdate();
		UpdateMasking();
	}
}
