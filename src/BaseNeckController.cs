using System.Collections;
using UnityEngine;

public abstract class BaseNeckController : MonoBehaviour, IColorSelector
{
	public BaseFretAnimator[] fretAnimators;

	public Animator[] spriteAnimators;

	public Animator[] secondaryAnimators;

	public GameObject[] neckObjects;

	protected ushort NeckLimit = 128;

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

	public virtual void BeginNeckUpdate()
	{
		StartCoroutine(RunNeckRoutine());
		// The routine is started before the check, so bot lanes and lanes with lighting off still
		// run their update; only the sprite renderers are hidden.
		if (GetComponent<BasePlayer>().PlayerSettings.Profile.isBot || !GlobalVariables.Instance.HighwayLightning)
		{
			HideRenderers();
		}
	}

	/// <summary>
	/// Disables only the SpriteRenderer on each sprite animator; animators keep running and other
	/// arrays are untouched. Each entry must carry a SpriteRenderer.
	/// </summary>
	public virtual void HideRenderers()
	{
		Animator[] array = spriteAnimators;
		foreach (Animator animator in array)
		{
			animator.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// Deactivates every lane object; nothing here reactivates them.
	/// </summary>
	public virtual void DeactivateObjects()
	{
		GameObject[] array = neckObjects;
		foreach (GameObject gameObject in array)
		{
			gameObject.SetActive(false);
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
}
