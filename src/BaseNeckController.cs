/*
 * Provides the shared base for neck controllers, holding the fret, sprite and secondary animators
 * plus the neck objects that subclasses drive. The palette is held in one field that is reachable
 * both as NeckData and through IColorSelector. BeginNeckUpdate starts the subclass coroutine and
 * then hides the sprite renderers for bot profiles or when HighwayLightning is off. Subclasses
 * must implement the abstract state, angle and visibility methods, while the lane and chart hooks
 * do nothing unless overridden.
 */
using System.Collections;
using UnityEngine;

public abstract class BaseNeckController : MonoBehaviour, IColorSelector
{
	public BaseFretAnimator[] fretAnimators;

	public Animator[] spriteAnimators;

	public Animator[] secondaryAnimators;

	public GameObject[] neckObjects;

	/// <summary>
	/// Nothing in this class reads or changes this value.
	/// </summary>
	protected ushort LastLightPattern = 128;

	private ColorPalette2 neckData;

	public ColorPalette2 NeckData
	{
		get
		{
			return neckData;
		}
		set
		{
			neckData = value;
		}
	}

	/// <summary>
	/// Both routes read and write the same neckData field.
	/// </summary>
	ColorPalette2 IColorSelector.Palette { get => NeckData; set => NeckData = value; }

	public virtual void BeginNeckUpdate()
	{
		// The coroutine starts before the hide check, so it keeps running when renderers are
		// hidden.
		StartCoroutine(RunNeckRoutine());
		// This needs a BasePlayer on the same GameObject.
		if (GetComponent<BasePlayer>().PlayerSettings.Profile.isBot || !GlobalVariables.Instance.HighwayLightning)
		{
			HideRenderers();
		}
	}

	public virtual void HideRenderers()
	{
		foreach (Animator animator in spriteAnimators)
		{
			// Only the renderer is disabled, so the animator keeps playing.
			animator.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	public virtual void DeactivateObjects()
	{
		foreach (GameObject neckObject in neckObjects)
		{
			// Unlike HideRenderers, this switches off whole objects, components included.
			neckObject.SetActive(false);
		}
	}

	public abstract void ResetState();

	public abstract void SetNeckState(Note note, bool hit, bool immediate);

	public abstract void SetNeckAngle(ushort angle);

	public abstract void SetHeadAngle(ushort angle);

	public abstract void UpdateNeckVisuals();

	protected abstract IEnumerator RunNeckRoutine();

	public abstract void ClearNeck();

	public abstract void SetVisible(bool visible);

	/// <summary>
	/// Ends the sustains of the frets in the mask; an empty mask shows the open-note flames.
	/// </summary>
	public virtual void ReleaseNotes(ushort releasedMask)
	{
	}

	/// <summary>
	/// These hooks do nothing here, so a call has no effect unless a subclass overrides it.
	/// </summary>
	public virtual void EnableMirrorLanes()
	{
	}

	public virtual void DisableMirrorLanes()
	{
	}

	public virtual void ShowAllLanes()
	{
	}

	public virtual void ApplyPrimaryLaneMask(ushort laneMask)
	{
	}

	public virtual void ApplySecondaryLaneMask(ushort laneMask)
	{
	}

	public virtual void ApplyHighLaneMask(ushort laneMask)
	{
	}

	public virtual void ApplyLegacyNoteChart(Note note, bool showChord, bool highlighted)
	{
	}

	public virtual void ApplyTertiaryNoteChart(Note note, bool showChord, bool highlighted)
	{
	}
}
