/*
 * Base for fret visuals that hold a colour palette and take the IColorSelector role. Subclasses
 * must provide reset, playback-state and refresh logic. Every other hook is an empty virtual that
 * subclasses override only when needed. IsHighlighted, IsSelected and FretIndex are public fields
 * that other code sets directly.
 */
using UnityEngine;

public abstract class BaseFretAnimator : MonoBehaviour, IColorSelector
{
	public bool IsHighlighted = false;
	public bool IsSelected = false;

	private ColorPalette2 palette;
	public int FretIndex;

	protected BaseFretAnimator()
	{
	}

	public ColorPalette2 LinkedFret
	{
		get
		{
			return palette;
		}
		set
		{
			palette = value;
		}
	}

	/// <summary>
	/// The interface property reads and writes the same palette field as LinkedFret, so code using
	/// either one sees the same palette.
	/// </summary>
	ColorPalette2 IColorSelector.Palette { get => LinkedFret; set => LinkedFret = value; }

	public abstract void ResetState();

	/// <summary>
	/// The instant flag is passed on for subclasses to use.
	/// </summary>
	public abstract void SetPlaybackState(bool isActive, bool instant);

	public abstract void RefreshVisuals();

	public virtual void OnHideRequested()
	{
	}

	public virtual void OnShowRequested()
	{
	}

	public virtual void OnHideImmediate()
	{
	}

	public virtual void OnShowImmediateAlt()
	{
	}

	public virtual void OnShowImmediateAlt2()
	{
	}

	/// <summary>
	/// RestoreState and ReloadState get the same selection and alternate flags and do nothing
	/// unless a subclass overrides them.
	/// </summary>
	public virtual void RestoreState(bool isSelected, bool useAlt)
	{
	}

	public virtual void ReloadState(bool isSelected, bool useAlt)
	{
	}

	public virtual void UpdateRedFret()
	{
	}

	public virtual void UpdateGreenFret()
	{
	}

	public virtual void ResetSprites()
	{
	}

	public virtual void ClearSprites()
	{
	}

	public virtual void ClearDisplay()
	{
	}

	/// <summary>
	/// Colour passes of the fret parts; frets with parts to colour override them.
	/// </summary>
	protected virtual void UpdateFretHidden()
	{
	}

	protected virtual void UpdateFretHiddenLate()
	{
	}

	protected virtual void UpdateFretVisibleLate()
	{
	}

	protected virtual void ApplyFretColorsOnStart()
	{
	}

	protected virtual void ApplyFretColorsOnEnable()
	{
	}

	protected virtual void ApplyFretColorsOnUpdate()
	{
	}
}
