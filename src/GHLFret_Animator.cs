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
		bool flag = (noteFlags & 4) > 0;
		bool flag2 = (noteFlags & 3) == 3;
		bool flag3 = (noteFlags & 1) > 0;
		int num = fretIndex;
		if (flag)
		{
			// With bit 4 set, the fret index is mirrored within 0..2 (0↔2, 1 stays), so flipped
			// play picks the opposite palette slots; a fretIndex above 2 goes negative here.
			num = 2 - num;
		}
		// Checked before the bit tests, so an empty flag set only clears both layers.
		if (noteFlags == 0)
		{
			MainRenderer.sprite = null;
			OverlayRenderer.sprite = null;
		}
		else if (flag2)
		{
			MainRenderer.sprite = PrimarySprite;
			OverlayRenderer.sprite = (flag ? PrimaryFlipOverlaySprite : PrimaryOverlaySprite);
			// The cutout texture is taken from the overlay sprite just assigned, so the overlay
			// sprite must be set first and must not be null.
			MainMaterial.SetTexture("_CutoutTexture", OverlayRenderer.sprite.texture);
			// Palette slot num tints the base and num + 3 the overlay; the palette needs at least
			// six entries.
			MainRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[num] * BaseColor;
			OverlayRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[num + 3] * BaseColor;
		}
		else if (flag3)
		{
			MainRenderer.sprite = SecondarySprite;
			OverlayRenderer.sprite = SecondaryOverlaySprite;
			MainMaterial.SetTexture("_CutoutTexture", OverlayRenderer.sprite.texture);
			MainRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[num] * BaseColor;
			OverlayRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[num + 3] * BaseColor;
		}
		else
		{
			MainRenderer.sprite = DefaultSprite;
			OverlayRenderer.sprite = DefaultOverlaySprite;
			MainMaterial.SetTexture("_CutoutTexture", OverlayRenderer.sprite.texture);
			// The default case swaps the slots: base gets num + 3, overlay gets num.
			MainRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[num + 3] * BaseColor;
			OverlayRenderer.color = palette.ˁʼʽʻʷʽʾʳʼʺʼ[num] * BaseColor;
		}
	}

	private void Awake()
	{
		if (MainMaterial == null)
		{
			// Copies are made so per-fret texture and keyword changes don't reach the shared
			// material.
			MainMaterial = new Material(MainRenderer.material);
			OverlayMaterial = new Material(MainRenderer.material);
			MainRenderer.sharedMaterial = MainMaterial;
			MainMaterial.EnableKeyword("TEXTURE_CUTOUT");
		}
		GameObject gameObject = new GameObject("CatcherOverlay", typeof(SpriteRenderer));
		gameObject.transform.SetParent(base.transform);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;
		gameObject.layer = base.gameObject.layer;
		OverlayRenderer = gameObject.GetComponent<SpriteRenderer>();
		OverlayRenderer.color = MainRenderer.color;
		OverlayRenderer.sortingLayerName = MainRenderer.sortingLayerName;
		// One above the main renderer so the overlay draws on top.
		OverlayRenderer.sortingOrder = MainRenderer.sortingOrder + 1;
		OverlayRenderer.sharedMaterial = OverlayMaterial;
		// Captured once so every later tint multiplies the starting colour rather than a previous
		// tint.
		BaseColor = MainRenderer.color;
	}

	public override void ClearDisplay()
	{
		MainRenderer.sprite = null;
		OverlayRenderer.sprite = null;
	}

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
