/*
 * Shows a combo counter whose count picks a tier, one per ten hits and capped at MAX, and a digit
 * sprite. The tier selects a primary and a secondary color plus front and back overlay sprites.
 * Start loads the palette and then draws combo 0. ComboRed and CompleteCombo switch star power on
 * or off and redraw the last combo.
 */
using UnityEngine;

public class ComboColor : MonoBehaviour, IColorSelector
{
	public SpriteRenderer BackgroundRenderer;

	public SpriteRenderer IndexRenderer;

	public SpriteRenderer FrontRenderer;

	public SpriteRenderer BackRenderer;

	public Sprite[] IndexSprites;

	public Sprite[] FrontSprites;

	public Sprite[] BackSprites;

	private Color currentColor;

	private Color secondaryColor;

	private bool starPowerActive;

	private int lastCombo;

	private ColorPalette2 palette;

	/// <summary>
	/// Indexed by step, 1 to MAX; index 5 holds the star power note color.
	/// </summary>
	private Color[] COLS = new Color[6];

	private Color[] Red_COLS = new Color[6];

	private int MAX = 4;

	public ColorPalette2 Palette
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

	public void CompleteCombo()
	{
		starPowerActive = false;
		SetCombo(lastCombo);
	}

	public void SetCombo(int combo)
	{
		lastCombo = combo;
		// Traces: combo 9 gives step 1 and sprite 9, combo 25 gives step 3 and sprite 5, and combo
		// 30 or more reaches MAX and shows sprite 10.
		int step = combo / 10 + 1;
		int sprNum;
		if (step >= MAX)
		{
			step = MAX;
			sprNum = 10;
		}
		else
		{
			sprNum = combo % 10;
			// Once past the first step, an exact multiple of 10 shows the "10" sprite instead of
			// 0, e.g. combo=20 gives step 3, index 10.
			if (step > 1 && sprNum == 0)
			{
				sprNum = 10;
			}
		}
		if (starPowerActive)
		{
			if (GlobalVariables.Instance.NoteSpColors)
			{
				currentColor = COLS[5];
				secondaryColor = Red_COLS[5];
			}
			else
			{
				currentColor = COLS[step];
				secondaryColor = Red_COLS[step];
			}
			// step is at least 1 here, so the doubled value ranges 2 to 8; FrontSprites and
			// BackSprites need at least 9 entries.
			if (step == 0)
			{
				step = 2;
			}
			else
			{
				step *= 2;
			}
		}
		else
		{
			currentColor = COLS[step];
			secondaryColor = Red_COLS[step];
		}
		IndexRenderer.sprite = IndexSprites[sprNum];
		// Outside star power, step 1 shows no overlays.
		if (step > 1)
		{
			FrontRenderer.sprite = FrontSprites[step];
			BackRenderer.sprite = BackSprites[step];
		}
		else
		{
			FrontRenderer.sprite = null;
			BackRenderer.sprite = null;
		}
		// The index digit and the front overlay share the primary color, and the back overlay
		// takes the secondary color.
		FrontRenderer.color = (IndexRenderer.color = currentColor);
		BackRenderer.color = secondaryColor;
	}

	private void Start()
	{
		// Palette must be assigned before Start, because LoadComboColors reads its fields.
		LoadComboColors(Palette);
		SetCombo(0);
	}

	protected void LoadComboColors(ColorPalette2 cm)
	{
		COLS[0] = Color.black;
		COLS[1] = cm.col1;
		COLS[2] = cm.col2;
		COLS[3] = cm.col3;
		COLS[4] = cm.col4;
		COLS[5] = cm.col5;
		Red_COLS[0] = new Color(0f, 0f, 0f, 0f);
		Red_COLS[1] = new Color(0f, 0f, 0f, 0f);
		Red_COLS[2] = cm.redcol2;
		Red_COLS[3] = cm.redcol3;
		Red_COLS[4] = cm.redcol4;
		Red_COLS[5] = cm.redcol5;
		// Every entry ends at alpha 0.85, so the fully transparent Red_COLS entries become black
		// at 0.85 alpha.
		for (int i = 0; i < COLS.Length; i++)
		{
			Color color = Red_COLS[i];
			color.a = 0.85f;
			Red_COLS[i] = color;
			color = COLS[i];
			color.a = 0.85f;
			COLS[i] = color;
		}
	}

	public void ComboRed()
	{
		starPowerActive = true;
		SetCombo(lastCombo);
	}
}
