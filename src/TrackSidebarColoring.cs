/*
 * Tints the attached sprite by writing a mode-specific color into its "_BlendColor" shader
 * property through a per-renderer MaterialPropertyBlock, leaving the shared material unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TrackSidebarColoring : MonoBehaviour
{
	private SpriteRenderer spriter;

	private MaterialPropertyBlock materialPropertyBlock;

	private int colorID;

	[SerializeField]
	private Color drunkModeColor;

	[SerializeField]
	private Color precisionModeColor;

	public void SetSidebarColor(SidebarColorMode mode)
	{
		// If this is called before Awake has run, the fields are still unset, so initialize them
		// first.
		if (spriter == null)
		{
			Awake();
		}
		// Reading the current block first keeps other overrides already set on this renderer.
		spriter.GetPropertyBlock(materialPropertyBlock);
		switch (mode)
		{
		case SidebarColorMode.DrunkMode:
			materialPropertyBlock.SetColor(colorID, drunkModeColor);
			break;
		case SidebarColorMode.PrecisionMode:
			materialPropertyBlock.SetColor(colorID, precisionModeColor);
			break;
		}
		spriter.SetPropertyBlock(materialPropertyBlock);
	}

	public void Awake()
	{
		materialPropertyBlock = new MaterialPropertyBlock();
		spriter = GetComponent<SpriteRenderer>();
		colorID = Shader.PropertyToID("_BlendColor");
	}
}
