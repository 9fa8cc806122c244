using UnityEngine;

/// <summary>
/// The pause menu of the Gameplay scene: resume, restart, options and quit.
/// </summary>
public class PauseMenu : BaseMenu
{
	private static readonly string[] pauseOptions = new string[] { "Resume", "Restart", "Options", "Quit" };

	/// <summary>
	/// The options page (InGameSettingsMenu), shown in place of this menu.
	/// </summary>
	[SerializeField]
	private GameObject optionsMenu;

	/// <summary>
	/// Pages opened from this menu, hidden whenever the pause starts.
	/// </summary>
	[SerializeField]
	private GameObject[] subMenus;

	private GameManager gameManager;

	/// <summary>
	/// The menu starts hidden; a pause shows it.
	/// </summary>
	protected override void Start()
	{
		if (gameManager == null)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the menu for the player who paused; only that player drives it.
	/// </summary>
	public void SetupPause(PlayerSlot slot)
	{
		gameManager = Object.FindObjectOfType<GameManager>();
		SetPlayer(slot);
		ResetMenu();
		menuStrings = pauseOptions;
		gameObject.SetActive(true);
		CreateMenuItems();
		UpdateSelection();
	}

	/// <summary>
	/// Hides the pages opened from this menu, leaving the pause list itself.
	/// </summary>
	public override void HideMenu()
	{
		if (optionsMenu != null)
		{
			optionsMenu.SetActive(false);
		}
		if (subMenus == null)
		{
			return;
		}
		foreach (GameObject subMenu in subMenus)
		{
			if (subMenu != null)
			{
				subMenu.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Online, the host's menu: the same choices for the primary player.
	/// </summary>
	public void ShowHostMenu()
	{
		SetupPause(GlobalVariables.Instance.PrimaryPlayer);
		HideMenu();
	}

	public override void OnConfirm()
	{
		switch (selectedOption)
		{
		case "Resume":
			Resume();
			break;
		case "Restart":
			Restart();
			break;
		case "Options":
			gameObject.SetActive(false);
			optionsMenu.SetActive(true);
			break;
		case "Quit":
			Quit();
			break;
		}
	}

	public override void OnBack()
	{
		Resume();
	}

	private void Resume()
	{
		gameObject.SetActive(false);
		if (gameManager != null && gameManager.isPaused)
		{
			gameManager.SetPaused(player);
		}
	}

	/// <summary>
	/// Plays the song again from the start by loading the Gameplay scene anew.
	/// </summary>
	private void Restart()
	{
		gameObject.SetActive(false);
		Time.timeScale = 1f;
		FadeBehaviour.Instance.LoadScene("Gameplay", 0f);
	}

	/// <summary>
	/// Leaves the song for the song list, as the online exit does.
	/// </summary>
	public void Quit()
	{
		gameObject.SetActive(false);
		Time.timeScale = 1f;
		GlobalVariables.Instance.SongInfoVisible = true;
		GlobalVariables.Instance.ApplyFrameRate(true);
		GlobalVariables.Instance.ShowImageBackgrounds = false;
		GlobalVariables.Instance.PlaylistIndex = 0;
		GlobalVariables.Instance.PlaylistActive = false;
		SongLibrary.ResetPlaylist();
		BassAudioManager.Instance.ReleaseSong();
		FadeBehaviour.Instance.LoadScene("Main Menu", 0f);
	}
}
