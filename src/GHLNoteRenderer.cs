/*
 * Draws the notes and sustains of a chart that uses buttons 1, 2, 4, 8, 16 and 32 plus 64, folding
 * them onto lanes 0 to 3. Each frame, Update advances ScrollOffset, then walks the player's notes
 * from ActiveNoteIndex, placing pooled note and sustain objects for upcoming notes. It then draws
 * one sustain per lane of every held note, and finally deactivates the pooled objects that went
 * unused this frame. Both passes share one sustain counter, so held sustains take the pool slots
 * left after upcoming ones, and both reuse one PropertyBlock, which Start creates.
 */
using System;
using StrikeCore;
using UnityEngine;

public class GHLNoteRenderer : GuitarNoteRenderer
{
	/// <summary>
	/// Only single-button masks get an appearance color, so a combined mask such as 9 (1|8) falls
	/// through to white.
	/// </summary>
	protected override Color GetNoteColor(ushort buttonMask)
	{
		switch (buttonMask)
		{
		case 8:
			return this.Appearance.ˀˁʾʽʶʹʴʿʽʼˀ;
		case 16:
			return this.Appearance.ʲʵˀʼʷʿʲʵʽʿʷ;
		case 32:
			return this.Appearance.ʻʿʻʾʻʺʶʼʽʹʽ;
		case 1:
			return this.Appearance.ʺʹʷʹʳʹʺʷʾʸʲ;
		case 2:
			return this.Appearance.ˀʿʸʷʲʼʲʷʿʺʼ;
		case 4:
			return this.Appearance.ʲʳʲʽʼʴʻʾʺˀʿ;
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// Buttons 1 and 8 share lane 0, 2 and 16 share lane 1, 4 and 32 share lane 2, and 64 is lane
	/// 3; any other value, including combined masks, gives -1.
	/// </summary>
	protected override int GetLaneIndex(ushort button)
	{
		if (button == 1)
		{
			return 0;
		}
		if (button == 8)
		{
			return 0;
		}
		if (button == 2)
		{
			return 1;
		}
		if (button == 16)
		{
			return 1;
		}
		if (button == 4)
		{
			return 2;
		}
		if (button == 32)
		{
			return 2;
		}
		if (button != 64)
		{
			return -1;
		}
		return 3;
	}

	protected override void Update()
	{
		// With no note list there is nothing to draw, and pooled objects keep their state from the
		// last frame.
		if (this.basePlayer.ˀʶʵʾʻʹʲʿˀʻˀ == null)
		{
			return;
		}
		this.UpdateVisibleRange();
		// When the controller flag is true the factor is 0, so the scroll offset stops advancing.
		this.ScrollOffset += (Time.deltaTime * (float)((NumericGameSetting<int>)this.basePlayer.ʾʵʻʳʷʴʼʲʻʶʷ.ʲʼʽʺʿʹʽʻʵʺʶ.noteSpeed).CurrentValue) * ((!this.GameController.ˀˀʺʿʳʺʵʿʹʻʵ) ? 1f : 0f);
		int noteOffset = 0;
		int noteCount = 0;
		int sustainCount = 0;
		Vector3 notePosition = Vector3.zero;
		while (noteCount < this.MaxNoteCount && this.ActiveNoteIndex + noteOffset < this.basePlayer.ˀʶʵʾʻʹʲʿˀʻˀ.Count)
		{
			Note noteOnChart = this.basePlayer.ˀʶʵʾʻʹʲʿˀʻˀ[this.ActiveNoteIndex + noteOffset];
			// The first note past this distance ends the scan, so notes after it are not examined.
			if (noteOnChart.Start - this.GameController.ʷʴʺʵʵʸʾʵʳʵʻ > this.PixelsPerUnit)
			{
				break;
			}
			float noteZ = BitOps.ʵʹˁʻʶʳʺʾʹʵʿ(noteOnChart.Start, this.GameController.ʷʴʺʵʵʸʾʵʳʵʻ, this.TimeOffset, this.NoteSpeed);
			float tailLength = noteOnChart.Duration * this.NoteSpeed;
			// Only the front note can advance ActiveNoteIndex, and only when forced and its tail
			// end has passed WindowStart; noteOffset stays 0, so the next iteration checks the new
			// front note.
			if (noteOffset == 0 && (noteOnChart.ForceTap || noteOnChart.ForceHopo) && noteZ + tailLength < this.WindowStart)
			{
				this.ActiveNoteIndex++;
			}
			else if (noteOnChart.ForceHopo && !noteOnChart.ForceTap)
			{
				noteOffset++;
			}
			else
			{
				if (!noteOnChart.IsHeld)
				{
					ushort buttonMask = noteOnChart.ButtonMask;
					ushort laneMask = (ushort)ChartConverter.ToLaneMask(buttonMask);
					for (int i = 0; i < 4; i++)
					{
						if ((laneMask & 1 << i) != 0)
						{
							// The head is skipped for forced notes, but the sustain below is still
							// drawn for them.
							if (!noteOnChart.IsHeld && !noteOnChart.IsForced && noteCount < this.MaxNoteCount)
							{
								notePosition.z = noteZ;
								this.NoteObjects[noteCount].SetActive(!this.UsesModChart);
								// An open note is centered at x = 0; other lanes use firstNoteXPos
								// + LaneSpacing × i, so lane 2 sits two spacings right of lane 0.
								if (buttonMask == 64)
								{
									notePosition.x = 0f;
								}
								else
								{
									notePosition.x = this.firstNoteXPos + this.LaneSpacing * (float)i;
								}
								this.NoteViews[noteCount].ʿʼʷʲʹʺʽʶˀˀʾ(notePosition, i, noteOnChart, this.basePlayer.ʴʾʵʵʴʾʳˀʼʺʹ, this.basePlayer.ʾʵʻʳʷʴʼʲʻʶʷ.ʲʼʽʺʿʹʽʻʵʺʶ.leftyFlip.GetBoolValue);
								noteCount++;
							}
							if (noteOnChart.Duration > 0f && sustainCount < this.MaxSustainCount)
							{
								GameObject sustainObject = this.SustainObjects[sustainCount];
								SpriteRenderer bodyRenderer = this.SustainBodyRenderers[sustainCount];
								// Caps are hidden on upcoming sustains; only the held-note pass
								// enables them.
								this.SustainCapRenderers[sustainCount].enabled = false;
								sustainObject.SetActive(!this.UsesModChart);
								float sustainX = 0f;
								if (buttonMask != 64)
								{
									sustainX = this.firstNoteXPos + this.LaneSpacing * (float)i;
								}
								sustainObject.transform.localPosition = new Vector3(sustainX, 0f, noteZ);
								bodyRenderer.sortingOrder = -100;
								this.SustainCapRenderers[sustainCount].sortingOrder = 0;
								if (noteOnChart.ForceTap)
								{
									bodyRenderer.color = Color.white;
									bodyRenderer.sprite = this.Sustains[2];
								}
								else
								{
									if (this.basePlayer.ʴʾʵʵʴʾʳˀʼʺʹ)
									{
										bodyRenderer.color = this.Appearance.ʼʽʴˀʽʶʴˁʶʲʻ;
									}
									else
									{
										bodyRenderer.color = this.Appearance.ʷʾʳʸʹʶʳʸʲʼʳ[i];
									}
									if (noteOnChart.IsTap)
									{
										bodyRenderer.sprite = this.Sustains[1];
									}
									else
									{
										bodyRenderer.sprite = this.Sustains[0];
									}
								}
								// The shared block is first filled from this renderer so its other
								// properties survive when the tail length is written back.
								bodyRenderer.GetPropertyBlock(this.PropertyBlock);
								this.PropertyBlock.SetFloat(this.TailLengthId, tailLength);
								bodyRenderer.SetPropertyBlock(this.PropertyBlock);
								sustainCount++;
							}
						}
					}
				}
				noteOffset++;
			}
		}
		foreach (Note heldNote in ((BaseGuitarPlayer)this.basePlayer).ʽʽʼʼʻʾʼʾʲˁʷ)
		{
			// The trail shows the time left until the note ends, so it shortens while the note is
			// held.
			float tailLength = (heldNote.EndTime - (float)this.GameController.ʷʴʺʵʵʸʾʵʳʵʻ) * this.NoteSpeed;
			// Bits 3–5 are shifted onto bits 0–2 and merged: mask 16 gives 2 (lane 1), and mask 64
			// gives 8 (lane 3, centered below).
			byte upperBits = (byte)(heldNote.ButtonMask >> 3);
			byte lowerBits = (byte)(heldNote.ButtonMask & 7);
			byte heldMask = (byte)(upperBits | lowerBits);
			for (int i = 0; i < 4; i++)
			{
				if ((heldMask & 1 << i) != 0 && sustainCount < this.MaxSustainCount)
				{
					GameObject sustainObject = this.SustainObjects[sustainCount];
					SpriteRenderer spriteRenderer = this.SustainBodyRenderers[sustainCount];
					spriteRenderer.sprite = this.Sustains[3];
					SpriteRenderer capRenderer = this.SustainCapRenderers[sustainCount];
					capRenderer.enabled = true;
					sustainObject.SetActive(true);
					float capX = this.firstNoteXPos + this.LaneSpacing * (float)i;
					if (i == 3)
					{
						capX = 0f;
					}
					// Held sustains sit at TimeOffset rather than at the note's own z.
					sustainObject.transform.localPosition = new Vector3(capX, 0f, this.TimeOffset);
					if (this.basePlayer.ʴʾʵʵʴʾʳˀʼʺʹ || (heldNote.HasStarPower && ((BaseGuitarPlayer)this.basePlayer).ʻʸʾʷʲʺʸʺʿˁʹ > 0f))
					{
						spriteRenderer.color = this.Appearance.ʼʽʴˀʽʶʴˁʶʲʻ;
					}
					else
					{
						spriteRenderer.color = this.Appearance.ʷʾʳʸʹʶʳʸʲʼʳ[i];
					}
					// The body sorts one step below its cap, so the cap draws on top.
					spriteRenderer.sortingOrder = -27001;
					capRenderer.sortingOrder = -27000;
					capRenderer.color = spriteRenderer.color;
					// If lane 3 is held, every lane of this note uses index 1 for the lookup.
					int fretIndex = FretMapper.ʽʹʳʻʼʹʵʻʵʾʺ(((heldMask & 8) != 0) ? 1 : i, this.basePlayer.ʾʵʻʳʷʴʼʲʻʶʷ.ʾʻʵʷʹʲʶʿʹʷʷ);
					float whammy = ((BaseGuitarPlayer)this.basePlayer).ʹʷʷʿʻˀˁˁˀʲʼ;
					if (this.IsGamepadInput)
					{
						whammy = Mathf.Abs(whammy);
					}
					Clock.NoteDispatcher.ʲʷʸʳˁʿʴʸˀˀʺ(fretIndex, whammy);
					capRenderer.GetPropertyBlock(this.PropertyBlock);
					// 0.0009765625 is 1/1024, scaling the sum of the two dispatcher values.
					this.PropertyBlock.SetVector(this.SustainPropertiesId, new Vector4((float)fretIndex, tailLength, this.ScrollOffset, (Clock.NoteDispatcher.ʲʳʾʹʷʻʲʻˀʼʶ + Clock.NoteDispatcher.ʻʵʻʶʿʳʵʵʶʿʷ) * 0.0009765625f));
					this.PropertyBlock.SetVector(this.UVPropertiesId, this.SustainCapUV);
					capRenderer.SetPropertyBlock(this.PropertyBlock);
					spriteRenderer.GetPropertyBlock(this.PropertyBlock);
					this.PropertyBlock.SetFloat(this.TailLengthId, tailLength);
					spriteRenderer.SetPropertyBlock(this.PropertyBlock);
					sustainCount++;
				}
			}
		}
		// Pool entries from the counts onward are deactivated, hiding objects that were used in
		// earlier frames but not this one.
		BaseNoteRenderer.DeactivateFrom(this.NoteObjects, noteCount);
		BaseNoteRenderer.DeactivateFrom(this.SustainObjects, sustainCount);
	}

	protected override void Start()
	{
		base.Start();
		this.PropertyBlock = new MaterialPropertyBlock();
	}

	protected override void CreateNoteObjects()
	{
		base.CreateNoteObjects();
	}
}
