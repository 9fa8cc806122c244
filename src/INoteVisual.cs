using UnityEngine;

/// <summary>
/// One pooled note of a highway. The renderer sets its palette and scale once, then lays it out
/// every frame through UpdateNote (called Initialize by the five-fret renderer and
/// ʿʼʷʲʹʺʽʶˀˀʾ by the six-fret one).
/// </summary>
public interface INoteVisual : IColorSelector
{
	Vector3 scale { set; }

	ColorPalette2 Appearance
	{
		set
		{
			Palette = value;
		}
	}

	void UpdateNote(Vector3 position, int lane, Note note, bool starPowerActive, bool extra);

	void Initialize(Vector3 position, int lane, Note note, bool starPowerActive, bool extra)
	{
		UpdateNote(position, lane, note, starPowerActive, extra);
	}

	void ʿʼʷʲʹʺʽʶˀˀʾ(Vector3 position, int lane, Note note, bool starPowerActive, bool extra)
	{
		UpdateNote(position, lane, note, starPowerActive, extra);
	}
}
