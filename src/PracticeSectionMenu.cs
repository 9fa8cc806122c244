using UnityEngine;

/// <summary>
/// The practice section picker, on the panel GameManager shows in practice: the song's sections. Confirm marks the
/// first section, confirm on the same or a later one the last, and those sections play and loop; back leaves practice
/// as the pause menu's quit does.
/// </summary>
public class PracticeSectionMenu : BaseMenu
{
	[SerializeField]
	private GameManager gameManager;

	[SerializeField]
	private PauseMenu pauseMenu;

	private int startSection = -1;

	protected override void OnEnable()
	{
		// Section names are the chart's own text.
		allowMultiLanguage = false;
		startSection = -1;
		menuStrings = gameManager.Chart.Sections.ConvertAll(section => section.EventName).ToArray();
		ResetCursor();
		base.OnEnable();
	}

	public override void OnConfirm()
	{
		if (startSection < 0 || selectedIndex < startSection)
		{
			startSection = selectedIndex;
			RefreshView();
			return;
		}
		gameManager.StartSongSection(startSection, selectedIndex - startSection, true);
	}

	public override void OnBack()
	{
		pauseMenu.Quit();
	}

	/// <summary>
	/// The marked first section says so.
	/// </summary>
	protected override void ApplyArtistAlbumLabels()
	{
		base.ApplyArtistAlbumLabels();
		int row = startSection - scrollOffset;
		if (startSection >= 0 && row >= 0 && row < visibleCount)
		{
			textObjects[row].text += " (start)";
		}
	}
}
