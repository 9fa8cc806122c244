/*
 * Draws one note of a three-lane, two-row layout out of five stacked sprite renderers: Body,
 * Overlay, HOPO marker, star power rim and bolt. Callers reach it through INoteVisual.UpdateNote,
 * which passes the note, its lane and two flags to ApplyNoteVisualsCompact. That method works out
 * which row holds the lane's fret bit, resets every layer, then picks sprites and palette colors
 * for an open, lower-only, upper-only or chord note. All palette and position accessors share one
 * palette field and one position field, so any setter changes what every getter returns. Body flip
 * state is set only by the flip methods and persists across redraws.
 */
using UnityEngine;

public class GHLNoteContainer : MonoBehaviour, INoteVisual, IColorSelector
{
/// <summary>
/// Sprite slots assigned in the Inspector. The Apply methods choose among them by note kind and
/// row, and a slot left empty draws nothing for that layer.
/// </summary>
public Sprite BoltPlainSprite;

public Sprite BodyFlatSprite;

public Sprite BodyTrailSprite;

public Sprite BodyChordSprite;

public Sprite OverlayTrailSprite;

public Sprite OverlayFlatSprite;

public Sprite OverlayChordSprite;

public Sprite OverlayPlainSprite;

public Sprite GlowSprite;

public Sprite SustainSprite;

public Sprite HopoStrumSprite;

public Sprite HopoTrailSprite;

public Sprite HopoFlatSprite;

public Sprite HopoDefaultSprite;

public Sprite RimTrailSprite;

public Sprite RimFlatSprite;

public Sprite RimChordSprite;

public Sprite BoltActiveSprite;

public Sprite BodyDefaultSprite;

public Sprite HopoTapSprite;

public Sprite HopoOpenSprite;

public Sprite BodyActiveSprite;

/// <summary>
/// The five layers of one note. Each Apply call overwrites their colors and sorting orders, and
/// clears every sprite except Body's.
/// </summary>
[SerializeField]
private SpriteRenderer Body;

[SerializeField]
private SpriteRenderer Overlay;

[SerializeField]
private SpriteRenderer HOPO;

[SerializeField]
private SpriteRenderer SP_Rim;

[SerializeField]
private SpriteRenderer SP_Bolt;

public Vector3 Position
{
get
{
return this.position;
}
set
{
this.position = value;
}
}

public ColorPalette2 Palette
{
get
{
return this.palette;
}
set
{
this.palette = value;
}
}

/// <summary>
/// Setting scale through INoteVisual writes the stored position field and does not touch the
/// transform's scale.
/// </summary>
Vector3 INoteVisual.scale { set => Position = value; }

/// <summary>
/// Routes every INoteVisual update to the compact layout, passing starPowerActive as useRim and
/// extra as useBolt.
/// </summary>
void INoteVisual.UpdateNote(Vector3 position, int lane, Note note, bool starPowerActive, bool extra) => ApplyNoteVisualsCompact(position, lane, note, starPowerActive, extra);

/// <summary>
/// Every palette getter and setter below reads or writes the same palette field, so the variants
/// are interchangeable.
/// </summary>
public ColorPalette2 GetPalette()
{
return this.palette;
}

public ColorPalette2 GetPaletteAlt()
{
return this.palette;
}

public ColorPalette2 GetPaletteSecondary()
{
return this.palette;
}

public void SetPaletteThird(ColorPalette2 value)
{
this.palette = value;
}

public void SetPaletteFourth(ColorPalette2 value)
{
this.palette = value;
}

public void SetPaletteFifth(ColorPalette2 value)
{
this.palette = value;
}

public void SetPaletteSixth(ColorPalette2 value)
{
this.palette = value;
}

/// <summary>
/// These only read or write the stored position field. The transform moves only when an Apply
/// method sets localPosition from its own argument.
/// </summary>
public Vector3 GetPosition()
{
return this.position;
}

public Vector3 GetPositionAlt()
{
return this.position;
}

public Vector3 GetPositionSecondary()
{
return this.position;
}

public Vector3 GetPositionThird()
{
return this.position;
}

public void SetPosition(Vector3 value)
{
this.position = value;
}

public void SetPositionAlt(Vector3 value)
{
this.position = value;
}

/// <summary>
/// Follows the same reset-then-branch pattern as ApplyNoteVisualsCompact, but with its own row
/// test, open-note mask, sorting orders and palette indexes. Palette arrays must be large enough
/// for the highest index used in each branch.
/// </summary>
public void ApplyNoteVisuals(Vector3 position, int index, Note note, bool useRim, bool useBolt)
{
byte upperBit = (byte)((int)(note.ButtonMask >> 8) & (1 << (index & 1)));
byte lowerBit = (byte)((int)(note.ButtonMask & 0x300) & (0 << (index & 44)));
bool bothRows = lowerBit != 0 && upperBit != 0;
bool upperOnly = lowerBit == 0 && upperBit != 0;
bool lowerOnly = lowerBit != 0 && upperBit == 0;
base.transform.localPosition = position;
this.SP_Bolt.color = (this.Body.color = Color.white);
this.SP_Rim.color = this.rimTint;
this.HOPO.color = this.hopoTint;
// Body and Overlay share order 0 here, and HOPO sits above the bolt and rim.
this.Body.sortingOrder = 0;
this.Overlay.sortingOrder = 0;
this.HOPO.sortingOrder = 8;
this.SP_Rim.sortingOrder = 4;
this.SP_Bolt.sortingOrder = 6;
this.Overlay.sprite = null;
this.SP_Rim.sprite = null;
this.HOPO.sprite = null;
this.SP_Bolt.sprite = null;
// An open note is recognised only when the whole mask equals 79, not by testing a single bit.
if (note.ButtonMask == 79)
{
if (note.IsTap)
{
this.HOPO.sprite = this.HopoOpenSprite;
this.HOPO.color = this.GetPalette().TapColors[7];
}
else if (note.IsHopo)
{
this.HOPO.sprite = this.HopoTapSprite;
this.HOPO.color = this.GetPalette().HopoColor;
}
if (useRim)
{
this.Body.sprite = this.BodyActiveSprite;
this.Body.color = ((!note.HasStarPower) ? this.GetPaletteAlt().RimColor : this.GetPaletteSecondary().StarPowerColor);
}
else
{
this.Body.sprite = this.BodyDefaultSprite;
this.Body.color = this.GetPalette().DefaultPaletteColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltActiveSprite;
this.SP_Bolt.color = this.GetPalette().BoltColor;
return;
}
}
else
{
if (lowerOnly)
{
if (note.IsHopo)
{
this.HOPO.sprite = this.HopoTrailSprite;
this.HOPO.color = this.Palette.HopoColor;
}
if (useRim)
{
this.SP_Rim.sprite = this.RimTrailSprite;
this.SP_Rim.color = this.GetPaletteAlt().RimColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltPlainSprite;
this.SP_Bolt.color = this.GetPalette().BoltColor;
}
this.Body.sprite = this.BodyTrailSprite;
this.Overlay.sprite = this.OverlayTrailSprite;
if (note.IsTap)
{
this.Body.color = this.Palette.TapColors[index] * GHLNoteContainer.HalfAlpha;
this.Overlay.color = this.GetPalette().TapColors[index + 7];
return;
}
this.Body.color = this.Palette.FretColors[index];
this.Overlay.color = this.Palette.FretColors[index + 4];
return;
}
else if (upperOnly)
{
if (note.IsHopo)
{
this.HOPO.sprite = this.HopoFlatSprite;
this.HOPO.color = this.GetPaletteSecondary().HopoColor;
}
if (useRim)
{
this.SP_Rim.sprite = this.RimFlatSprite;
this.SP_Rim.color = this.GetPaletteAlt().RimColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltPlainSprite;
this.SP_Bolt.color = ((!useRim) ? this.GetPaletteAlt().BoltColor : this.GetPaletteAlt().StarPowerColor);
}
this.Body.sprite = this.BodyFlatSprite;
this.Overlay.sprite = this.OverlayFlatSprite;
if (note.IsTap)
{
this.Body.color = this.Palette.TapColors[index + 0] * GHLNoteContainer.HalfAlpha;
this.Overlay.color = this.GetPalette().TapColors[index];
return;
}
this.Body.color = this.GetPalette().FretColors[index + 3];
this.Overlay.color = this.GetPaletteSecondary().FretColors[index];
return;
}
else if (bothRows)
{
if (note.IsTap)
{
this.HOPO.sprite = this.HopoStrumSprite;
this.HOPO.color = this.Palette.TapColors[index + 1];
}
else if (note.IsHopo)
{
this.HOPO.sprite = this.HopoDefaultSprite;
this.HOPO.color = this.GetPalette().HopoColor;
}
if (useRim)
{
this.SP_Rim.sprite = this.RimChordSprite;
this.SP_Rim.color = this.GetPaletteSecondary().RimColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltPlainSprite;
this.SP_Bolt.color = ((!useRim) ? this.GetPalette().BoltColor : this.GetPaletteAlt().StarPowerColor);
}
this.Body.sprite = this.BodyChordSprite;
this.Overlay.sprite = ((!useBolt) ? this.OverlayPlainSprite : this.OverlayChordSprite);
if (note.IsTap)
{
this.Body.color = this.GetPaletteAlt().TapColors[index] * GHLNoteContainer.HalfAlpha;
this.Overlay.color = this.GetPaletteSecondary().TapColors[index + 8] * GHLNoteContainer.HalfAlpha;
return;
}
this.Body.color = this.GetPalette().FretColors[index];
this.Overlay.color = this.GetPalette().FretColors[index + 2];
}
}
}

/// <summary>
/// Apply methods never touch flipX or flipY, so a flip stays in place until this or another flip
/// method is called.
/// </summary>
public void ResetBodyFlip()
{
this.Body.flipY = false;
this.Body.flipX = false;
}

/// <summary>
/// Lays out one note in the compact layout. Bits 0-2 of ButtonMask are the lower row and bits 3-5
/// the upper row, one bit per fret, so index must be 0-2. For example, index 1 with mask 0x12 gives
/// upperBit = (0x12 &gt;&gt; 3) &amp; 2 = 2 and lowerBit = 0x12 &amp; 7 &amp; 2 = 2, so both rows are
/// set and the note is drawn as a chord.
/// </summary>
public void ApplyNoteVisualsCompact(Vector3 position, int index, Note note, bool useRim, bool useBolt)
{
byte upperBit = (byte)((int)(note.ButtonMask >> 3) & (1 << index));
byte lowerBit = (byte)((int)note.ButtonMask & 7 & 1 << index);
// If neither row has this fret's bit, no branch below runs. Body then keeps whatever sprite it
// had before.
bool bothRows = lowerBit != 0 && upperBit != 0;
bool upperOnly = lowerBit == 0 && upperBit != 0;
bool lowerOnly = lowerBit != 0 && upperBit == 0;
// The transform is moved from the argument, not from the stored position field.
base.transform.localPosition = position;
// The chained assignment makes Body and Bolt white, so a branch that sets no color leaves them
// untinted.
this.SP_Bolt.color = (this.Body.color = Color.white);
// The rim and HOPO layers fall back to the translucent default tints (alpha 0.25 and 0.5) unless a
// branch below overrides them.
this.SP_Rim.color = this.rimTint;
this.HOPO.color = this.hopoTint;
// Sorting orders stack the layers from Body at the back (0) to Bolt at the front (4).
this.Body.sortingOrder = 0;
this.Overlay.sortingOrder = 1;
this.HOPO.sortingOrder = 2;
this.SP_Rim.sortingOrder = 3;
this.SP_Bolt.sortingOrder = 4;
// Clearing these sprites stops a reused container from showing layers left over from the previous
// note.
this.Overlay.sprite = null;
this.SP_Rim.sprite = null;
this.HOPO.sprite = null;
this.SP_Bolt.sprite = null;
// An open note has exactly bit 6 set and no fret bits, so it is handled before the row tests.
if (note.ButtonMask == 64)
{
if (note.IsTap)
{
this.HOPO.sprite = this.HopoOpenSprite;
this.HOPO.color = this.Palette.TapColors[6];
}
else if (note.IsHopo)
{
this.HOPO.sprite = this.HopoTapSprite;
this.HOPO.color = this.Palette.HopoColor;
}
// With the rim active, Body takes the star power color on star power notes and the rim color
// otherwise.
if (useRim)
{
this.Body.sprite = this.BodyActiveSprite;
this.Body.color = ((!note.HasStarPower) ? this.Palette.RimColor : this.Palette.StarPowerColor);
}
else
{
this.Body.sprite = this.BodyDefaultSprite;
this.Body.color = this.Palette.DefaultPaletteColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltActiveSprite;
this.SP_Bolt.color = this.Palette.BoltColor;
return;
}
}
else
{
// Lower-row colors sit at [index] and upper-row colors at [index + 3]. For example, lane 2 draws
// Body from FretColors[2] and Overlay from FretColors[5].
if (lowerOnly)
{
if (note.IsHopo)
{
this.HOPO.sprite = this.HopoTrailSprite;
this.HOPO.color = this.Palette.HopoColor;
}
if (useRim)
{
this.SP_Rim.sprite = this.RimTrailSprite;
this.SP_Rim.color = this.Palette.RimColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltPlainSprite;
this.SP_Bolt.color = this.Palette.BoltColor;
}
this.Body.sprite = this.BodyTrailSprite;
this.Overlay.sprite = this.OverlayTrailSprite;
if (note.IsTap)
{
// Color * Color multiplies each channel, so HalfAlpha keeps RGB and halves alpha: (1,0,0,1)
// becomes (1,0,0,0.5).
this.Body.color = this.Palette.TapColors[index] * GHLNoteContainer.HalfAlpha;
this.Overlay.color = this.Palette.TapColors[index + 3];
return;
}
this.Body.color = this.Palette.FretColors[index];
this.Overlay.color = this.Palette.FretColors[index + 3];
return;
}
else if (upperOnly)
{
// The upper row swaps the lower row's indexes. Lane 0 draws Body from FretColors[3] and Overlay
// from FretColors[0].
if (note.IsHopo)
{
this.HOPO.sprite = this.HopoFlatSprite;
this.HOPO.color = this.Palette.HopoColor;
}
if (useRim)
{
this.SP_Rim.sprite = this.RimFlatSprite;
this.SP_Rim.color = this.Palette.RimColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltPlainSprite;
// Unlike the lower-only branch, the bolt switches to the star power color when the rim is active.
this.SP_Bolt.color = ((!useRim) ? this.Palette.BoltColor : this.Palette.StarPowerColor);
}
this.Body.sprite = this.BodyFlatSprite;
this.Overlay.sprite = this.OverlayFlatSprite;
if (note.IsTap)
{
this.Body.color = this.Palette.TapColors[index + 3] * GHLNoteContainer.HalfAlpha;
this.Overlay.color = this.Palette.TapColors[index];
return;
}
this.Body.color = this.Palette.FretColors[index + 3];
this.Overlay.color = this.Palette.FretColors[index];
return;
}
else if (bothRows)
{
// A chord tap marker uses the strum sprite, tinted by the upper-row tap color at [index + 3].
if (note.IsTap)
{
this.HOPO.sprite = this.HopoStrumSprite;
this.HOPO.color = this.Palette.TapColors[index + 3];
}
else if (note.IsHopo)
{
this.HOPO.sprite = this.HopoDefaultSprite;
this.HOPO.color = this.Palette.HopoColor;
}
if (useRim)
{
this.SP_Rim.sprite = this.RimChordSprite;
this.SP_Rim.color = this.Palette.RimColor;
}
if (note.HasStarPower)
{
this.SP_Bolt.sprite = this.BoltPlainSprite;
this.SP_Bolt.color = ((!useRim) ? this.Palette.BoltColor : this.Palette.StarPowerColor);
}
this.Body.sprite = this.BodyChordSprite;
// useBolt only decides which overlay sprite chords use; other branches ignore it.
this.Overlay.sprite = ((!useBolt) ? this.OverlayPlainSprite : this.OverlayChordSprite);
if (note.IsTap)
{
this.Body.color = this.Palette.TapColors[index] * GHLNoteContainer.HalfAlpha;
// Both chord layers are halved in alpha for taps, whereas single-row taps halve only Body.
this.Overlay.color = this.Palette.TapColors[index + 3] * GHLNoteContainer.HalfAlpha;
return;
}
this.Body.color = this.Palette.FretColors[index];
this.Overlay.color = this.Palette.FretColors[index + 3];
}
}
}

/// <summary>
/// Sets the same flags as FlipBodyBoth.
/// </summary>
public void FlipBodyXY()
{
this.Body.flipY = true;
this.Body.flipX = true;
}

public void FlipBodyX()
{
this.Body.flipY = false;
this.Body.flipX = true;
}

public void FlipBodyBoth()
{
this.Body.flipY = true;
this.Body.flipX = true;
}

/// <summary>
/// Multiplier that halves a color's alpha while leaving its RGB unchanged.
/// </summary>
private static readonly Color HalfAlpha = new Color(1f, 1f, 1f, 0.5f);

/// <summary>
/// Default rim tint restored at the start of each Apply call; alpha 0.25.
/// </summary>
private Color rimTint = new Color(1f, 1f, 1f, 0.25f);

private Color hopoTint = new Color(1f, 1f, 1f, 0.5f);

/// <summary>
/// Backing store for Position and the position accessors; no shown code uses it for drawing.
/// </summary>
private Vector3 position;

private ColorPalette2 palette;
}
