/*
 * Holds every highway colour as a public field with a built-in default, then exposes the same
 * colours again as properties under the names the visuals read them by. Each property reads its
 * field on every call, so a field that is changed, or an array that is replaced, after
 * construction shows through all of its aliases at once. Array properties return the field's own
 * array, so writing an element through one of them writes the palette itself.
 */
using UnityEngine;

/// <summary>
/// The colours every highway visual reads, filled from the selected colour theme (see
/// ColorSettings, which loads them from Custom/Colors/*.ini). Each public field is one key of the
/// theme file, under the section its Header names; arrays take one key per entry (LaneColors0,
/// LaneColors1, ...). The other members are the names the visuals read the same colours by.
/// </summary>
public class ColorPalette2
{
	/// <summary>
	/// Five entries, one per lane in index order; GreenColor to OrangeColor index 0 to 4 directly,
	/// so with a theme that has fewer entries, reading the later ones throws.
	/// </summary>
	[Header("guitar")]
	public Color[] LaneColors = new Color[]
	{
		new Color(0.13f, 0.8f, 0.2f),
		new Color(0.9f, 0.15f, 0.15f),
		new Color(0.95f, 0.85f, 0.1f),
		new Color(0.15f, 0.45f, 0.95f),
		new Color(0.95f, 0.55f, 0.1f)
	};

	/// <summary>
	/// Pairs with LaneColors by index; each default is a lighter version of the lane colour at the
	/// same index.
	/// </summary>
	public Color[] NoteAnimColors = new Color[]
	{
		new Color(0.55f, 1f, 0.6f),
		new Color(1f, 0.55f, 0.55f),
		new Color(1f, 0.95f, 0.55f),
		new Color(0.55f, 0.75f, 1f),
		new Color(1f, 0.8f, 0.5f)
	};

	/// <summary>
	/// OpenColor, OpenSustainColor and OpenHeadColor share a default but are separate keys; of the
	/// three, only OpenHeadColor has an alias below.
	/// </summary>
	public Color OpenColor = new Color(0.75f, 0.3f, 0.95f);

	public Color OpenSustainColor = new Color(0.75f, 0.3f, 0.95f);

	public Color OpenHeadColor = new Color(0.75f, 0.3f, 0.95f);

	public Color OpenAnimColor = new Color(0.9f, 0.65f, 1f);

	public Color OpenStarColor = new Color(0.45f, 0.9f, 1f);

	/// <summary>
	/// The colour of notes and sustains while star power is active.
	/// </summary>
	public Color BotColor = new Color(0.25f, 0.75f, 1f);

	/// <summary>
	/// Starts equal to BotColor but is a separate key.
	/// </summary>
	public Color BotStarPowerColor = new Color(0.25f, 0.75f, 1f);

	/// <summary>
	/// The colour of star-power phrase notes and their sustains.
	/// </summary>
	public Color StarPowerColor = new Color(0.45f, 0.9f, 1f);

	public Color NoteStarAnimColor = new Color(0.7f, 0.95f, 1f);

	public Color NoteStarActiveAnimColor = new Color(0.8f, 1f, 1f);

	public Color NoteStarActiveBodyColor = new Color(0.45f, 0.9f, 1f);

	public Color NoteActiveAnimColor = new Color(0.6f, 0.9f, 1f);

	public Color NoteActiveBodyColor = new Color(0.25f, 0.75f, 1f);

	/// <summary>
	/// Six entries; by default indices 0 to 2 are dark and 3 to 5 are light. The six-fret aliases
	/// index all six directly, so a theme must keep six entries.
	/// </summary>
	[Header("ghl")]
	public Color[] FretColors = new Color[]
	{
		new Color(0.15f, 0.15f, 0.15f),
		new Color(0.15f, 0.15f, 0.15f),
		new Color(0.15f, 0.15f, 0.15f),
		new Color(0.95f, 0.95f, 0.95f),
		new Color(0.95f, 0.95f, 0.95f),
		new Color(0.95f, 0.95f, 0.95f)
	};

	/// <summary>
	/// Seven entries, one more than FretColors; the last defaults to the same value as OpenColor.
	/// </summary>
	public Color[] TapColors = new Color[]
	{
		new Color(0.6f, 0.3f, 0.9f),
		new Color(0.6f, 0.3f, 0.9f),
		new Color(0.6f, 0.3f, 0.9f),
		new Color(0.8f, 0.6f, 1f),
		new Color(0.8f, 0.6f, 1f),
		new Color(0.8f, 0.6f, 1f),
		new Color(0.75f, 0.3f, 0.95f)
	};

	/// <summary>
	/// Most defaults pass three components and so get alpha 1; HopoColor, GlowColor and
	/// ParticleFadeColor are the ones that start partly transparent.
	/// </summary>
	public Color HopoColor = new Color(1f, 1f, 1f, 0.8f);

	public Color RimColor = new Color(0.25f, 0.75f, 1f);

	public Color DefaultPaletteColor = new Color(0.75f, 0.3f, 0.95f);

	public Color BoltColor = new Color(0.85f, 0.95f, 1f);

	/// <summary>
	/// NoteLane0 to NoteLane3, baseColors and markerColors all read this one array, so a theme's
	/// four pad entries feed all of them.
	/// </summary>
	[Header("drums")]
	public Color[] PadColors = new Color[]
	{
		new Color(0.9f, 0.15f, 0.15f),
		new Color(0.95f, 0.85f, 0.1f),
		new Color(0.15f, 0.45f, 0.95f),
		new Color(0.13f, 0.8f, 0.2f)
	};

	public Color[] PadAnimColors = new Color[]
	{
		new Color(1f, 0.55f, 0.55f),
		new Color(1f, 0.95f, 0.55f),
		new Color(0.55f, 0.75f, 1f),
		new Color(0.55f, 1f, 0.6f)
	};

	/// <summary>
	/// The cymbal colours start equal to the pad colours at the same index but are separate keys,
	/// so a theme can set them apart.
	/// </summary>
	public Color[] CymbalColors = new Color[]
	{
		new Color(0.9f, 0.15f, 0.15f),
		new Color(0.95f, 0.85f, 0.1f),
		new Color(0.15f, 0.45f, 0.95f),
		new Color(0.13f, 0.8f, 0.2f)
	};

	public Color[] CymbalAnimColors = new Color[]
	{
		new Color(1f, 0.55f, 0.55f),
		new Color(1f, 0.95f, 0.55f),
		new Color(0.55f, 0.75f, 1f),
		new Color(0.55f, 1f, 0.6f)
	};

	public Color KickColor = new Color(0.95f, 0.55f, 0.1f);

	public Color KickAnimColor = new Color(1f, 0.8f, 0.5f);

	public Color KickStarOverlayColor = new Color(0.45f, 0.9f, 1f);

	public Color KickActiveColor = new Color(0.25f, 0.75f, 1f);

	public Color KickActiveAnimColor = new Color(0.6f, 0.9f, 1f);

	public Color KickActiveStarColor = new Color(0.45f, 0.9f, 1f);

	public Color KickActiveStarAnimColor = new Color(0.8f, 1f, 1f);

	public Color PadStarColor = new Color(0.45f, 0.9f, 1f);

	public Color PadStarOverlayColor = new Color(0.7f, 0.95f, 1f);

	public Color PadActiveColor = new Color(0.25f, 0.75f, 1f);

	public Color PadActiveBodyColor = new Color(0.25f, 0.75f, 1f);

	public Color PadActiveAnimColor = new Color(0.6f, 0.9f, 1f);

	public Color CymbalStarOverlayColor = new Color(0.7f, 0.95f, 1f);

	public Color CymbalActiveStarOverlayColor = new Color(0.8f, 1f, 1f);

	public Color CymbalActiveStarColor = new Color(0.45f, 0.9f, 1f);

	public Color CymbalActiveColor = new Color(0.25f, 0.75f, 1f);

	public Color CymbalActiveAnimColor = new Color(0.6f, 0.9f, 1f);

	/// <summary>
	/// ParticleOpaqueColor and ParticleColor start at this value, and ParticleFadeColor at its RGB
	/// with alpha 0.5; each is a separate key.
	/// </summary>
	[Header("neck")]
	public Color HitColor = new Color(1f, 0.85f, 0.4f);

	public Color OpenDefaultColor = new Color(0.75f, 0.3f, 0.95f);

	public Color SecondaryOffColor = new Color(1f, 0.6f, 0.2f);

	public Color SustainOffColor = new Color(1f, 0.6f, 0.2f);

	public Color SustainOnColor = new Color(0.45f, 0.9f, 1f);

	public Color FlashOffColor = new Color(1f, 1f, 1f);

	public Color ParticleOpaqueColor = new Color(1f, 0.85f, 0.4f);

	public Color ParticleFadeColor = new Color(1f, 0.85f, 0.4f, 0.5f);

	public Color DrumColor = new Color(1f, 0.6f, 0.2f);

	public Color GlowColor = new Color(1f, 1f, 1f, 0.6f);

	public Color HighlightParticleColor = new Color(0.45f, 0.9f, 1f);

	public Color ParticleColor = new Color(1f, 0.85f, 0.4f);

	/// <summary>
	/// BaseColors and MarkerColors start equal to LaneColors, and GlowColors to NoteAnimColors, yet
	/// none of these three is read by the lower-case drum aliases below.
	/// </summary>
	[Header("frets")]
	public Color[] BaseColors = new Color[]
	{
		new Color(0.13f, 0.8f, 0.2f),
		new Color(0.9f, 0.15f, 0.15f),
		new Color(0.95f, 0.85f, 0.1f),
		new Color(0.15f, 0.45f, 0.95f),
		new Color(0.95f, 0.55f, 0.1f)
	};

	public Color[] GlowColors = new Color[]
	{
		new Color(0.55f, 1f, 0.6f),
		new Color(1f, 0.55f, 0.55f),
		new Color(1f, 0.95f, 0.55f),
		new Color(0.55f, 0.75f, 1f),
		new Color(1f, 0.8f, 0.5f)
	};

	/// <summary>
	/// Five entries, all light grey by default; frameColors also hands this array to the drums,
	/// which have four pads.
	/// </summary>
	public Color[] FrameColors = new Color[]
	{
		new Color(0.8f, 0.8f, 0.8f),
		new Color(0.8f, 0.8f, 0.8f),
		new Color(0.8f, 0.8f, 0.8f),
		new Color(0.8f, 0.8f, 0.8f),
		new Color(0.8f, 0.8f, 0.8f)
	};

	public Color[] MarkerColors = new Color[]
	{
		new Color(0.13f, 0.8f, 0.2f),
		new Color(0.9f, 0.15f, 0.15f),
		new Color(0.95f, 0.85f, 0.1f),
		new Color(0.15f, 0.45f, 0.95f),
		new Color(0.95f, 0.55f, 0.1f)
	};

	public Color AltColor = new Color(0.45f, 0.9f, 1f);

	/// <summary>
	/// redcol2 to redcol5 pair with col2 to col5 by number; there is no redcol1.
	/// </summary>
	[Header("combo")]
	public Color col1 = new Color(1f, 1f, 1f);

	public Color col2 = new Color(1f, 0.85f, 0.2f);

	public Color col3 = new Color(0.3f, 0.9f, 0.3f);

	public Color col4 = new Color(0.75f, 0.3f, 0.95f);

	public Color col5 = new Color(0.45f, 0.9f, 1f);

	public Color redcol2 = new Color(1f, 0.6f, 0.1f);

	public Color redcol3 = new Color(0.1f, 0.6f, 0.1f);

	public Color redcol4 = new Color(0.5f, 0.1f, 0.7f);

	public Color redcol5 = new Color(0.2f, 0.6f, 1f);

	/// <summary>
	/// StarPowerNeckColor starts equal to BotColor and StarPowerBodyColor to StarPowerColor; each
	/// is read again through one alias at the end.
	/// </summary>
	[Header("starpower")]
	public Color StarPowerNeckColor = new Color(0.25f, 0.75f, 1f);

	public Color StarPowerBodyColor = new Color(0.45f, 0.9f, 1f);

	// Five-fret lane markers: one lane colour each.
	public Color GreenColor => LaneColors[0];

	public Color RedColor => LaneColors[1];

	public Color YellowColor => LaneColors[2];

	public Color BlueColor => LaneColors[3];

	public Color OrangeColor => LaneColors[4];

	// Six-fret notes by button: bits 1, 2, 4 are FretColors 0-2 and bits 8, 16, 32 FretColors 3-5.
	public Color ʺʹʷʹʳʹʺʷʾʸʲ => FretColors[0];

	public Color ˀʿʸʷʲʼʲʷʿʺʼ => FretColors[1];

	public Color ʲʳʲʽʼʴʻʾʺˀʿ => FretColors[2];

	public Color ˀˁʾʽʶʹʴʿʽʼˀ => FretColors[3];

	public Color ʲʵˀʼʷʿʲʵʽʿʷ => FretColors[4];

	public Color ʻʿʻʾʻʺʶʼʽʹʽ => FretColors[5];

	/// <summary>
	/// Returns BotColor, although it is listed among the six-fret aliases.
	/// </summary>
	public Color ʼʽʴˀʽʶʴˁʶʲʻ => BotColor;

	/// <summary>
	/// Their lengths follow the theme's entry counts, five and six with the defaults.
	/// </summary>
	public Color[] ʷʾʳʸʹʶʳʸʲʼʳ => LaneColors;

	public Color[] ˁʼʽʻʷʽʾʳʼʺʼ => FretColors;

	// Five-fret note heads.
	public Color[] ʳʳʿʳˀʶʼʻʳʶʸ => LaneColors;

	public Color[] ʶˀʸʾʳʿʳˀʺˀʲ => NoteAnimColors;

	public Color ʳʵʿʴʻʷʷʷʸʹʼ => NoteStarAnimColor;

	public Color ʸʻʵʶʵʲʹʼˁʼʷ => NoteStarActiveAnimColor;

	public Color ˀʶʹʸʴʾʼʴˁʿʶ => NoteStarActiveBodyColor;

	public Color ʴʺʺʶʲʾʲˁˀʶʶ => NoteActiveAnimColor;

	public Color ʲʴʸʻʶʿʺʶʻʿʸ => NoteActiveBodyColor;

	public Color ʼˀʴʻʽʷʷʿʴʻˁ => OpenHeadColor;

	public Color ʹʻʴˁʵˀˁˁʵˀʼ => OpenAnimColor;

	public Color ˀˁʹˀʳʴʷʶʵʳʸ => OpenStarColor;

	// Drum lane markers and note heads.
	public Color NoteLane0 => PadColors[0];

	public Color NoteLane1 => PadColors[1];

	public Color NoteLane2 => PadColors[2];

	public Color NoteLane3 => PadColors[3];

	/// <summary>
	/// NoteKick and ʹʹʻʹʽʳʻʽʼʺˀ both return KickColor.
	/// </summary>
	public Color NoteKick => KickColor;

	public Color CymbalLane0 => CymbalColors[0];

	public Color CymbalLane1 => CymbalColors[1];

	public Color CymbalLane2 => CymbalColors[2];

	public Color CymbalLane3 => CymbalColors[3];

	public Color[] ˁʽʾʾʿʴʳʿʴʻʷ => PadColors;

	public Color[] ʳʻʴʶʺʲˁʾʴʴʷ => PadAnimColors;

	public Color[] ʼʻʽʽˁʻʼʻʷʻˁ => CymbalColors;

	public Color[] ˁʲʴʾʲˀˀʷʵʵˀ => CymbalAnimColors;

	public Color ʹʹʻʹʽʳʻʽʼʺˀ => KickColor;

	public Color ʵʻˁʶʷʻʼˁʲʶˁ => KickAnimColor;

	public Color ʶʷʻʹʹʺʵʿʲʴˁ => KickStarOverlayColor;

	public Color ʶʻʼʲʸˁʺʻʽʼˀ => KickActiveColor;

	public Color ʵʴʲˁˁʳʸˀʲʳˀ => KickActiveAnimColor;

	public Color ʿʾˁʻʽˁʼʷʲˁʲ => KickActiveStarColor;

	public Color ˀʷʾʳʾʾʼʽʽʴʲ => KickActiveStarAnimColor;

	public Color ʽˁʼʽʷʶʵˁˁʲʷ => PadStarColor;

	public Color ʾʿʶʳʹʵʾʽʾʽʴ => PadStarOverlayColor;

	public Color ʿʴʹˁʹʵʹʾʲʶʽ => PadActiveColor;

	public Color ˀʳˁʶʳʼʸʳʻʲʻ => PadActiveBodyColor;

	public Color ʼʷʵʿʵˁʹˁʽʻʿ => PadActiveAnimColor;

	public Color ʻʸʽʴʲʷʹʽˁʴʺ => CymbalStarOverlayColor;

	public Color ʼʿʷˀʷʸˀʹʷʻʹ => CymbalActiveStarOverlayColor;

	public Color ʶʽʳʼʳʲʺˁʽʲʳ => CymbalActiveStarColor;

	public Color ʽʳʿʺˀˁˀʷʷʷʴ => CymbalActiveColor;

	public Color ˀʻʳʷʲʺʷʶˀˁʶ => CymbalActiveAnimColor;

	// Drum frets read their pad colours by lower-case names.
	public Color[] baseColors => PadColors;

	public Color[] glowColors => PadAnimColors;

	public Color[] frameColors => FrameColors;

	public Color[] markerColors => PadColors;

	/// <summary>
	/// hiddenColor and AltColor are the same colour under two names.
	/// </summary>
	public Color hiddenColor => AltColor;

	// Star-power neck glow.
	public Color ʸʿʶʴʷʻʸʶʹʻʴ => StarPowerNeckColor;

	public Color ʼʶʿʺʶʷˀʾʺʿʵ => StarPowerBodyColor;
}
