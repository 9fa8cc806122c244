/*
 * Draws one note on the highway with three stacked sprite renderers (head, body, animation) and an
 * overlay, picking sprites and colours from the note's flags and the palette in CurrentNote.
 * UpdateNote moves the note to its position, then sends it down either the open-note path or the
 * standard-note path. Both paths pick animation frames using NoteAnimator indices and take colours
 * from CurrentNote, so the palette must be assigned before the first update. Because the same
 * renderers serve both kinds of note, each path sets its own sorting orders and overlay sprite on
 * every call.
 */
using System;
using UnityEngine;

public class NoteContainer : MonoBehaviour, INoteVisual, IColorSelector
{
	public Sprite DefaultHeadSprite;

	public Sprite AltHeadSprite;

	public Sprite SpecialHeadSprite;

	public Sprite ModeBodySprite;

	public Sprite EmptyBodySprite;

	public Sprite IdleHeadSprite;

	public Sprite AltIdleHeadSprite;

	public Sprite FlaggedHeadSprite;

	public Sprite HiddenBodySprite;

	public Sprite HiddenHeadSprite;

	public Sprite HopoSprite;

	public Sprite[] ModeAnimSprites;

	public Sprite[] HiddenAnimSprites;

	public Sprite[] BodyPlainSprites;

	public Sprite[] AnimAltSprites;

	public Sprite[] BodyFlaggedSprites;

	public Sprite[] AnimFlaggedSprites;

	private Vector3 offset;

	private ColorPalette2 palette;

	[SerializeField]
	protected SpriteRenderer Head;

	[SerializeField]
	protected SpriteRenderer Body;

	[SerializeField]
	protected SpriteRenderer Anim;

	[SerializeField]
	protected SpriteRenderer Open_HOPO;

	public Note Data;

	public bool UseAltHead = false;

	public ColorPalette2 CurrentNote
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

	public Vector3 Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	ColorPalette2 IColorSelector.Palette { get => CurrentNote; set => CurrentNote = value; }

	Vector3 INoteVisual.scale { set => Offset = value; }

	public virtual void UpdateNote(Vector3 position, int fret, Note note, bool starPowerActive, bool extra)
	{
		transform.localPosition = position;
		// Button mask 64 marks an open note. When the BaseMenu flag is set, any other note also
		// has a 1-in-40 chance of being drawn as open, since Range(0, 40) returns 0 to 39 and only
		// 10 matches.
		if (note.ButtonMask == 64 || (BaseMenu.ʶʷʽʾʻʾˀˁʷʴˀ && UnityEngine.Random.Range(0, 40) == 10))
		{
			SetOpenNote(note, starPowerActive);
		}
		else
		{
			SetStandardNote(fret, note, starPowerActive);
		}
	}

	private void SetStandardNote(int fret, Note note, bool starPowerActive)
	{
		// The head is drawn above the animation, which is above the body. Open notes use a
		// different order, so this is reset on every call.
		Head.sortingOrder = 0;
		Anim.sortingOrder = -1;
		Body.sortingOrder = -2;
		if (note.HasStarPower)
		{
			if (note.IsHopo)
			{
				Head.sprite = FlaggedHeadSprite;
			}
			else if (note.IsTap)
			{
				Head.sprite = (UseAltHead ? AltIdleHeadSprite : IdleHeadSprite);
			}
			else
			{
				Head.sprite = IdleHeadSprite;
			}
			// Star-power sprites step with AltFrameIndex while plain notes use FrameIndex, so each
			// array must be long enough for the index it is read with.
			Body.sprite = (note.IsTap ? BodyFlaggedSprites[NoteAnimator.AltFrameIndex] : BodyPlainSprites[NoteAnimator.AltFrameIndex]);
			Anim.sprite = AnimFlaggedSprites[NoteAnimator.AltFrameIndex];
			if (starPowerActive)
			{
				Anim.color = CurrentNote.ʸʻʵʶʵʲʹʼˁʼʷ;
				Body.color = CurrentNote.ˀʶʹʸʴʾʼʴˁʿʶ;
			}
			else
			{
				Anim.color = CurrentNote.ʳʵʿʴʻʷʷʷʸʹʼ;
				// fret indexes the palette's per-fret colour arrays, so it must be within their
				// length.
				Body.color = CurrentNote.ʳʳʿʳˀʶʼʻʳʶʸ[fret];
			}
		}
		else
		{
			Head.color = Color.white;
			if (note.IsTap)
			{
				Body.sprite = EmptyBodySprite;
				Anim.sprite = null;
				if (UseAltHead)
				{
					Head.sprite = AltHeadSprite;
				}
				else
				{
					Head.sprite = DefaultHeadSprite;
				}
			}
			else
			{
				Body.sprite = ModeBodySprite;
				Anim.sprite = ModeAnimSprites[NoteAnimator.FrameIndex];
				Head.sprite = (note.IsHopo ? SpecialHeadSprite : DefaultHeadSprite);
			}
			if (starPowerActive)
			{
				Anim.color = CurrentNote.ʴʺʺʶʲʾʲˁˀʶʶ;
				Body.color = CurrentNote.ʲʴʸʻʶʿʺʶʻʿʸ;
			}
			else
			{
				Anim.color = CurrentNote.ʶˀʸʾʳʿʳˀʺˀʲ[fret];
				Body.color = CurrentNote.ʳʳʿʳˀʶʼʻʳʶʸ[fret];
			}
		}
		// The head is white for every standard note, whichever branch ran above.
		Head.color = Color.white;
		// Clears the overlay in case this renderer last showed an open HOPO or tap note.
		Open_HOPO.sprite = null;
	}

	private void SetOpenNote(Note note, bool starPowerActive)
	{
		Body.sprite = HiddenBodySprite;
		Body.color = Color.white;
		Head.sprite = HiddenHeadSprite;
		Head.color = CurrentNote.ʼˀʴʻʽʷʷʿʴʻˁ;
		Anim.sprite = HiddenAnimSprites[NoteAnimator.FrameIndex];
		Body.sortingOrder = -3;
		Head.sortingOrder = -2;
		Anim.sortingOrder = -1;
		// For open notes the overlay sits on top and the body is lowest.
		Open_HOPO.sortingOrder = 0;
		if (note.HasStarPower)
		{
			Anim.sprite = AnimAltSprites[NoteAnimator.AltFrameIndex];
			Body.color = CurrentNote.ˀˁʹˀʳʴʷʶʵʳʸ;
			Anim.color = CurrentNote.ˀˁʹˀʳʴʷʶʵʳʸ;
		}
		else
		{
			Anim.sprite = HiddenAnimSprites[NoteAnimator.FrameIndex];
			Body.color = Color.white;
			Anim.color = CurrentNote.ʹʻʴˁʵˀˁˁʵˀʼ;
		}
		Open_HOPO.sprite = (note.IsHopoOrTap ? HopoSprite : null);
		// Active star power replaces the head tint that was set at the start of this method.
		if (starPowerActive)
		{
			Head.color = CurrentNote.ʲʴʸʻʶʿʺʶʻʿʸ;
		}
	}
}
