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
	/// Implementations return the fret to its default look.
	/// </summary>
	public abstract void ResetState();

	/// <summary>
	/// instant asks for the change without a transition.
	/// </summary>
	public abstract void SetPlaybackState(bool isActive, bool instant);

	public abstract void RefreshVisuals();
}
