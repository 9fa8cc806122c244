/*
 * Draws one player's drum notes, lane-marker strips and activation-phrase strips on top of
 * BaseNoteRenderer. Single-bit button masks map to pad lanes 0 to 3 and to lane 4 for the kick
 * (128); MirrorLayout flips the pad order and swaps cymbal colors. CreateNoteObjects builds pools
 * of lane and activation sprites after the base note objects. Each Update fills these pools from
 * the player's notes, markers and phrases, then passes each pool's used count to DeactivateFrom.
 */
using System;
using UnityEngine;

public class DrumsNoteRenderer : BaseNoteRenderer
{
	protected GameObject[] LaneObjects;

	protected SpriteRenderer[] LaneRenderers;

	/// <summary>
	/// Kept between frames and passed by ref to FindVisibleRange for LaneMarkers; Reset sets it
	/// back to 0.
	/// </summary>
	protected int LaneCursor;

	protected GameObject[] ActivationObjects;

	protected SpriteRenderer[] ActivationRenderers;

	protected int ActivationCursor;

	[SerializeField]
	protected GameObject activationModel;

	[SerializeField]
	protected GameObject laneModel;

	/// <summary>
	/// Sets the lengths of the pools built in CreateLaneObjects, so it must be set before
	/// CreateNoteObjects runs.
	/// </summary>
	protected int LaneCount = 32;

	protected int ActivationCount = 32;

	private Vector2 laneSize;

	private bool isMirrored;

	/// <summary>
	/// Only the single-bit masks listed have a color. A mask with several bits or none falls
	/// through to white.
	/// </summary>
	protected override Color GetNoteColor(ushort buttonMask)
	{
		if (isMirrored)
		{
			return GetAlternateColor(buttonMask);
		}
		switch (buttonMask)
		{
			case 1:
				return Appearance.NoteLane0;
			case 2:
				return Appearance.NoteLane1;
			case 4:
				return Appearance.NoteLane2;
			case 8:
				return Appearance.NoteLane3;
			case 128:
				return Appearance.NoteKick;
			case 16:
				return Appearance.CymbalLane1;
			case 32:
				return Appearance.CymbalLane2;
			case 64:
				return Appearance.CymbalLane3;
		}
		return Color.white;
	}

	protected override Vector3 GetNotePosition(int lane, float distance)
	{
		// The kick lane is centred at x = 0 rather than placed at a base lane position.
		if (lane != 4)
		{
			return base.GetNotePosition(lane, distance);
		}
		return new Vector3(0f, 0f, distance);
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Pads are reversed, so mask 1 gets NoteLane3 and mask 8 gets NoteLane0, while the kick is
	/// unchanged. Cymbal masks 16 and 32 swap colors, and 64 uses CymbalLane0.
	/// </summary>
	protected Color GetAlternateColor(ushort buttonMask)
	{
		switch (buttonMask)
		{
			case 1:
				return Appearance.NoteLane3;
			case 2:
				return Appearance.NoteLane2;
			case 4:
				return Appearance.NoteLane1;
			case 8:
				return Appearance.NoteLane0;
			case 128:
				return Appearance.NoteKick;
			case 16:
				return Appearance.CymbalLane2;
			case 32:
				return Appearance.CymbalLane1;
			case 64:
				return Appearance.CymbalLane0;
		}
		return Color.white;
	}

	public override void Reset()
	{
		// Cursors are cleared so the next visible-range search starts again from the first marker
		// and phrase.
		LaneCursor = 0;
		ActivationCursor = 0;
		base.Reset();
	}

	protected override void CreateNoteObjects()
	{
		base.CreateNoteObjects();
		CreateLaneObjects();
		foreach (INoteVisual noteVisual in NoteViews)
		{
			// The cast assumes every view is a DrumsNoteContainer; any other view throws
			// InvalidCastException.
			DrumsNoteContainer container = (DrumsNoteContainer)noteVisual;
			container.IsHidden = (bool)basePlayer.PlayerInfo.Profile.drumDynamicsHidden;
			container.IsAlternate = (bool)basePlayer.PlayerInfo.Profile.squareTomNotes;
		}
	}

	private void CreateLaneObjects()
	{
		laneSize = new Vector2(0.25f, 100f);
		LaneObjects = new GameObject[LaneCount];
		LaneRenderers = new SpriteRenderer[LaneCount];
		for (int i = 0; i < LaneObjects.Length; i++)
		{
			LaneObjects[i] = UnityEngine.Object.Instantiate(laneModel, Vector3.zero, laneModel.transform.rotation);
			LaneObjects[i].SetActive(false);
			LaneObjects[i].transform.parent = base.transform;
			LaneRenderers[i] = LaneObjects[i].GetComponentInChildren<SpriteRenderer>();
			// Lane strips sort at -1000 and activation strips at -10000, so activation strips draw
			// behind lane strips.
			LaneRenderers[i].sortingOrder = -1000;
			LaneRenderers[i].size = laneSize;
		}
		ActivationObjects = new GameObject[ActivationCount];
		ActivationRenderers = new SpriteRenderer[ActivationCount];
		for (int j = 0; j < ActivationObjects.Length; j++)
		{
			ActivationObjects[j] = UnityEngine.Object.Instantiate(activationModel, Vector3.zero, activationModel.transform.rotation);
			ActivationObjects[j].SetActive(false);
			ActivationObjects[j].transform.parent = base.transform;
			ActivationRenderers[j] = ActivationObjects[j].GetComponentInChildren<SpriteRenderer>();
			ActivationRenderers[j].sortingOrder = -10000;
			ActivationRenderers[j].size = laneSize;
		}
	}

	protected override void Update()
	{
		if (basePlayer.Notes == null)
		{
			return;
		}
		UpdateVisibleRange();
		int noteCount = 0;
		int noteIndex = ActiveNoteIndex;
		Vector3 position = Vector3.zero;
		while (true)
		{
			// The loop stops after MaxNoteCount containers, at the end of the notes, or at a note
			// whose Start minus displayTime reaches PixelsPerUnit.
			if (noteCount >= MaxNoteCount || noteIndex >= basePlayer.Notes.Count)
			{
				break;
			}
			Note note = basePlayer.Notes[noteIndex];
			if (note.Start - GameController.displayTime >= PixelsPerUnit)
			{
				break;
			}
			float noteZ = BitOps.TimeToDistance(note.Start, GameController.displayTime, TimeOffset, NoteSpeed);
			// A forced head note whose distance has dropped below WindowStart is retired by
			// advancing ActiveNoteIndex, so later frames start after it.
			if (noteIndex == ActiveNoteIndex && note.IsForced && noteZ < WindowStart)
			{
				ActiveNoteIndex++;
				noteIndex = ActiveNoteIndex;
			}
			else if (note.ForceHopo && !note.ForceTap)
			{
				noteIndex++;
			}
			else
			{
				// Notes with ForceTap also get no container, but the index still advances.
				if (!note.ForceHopo && !note.ForceTap)
				{
					int lane = GetLaneIndex(note.ButtonMask);
					NoteObjects[noteCount].SetActive(!UsesModChart);
					DrumsNoteContainer container = NoteViews[noteCount] as DrumsNoteContainer;
					container.IsHighlighted = basePlayer.HasStarPower;
					// Other lanes go at firstNoteXPos + LaneSpacing * lane, so lane 2 sits two
					// spacings right of firstNoteXPos.
					if (lane == 4)
					{
						position.x = 0f;
					}
					else
					{
						position.x = firstNoteXPos + LaneSpacing * (float)lane;
					}
					position.z = noteZ;
					container.RenderNoteLane4(position, lane, note, basePlayer.IsStarPowerActive, false);
					noteCount++;
				}
				noteIndex++;
			}
		}
		int activationCount = 0;
		int markerCount = 0;
		var (markerBottom, markerTop) = FindVisibleRange<MergedNote>(basePlayer.LaneMarkers, ref LaneCursor);
		if (markerBottom != -1)
		{
			markerCount = RenderNotes<MergedNote>(basePlayer.LaneMarkers, LaneObjects, LaneRenderers, markerBottom, markerTop);
		}
		if (basePlayer.HasStarPower)
		{
			var (phraseBottom, phraseTop) = FindVisibleRange<NetPlayerState>(basePlayer.ActivationPhrases, ref ActivationCursor);
			if (phraseBottom != -1)
			{
				// Leading phrases that are not IsReady are skipped. If none is ready, phraseBottom
				// passes phraseTop and nothing is drawn.
				for (int j = phraseBottom; j <= phraseTop; j++)
				{
					if (basePlayer.ActivationPhrases[j].IsReady)
					{
						break;
					}
					phraseBottom++;
				}
				if (phraseBottom <= phraseTop)
				{
					activationCount = RenderNotes<NetPlayerState>(basePlayer.ActivationPhrases, ActivationObjects, ActivationRenderers, phraseBottom, phraseTop);
				}
			}
		}
		DeactivateFrom(NoteObjects, noteCount);
		DeactivateFrom(LaneObjects, markerCount);
		DeactivateFrom(ActivationObjects, activationCount);
	}

	/// <summary>
	/// Mirrored mapping: mask 1 goes to lane 3, masks 8 and 64 go to lane 0, the kick stays at 4,
	/// and unknown masks give -1.
	/// </summary>
	protected int MapAlternateDrumPad(ushort buttonMask)
	{
		switch (buttonMask)
		{
			case 1:
				return 3;
			case 2:
			case 16:
				return 2;
			case 4:
			case 32:
				return 1;
			case 8:
			case 64:
				return 0;
			case 128:
				return 4;
			default:
				return -1;
		}
	}

	protected override void MirrorLayout()
	{
		// Only the flag changes, and lane and color lookups read it on each later call.
		isMirrored = true;
	}

	protected override int GetLaneIndex(ushort buttonMask)
	{
		if (isMirrored)
		{
			return MapAlternateDrumPad(buttonMask);
		}
		// A pad shares a lane with its cymbal, for example masks 2 and 16 both give lane 1.
		switch (buttonMask)
		{
			case 1:
				return 0;
			case 2:
			case 16:
				return 1;
			case 4:
			case 32:
				return 2;
			case 8:
			case 64:
				return 3;
			case 128:
				return 4;
			default:
				return -1;
		}
	}

	protected override float GetNoteWidth(int lane)
	{
		if (lane != 4)
		{
			return base.GetNoteWidth(lane);
		}
		// The kick spans four default note widths across the highway.
		return DefaultNoteWidth * 4f;
	}
}
