using UnityEngine;

/// <summary>
/// The five fret colours (green, red, yellow, blue, orange) as fill and outline pairs, for
/// sprites that pick a fret colour at random.
/// </summary>
public static class ColorPalette
{
	public static readonly Color[] FillColors = new Color[]
	{
		new Color(0.13f, 0.8f, 0.2f),
		new Color(0.9f, 0.15f, 0.15f),
		new Color(0.95f, 0.85f, 0.1f),
		new Color(0.15f, 0.45f, 0.95f),
		new Color(0.95f, 0.55f, 0.1f)
	};

	public static readonly Color[] OutlineColors = new Color[]
	{
		new Color(0.05f, 0.45f, 0.1f),
		new Color(0.5f, 0.05f, 0.05f),
		new Color(0.55f, 0.45f, 0.02f),
		new Color(0.05f, 0.2f, 0.55f),
		new Color(0.55f, 0.3f, 0.02f)
	};
}
