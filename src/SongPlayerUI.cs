using TMPro;
using UnityEngine;

/// <summary>
/// Plays the preview of the song whose row was pressed.
/// </summary>
public class SongPlayerUI : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI nowPlayingText;

	public void PlaySong(AudioControls controls)
	{
		BassAudioManager.Instance.LoadSong(controls.Song);
		if (nowPlayingText != null)
		{
			nowPlayingText.text = controls.Song.Name.Value;
		}
	}
}
