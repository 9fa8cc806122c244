/*
 * Drives a fret drawn by two sprite renderers: the assigned main renderer and an overlay child
 * that Awake creates. ApplyCutoutFrame reads note flag bits to choose a sprite pair. It feeds the
 * overlay sprite's texture into the main material's cutout texture and tints both renderers from
 * the palette times the starting color. The other overrides either blank both sprites or do
 * nothing to them. Awake must run before any other method, because it sets OverlayRenderer.
 */
using UnityEngine;

public class GHLFret_Animator : BaseFretAnimator
{
	public SpriteRenderer MainRenderer;

	private SpriteRenderer OverlayRenderer;

	public Sprite DefaultSprite;

	public Sprite SecondarySprite;

	public Sprite PrimarySprite;

	public Sprite SecondaryOverlaySprite;

	public Sprite DefaultOverlaySprite;

	public Sprite PrimaryFlipOverlaySprite;

	public Sprite PrimaryOverlaySprite;

	public bool IsSelected2;

	private Color BaseColor;

	public Material MainMaterial;

	public Material OverlayMaterial;

	public override void ResetSprites()
	{
		MainRenderer.sprite = null;
		OverlayRenderer.sprite = null;
	}

	public override void ClearSprites()
	{
		MainRenderer.sprite = null;
		OverlayRenderer.sprite = null;
	}

	public void ApplyCutoutFrame(ColorPalette2 palette, int fretIndex, ushort noteFlags)
	{
		// Bit 4 mirrors the slot and bits 1 and 2 pick the sprite pair. Example: fretIndex 0 with
		// flags 7 gives flipped, bothRows and slot 2, so the palette entries used are 2 and 5.
		bool flipped = (noteFlags & 4) > 0;
		bool bothRows = (noteFlags & 3) == 3;
		bool lowerRow = (noteFlags & 1) > 0;
		int slot = fretIndex;
		if (flipped)
		{
			slot = 2 - slot;
		}
		// Only flags of zero clear the frame; flags of 4 alone (flipped, no row bits) reach the
		// default branch with a mirrored slot.
		if (noteFlags == 0)
		{
			MainRenderer.sprite = null;
			OverlayRenderer.sprite = null;
		}
		else if (bothRows)
		{
			MainRenderer.sprite = PrimarySprite;
			OverlayRenderer.sprite = (flipped ? PrimaryFlipOverlaySprite : PrimaryOverlaySprite);
			// The chosen overlay sprite must be assigned, since its texture becomes the cutout the
			// main material samples.
			MainMaterial.SetTexture("_CutoutTexture", OverlayRenderer.sprite.texture);
			// Palette entry slot tints the base and slot + 3 the overlay; the palette needs at least
			// six entries.
			MainRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[slot] * BaseColor;
			OverlayRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[slot + 3] * BaseColor;
		}
		else if (lowerRow)
		{
			MainRenderer.sprite = SecondarySprite;
			OverlayRenderer.sprite = SecondaryOverlaySprite;
			MainMaterial.SetTexture("_CutoutTexture", OverlayRenderer.sprite.texture);
			MainRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[slot] * BaseColor;
			OverlayRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[slot + 3] * BaseColor;
		}
		else
		{
			MainRenderer.sprite = DefaultSprite;
			OverlayRenderer.sprite = DefaultOverlaySprite;
			MainMaterial.SetTexture("_CutoutTexture", OverlayRenderer.sprite.texture);
			// The default case swaps the slots: base gets slot + 3, overlay gets slot.
			MainRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[slot + 3] * BaseColor;
			OverlayRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[slot] * BaseColor;
		}
	}

	private void Awake()
	{
		if (MainMaterial == null)
		{
			// Both materials are copies of the renderer's material, so the cutout keyword and
			// texture change this fret only.
			MainMaterial = new Material(MainRenderer.material);
			OverlayMaterial = new Material(MainRenderer.material);
			MainRenderer.sharedMaterial = MainMaterial;
			MainMaterial.EnableKeyword("TEXTURE_CUTOUT");
		}
		// The overlay copies the parent's transform, layer and sorting layer, and sorts one order
		// higher so it draws over the base.
		GameObject overlayObject = new GameObject("CatcherOverlay", typeof(SpriteRenderer));
		overlayObject.transform.SetParent(base.transform);
		overlayObject.transform.localPosition = Vector3.zero;
		overlayObject.transform.localRotation = Quaternion.identity;
		overlayObject.transform.localScale = Vector3.one;
		overlayObject.layer = base.gameObject.layer;
		OverlayRenderer = overlayObject.GetComponent<SpriteRenderer>();
		OverlayRenderer.color = MainRenderer.color;
		OverlayRenderer.sortingLayerName = MainRenderer.sortingLayerName;
		OverlayRenderer.sortingOrder = MainRenderer.sortingOrder + 1;
		OverlayRenderer.sharedMaterial = OverlayMaterial;
		// This starting color multiplies every palette tint in ApplyCutoutFrame.
		BaseColor = MainRenderer.color;
	}

	public override void ClearDisplay()
	{
		MainRenderer.sprite = null;
		OverlayRenderer.sprite = null;
	}

	/// <summary>
	/// Nothing is reset here; the sprite-clearing overrides blank both renderers instead.
	/// </summary>
	public override void ResetState()
	{
	}

	/// <summary>
	/// Six-fret frets are lit through ApplyCutoutFrame; this only keeps the selected state.
	/// </summary>
	public override void SetPlaybackState(bool isActive, bool instant)
	{
		IsSelected = isActive;
	}

	public override void RefreshVisuals()
	{
		MainRenderer.sprite = null;
		OverlayRenderer.sprite = null;
	}
}
