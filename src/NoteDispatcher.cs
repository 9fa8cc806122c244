using UnityEngine;

/// <summary>
/// Carries the players' note events to the sustain visuals: a hit or a state change sets the struck lanes' offset to
/// 0, from which the renderer eases it back to 1, and the whammy of each lane bends the sustain trail.
/// </summary>
public class NoteDispatcher
{
	public const int LaneCount = 6;

	/// <summary>
	/// Per lane (five frets and open): 0 just after an event, easing back to 1.
	/// </summary>
	public readonly float[] NoteOffset = new float[LaneCount] { 1f, 1f, 1f, 1f, 1f, 1f };

	/// <summary>
	/// The trail wave's resting size, in 1/1024 units.
	/// </summary>
	public float BaseNoteScale = 256f;

	/// <summary>
	/// What the whammy adds to the wave, in 1/1024 units.
	/// </summary>
	public float NoteScaleFactor;

	private readonly float[] whammy = new float[LaneCount];

	public float ʲʳʾʹʷʻʲʻˀʼʶ => BaseNoteScale;

	public float ʻʵʻʶʿʳʵʵʶʿʷ => NoteScaleFactor;

	public void SetValueForFret(int lane, float value)
	{
		if (lane < 0 || lane >= LaneCount)
		{
			return;
		}
		whammy[lane] = value;
		float largest = 0f;
		for (int i = 0; i < LaneCount; i++)
		{
			largest = Mathf.Max(largest, Mathf.Abs(whammy[i]));
		}
		NoteScaleFactor = largest * 768f;
	}

	public void ʲʷʸʳˁʿʴʸˀˀʺ(int lane, float value)
	{
		SetValueForFret(lane, value);
	}

	public void OnHit(BasePlayer player, Note note, ushort mask)
	{
		Pulse(mask);
	}

	public void OnNoteEvent(BasePlayer player, Note note, ushort mask)
	{
		Pulse(mask);
		SetLanes(mask, 0f);
	}

	/// <summary>
	/// Six-fret notes come folded onto three lanes (each lane holds a black and a white fret).
	/// </summary>
	public void ApplyFretBits(BasePlayer player, Note note, byte lanes)
	{
		Pulse(lanes);
		SetLanes(lanes, 0f);
	}

	public void ApplyFretBitsAndButtons(BasePlayer player, Note note, byte lanes)
	{
		Pulse(lanes);
	}

	private void Pulse(ushort mask)
	{
		for (int i = 0; i < LaneCount - 1; i++)
		{
			if ((mask & (1 << i)) != 0)
			{
				NoteOffset[i] = 0f;
			}
		}
		if ((mask & 64) != 0)
		{
			NoteOffset[LaneCount - 1] = 0f;
		}
	}

	private void SetLanes(ushort mask, float value)
	{
		for (int i = 0; i < LaneCount - 1; i++)
		{
			if ((mask & (1 << i)) != 0)
			{
				SetValueForFret(i, value);
			}
		}
	}
}
