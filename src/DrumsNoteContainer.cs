/*
 * Draws one drum note by choosing sprites and palette colors for four stacked sprite renderers:
 * head, body, animation and overlay. Each update first resets all four renderers to no sprite and
 * white. It then branches on the lane, on whether the note has fret buttons, on the alternate
 * flag, on the note's own star power and on whether star power is active. Animated sprites are
 * taken from arrays at the shared NoteAnimator frame index, so every such array must be longer
 * than any frame index. The palette and scale arrive through the two interfaces, and Start must
 * run before the sorting layer IDs are valid.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteAlways]
public class DrumsNoteContainer : MonoBehaviour, INoteVisual, IColorSelector
{
	public Sprite PlainHeadSprite;

	public Sprite PlainBodySprite;

	public Sprite ShortBodySprite;

	public Sprite FallbackHeadSprite;

	public Sprite[] OverlaySprites;

	public Sprite[] BodySprites;

	public Sprite[] PlainAnimSprites;

	public Sprite[] AltHeadSprites;

	public Sprite AltHeadSprite;

	public Sprite ShortHeadSprite;

	public Sprite AnimHeadSprite;

	public Sprite ShadowBodySprite;

	public Sprite ShadowHeadSprite;

	public Sprite RimBodySprite;

	public Sprite[] RimHeadSprites;

	public Sprite[] ShadowAnimSprites;

	public Sprite ThinHeadSprite;

	public Sprite ThinBodySprite;

	public Sprite OpenBodySprite;

	public Sprite OpenHeadSprite;

	public Sprite[] ThinOverlaySprites;

	public Sprite[] ThinAnimSprites;

	public Sprite[] OpenOverlaySprites;

	public Sprite LaneHeadSprite;

	public Sprite LaneBodySprite;

	public Sprite[] LaneOverlaySprites;

	public Sprite[] LaneAnimSprites;

	public SortingGroup SortGroup;

	/// <summary>
	/// When set, drum activation notes get doubled colors at the end of each update.
	/// </summary>
	public bool IsHighlighted;

	[SerializeField] protected SpriteRenderer Head;

	[SerializeField] protected SpriteRenderer Body;

	[SerializeField] protected SpriteRenderer Anim;

	[SerializeField] protected SpriteRenderer Overlay;

	/// <summary>
	/// When set, all ghost and accent styling is skipped, so ghost and accent notes are drawn as
	/// ordinary notes.
	/// </summary>
	public bool IsHidden;

	public bool IsAlternate;

	/// <summary>
	/// Both layer IDs stay 0, the default sorting layer, until Start resolves them.
	/// </summary>
	private int kickLayerId;

	private int notesLayerId;

	private Vector3 scale;

	private ColorPalette2 skin;

	ColorPalette2 IColorSelector.Palette { get => Skin; set => Skin = value; }

	Vector3 INoteVisual.scale { set => LocalScale = value; }

	void INoteVisual.UpdateNote(Vector3 position, int lane, Note note, bool starPowerActive, bool extra) => RenderNoteLane4(position, lane, note, starPowerActive, extra);

	/// <summary>
	/// Lane 4 returns early, so kick notes never get the ghost fade or the highlight. All other
	/// lanes index the palette's per-lane color arrays with the lane, so it must lie inside those
	/// arrays.
	/// </summary>
	public void RenderNoteLane4(Vector3 position, int lane, Note note, bool starPowerActive, bool flag = false)
	{
		base.transform.localPosition = position;
		// The renderers are reused between updates, so this reset keeps sprites and tints from an
		// earlier note out of branches that leave a renderer unset.
		Body.sprite = null;
		Overlay.sprite = null;
		Anim.sprite = null;
		Head.sprite = null;
		Body.color = Color.white;
		Anim.color = Color.white;
		Head.color = Color.white;
		Overlay.color = Color.white;
		base.transform.localScale = LocalScale;
		// On the kick lane the overlay sorts above the head at order 1.
		if (lane == 4)
		{
			SortGroup.sortingLayerID = kickLayerId;
			Head.sortingOrder = 0;
			Anim.sortingOrder = -1;
			Body.sortingOrder = -2;
			Overlay.sortingOrder = 1;
			Body.sprite = LaneBodySprite;
			Head.sprite = LaneHeadSprite;
			Anim.sprite = LaneAnimSprites[NoteAnimator.FrameIndex];
			if (note.HasStarPower)
			{
				Overlay.sprite = LaneOverlaySprites[NoteAnimator.FrameIndex];
				Overlay.color = Skin.ʶʷʻʹʹʺʵʿʲʴˁ;
			}
			if (starPowerActive)
			{
				if (note.HasStarPower)
				{
					Anim.color = Skin.ˀʷʾʳʾʾʼʽʽʴʲ;
					Body.color = Skin.ʿʾˁʻʽˁʼʷʲˁʲ;
				}
				else
				{
					Anim.color = Skin.ʵʴʲˁˁʳʸˀʲʳˀ;
					Body.color = Skin.ʶʻʼʲʸˁʺʻʽʼˀ;
				}
			}
			else
			{
				Anim.color = Skin.ʵʻˁʶʷʻʼˁʲʶˁ;
				Body.color = Skin.ʹʹʻʹʽʳʻʽʼʺˀ;
			}
			return;
		}
		// On the other lanes the overlay starts at order -3, behind the body. Later branches raise
		// it to -1 for star-power overlays or to 1 for accent overlays.
		SortGroup.sortingLayerID = notesLayerId;
		Head.sortingOrder = 0;
		Anim.sortingOrder = -1;
		Body.sortingOrder = -2;
		Overlay.sortingOrder = -3;
		if (note.HasFretButtons)
		{
			if (IsAlternate)
			{
				if (!IsHidden && note.IsDrumGhost)
				{
					Body.sprite = RimBodySprite;
					Head.sprite = ShadowHeadSprite;
				}
				else if (!IsHidden && note.IsDrumAccent)
				{
					Body.sprite = ShadowBodySprite;
					Head.sprite = RimHeadSprites[NoteAnimator.FrameIndex];
				}
				else
				{
					Body.sprite = ShadowBodySprite;
					Anim.sprite = ShadowAnimSprites[NoteAnimator.FrameIndex];
					Head.sprite = AnimHeadSprite;
				}
				if (note.HasStarPower)
				{
					Body.color = Skin.ʽˁʼʽʷʶʵˁˁʲʷ;
					Anim.color = Skin.ʽˁʼʽʷʶʵˁˁʲʷ;
					// Only the head's color depends on whether star power is active. The body and
					// animation take the same palette color either way.
					Head.color = ((!starPowerActive) ? Skin.ʿʴʹˁʹʵʹʾʲʶʽ : Skin.ʽˁʼʽʷʶʵˁˁʲʷ);
				}
				else if (starPowerActive)
				{
					Anim.color = Skin.ʽˁʼʽʷʶʵˁˁʲʷ;
					Body.color = Skin.ˀʳˁʶʳʼʸʳʻʲʻ;
				}
				else
				{
					Body.color = Skin.ˁʽʾʾʿʴʳʿʴʻʷ[lane];
					Anim.color = Skin.ʳʻʴʶʺʲˁʾʴʴʷ[lane];
				}
			}
			else
			{
				if (note.HasStarPower)
				{
					if (!IsHidden && note.IsDrumGhost)
					{
						Head.sprite = AltHeadSprite;
					}
					else if (!IsHidden && note.IsDrumAccent)
					{
						Head.sprite = AltHeadSprites[NoteAnimator.FrameIndex];
					}
					else
					{
						Head.sprite = FallbackHeadSprite;
					}
					Body.sprite = BodySprites[NoteAnimator.FrameIndex];
					Overlay.sprite = OverlaySprites[NoteAnimator.FrameIndex];
					Overlay.sortingOrder = -1;
					if (starPowerActive)
					{
						Overlay.color = Skin.ʽˁʼʽʷʶʵˁˁʲʷ;
						Body.color = Skin.ˀʳˁʶʳʼʸʳʻʲʻ;
					}
					else
					{
						Overlay.color = Skin.ʾʿʶʳʹʵʾʽʾʽʴ;
						Body.color = Skin.ˁʽʾʾʿʴʳʿʴʻʷ[lane];
					}
				}
				else
				{
					if (!IsHidden && note.IsDrumGhost)
					{
						Body.sprite = ShortBodySprite;
						Head.sprite = ShortHeadSprite;
					}
					else
					{
						Body.sprite = PlainBodySprite;
						Anim.sprite = PlainAnimSprites[NoteAnimator.FrameIndex];
						Head.sprite = PlainHeadSprite;
					}
					// On a non-star-power note, the accent overlay is drawn above the head by
					// reusing the alternate head frames.
					if (!IsHidden && note.IsDrumAccent)
					{
						Overlay.sprite = AltHeadSprites[NoteAnimator.FrameIndex];
						Overlay.sortingOrder = 1;
					}
					Overlay.color = Color.white;
					if (starPowerActive)
					{
						Body.color = Skin.ʿʴʹˁʹʵʹʾʲʶʽ;
						Anim.color = Skin.ʼʷʵʿʵˁʹˁʽʻʿ;
					}
					else
					{
						Body.color = Skin.ˁʽʾʾʿʴʳʿʴʻʷ[lane];
						Anim.color = Skin.ʳʻʴʶʺʲˁʾʴʴʷ[lane];
					}
				}
				// The head stays white in every non-alternate branch, whatever tint was applied
				// above.
				Head.color = Color.white;
			}
		}
		else
		{
			if (note.HasStarPower)
			{
				Overlay.sortingOrder = 1;
				Body.sprite = ThinBodySprite;
				Head.sprite = ThinHeadSprite;
				Overlay.sprite = ThinOverlaySprites[NoteAnimator.FrameIndex];
				if (starPowerActive)
				{
					Overlay.color = Skin.ʼʿʷˀʷʸˀʹʷʻʹ;
					Body.color = Skin.ʶʽʳʼʳʲʺˁʽʲʳ;
				}
				else
				{
					Overlay.color = Skin.ʻʸʽʴʲʷʹʽˁʴʺ;
					Body.color = Skin.ʼʻʽʽˁʻʼʻʷʻˁ[lane];
				}
			}
			else
			{
				if (!IsHidden && note.IsDrumGhost)
				{
					Head.sprite = OpenHeadSprite;
					Body.sprite = OpenBodySprite;
				}
				else
				{
					Head.sprite = ThinHeadSprite;
					Body.sprite = ThinBodySprite;
					Anim.sprite = ThinAnimSprites[NoteAnimator.FrameIndex];
				}
				Overlay.color = Color.white;
			}
			// This check runs after the star-power branch, so an accent on a star-power note
			// replaces the thin overlay sprite but keeps the overlay color chosen above.
			if (!IsHidden && note.IsDrumAccent)
			{
				Overlay.sprite = OpenOverlaySprites[NoteAnimator.FrameIndex];
				Overlay.sortingOrder = 1;
			}
			if (starPowerActive)
			{
				Body.color = Skin.ʽʳʿʺˀˁˀʷʷʷʴ;
				Anim.color = Skin.ˀʻʳʷʲʺʷʶˀˁʶ;
			}
			else
			{
				Body.color = Skin.ʼʻʽʽˁʻʼʻʷʻˁ[lane];
				Anim.color = Skin.ˁʲʴʾʲˀˀʷʵʵˀ[lane];
			}
		}
		// Ghost notes shrink and fade. With a LocalScale of (1,1,1) the note becomes
		// (0.85,0.85,0.85) and the head alpha 0.85. The other renderers get alpha 1, or 0.75 when
		// the note has star power.
		if (!IsHidden && note.IsDrumGhost)
		{
			base.transform.localScale = LocalScale * 0.85f;
			float alpha = 1f;
			if (note.HasStarPower)
			{
				alpha = 0.75f;
			}
			Color color = Head.color;
			color.a = 0.85f;
			Head.color = color;
			color = Anim.color;
			color.a = alpha;
			Anim.color = color;
			color = Body.color;
			color.a = alpha;
			Body.color = color;
			color = Overlay.color;
			color.a = alpha;
			Overlay.color = color;
		}
		// Multiplying a Color by 2 doubles every channel, alpha included. For example,
		// (0.4,0.2,0.1,0.75) becomes (0.8,0.4,0.2,1.5). The head is replaced rather than scaled,
		// so it loses any ghost alpha set above.
		if (IsHighlighted && note.IsDrumActivation)
		{
			Body.color *= 2f;
			Anim.color *= 2f;
			if (note.HasFretButtons)
			{
				Head.color = Skin.ʿʴʹˁʹʵʹʾʲʶʽ * 2f;
			}
			else
			{
				Head.color = Skin.ʽʳʿʺˀˁˀʷʷʷʴ * 2f;
			}
		}
	}

	/// <summary>
	/// Setting this only stores the value. The transform picks it up on the next update.
	/// </summary>
	public Vector3 LocalScale
	{
		get
		{
			return scale;
		}
		set
		{
			scale = value;
		}
	}

	/// <summary>
	/// The IDs are looked up by name once. A name that matches no sorting layer leaves that draw
	/// path on whatever ID the lookup returns.
	/// </summary>
	private void Start()
	{
		kickLayerId = SortingLayer.NameToID("Kick / Open Notes");
		notesLayerId = SortingLayer.NameToID("Notes");
	}

	public ColorPalette2 Skin
	{
		get
		{
			return skin;
		}
		set
		{
			skin = value;
		}
	}
}
