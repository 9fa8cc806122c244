using TMPro;
using UnityEngine;

/// <summary>
/// The lobby's menu in the main menu scene: joins a server, shows the peers' latencies and the game
/// mode, and the host's controls to the host.
/// </summary>
public class OnlineMenu : MonoBehaviour
{
	public TextMeshProUGUI latencyText;

	public TextMeshProUGUI gameModeText;

	[SerializeField]
	private GameObject hostMenu;

	[SerializeField]
	private GameObject songSelect;

	private IMessageHandler shownHandler;

	private int shownAvailable = -1;

	/// <summary>
	/// Opens the lobby menu and joins the server the settings name.
	/// </summary>
	public void ʳʵʹʿʸʷʻʼʿʸʻ(ConnectionSettings settings)
	{
		gameObject.SetActive(true);
		if (!CHNetManager.Instance.TryJoin(settings))
		{
			CHNetChatBox.AppendChatMessage("connectionfailed", "FF0000", true);
		}
	}

	/// <summary>
	/// Back from a song, the rebuilt lobby menu shows the game mode it got when joining.
	/// </summary>
	private void OnEnable()
	{
		if (CHNetManager.Instance.IsConnected)
		{
			RefreshGameMode();
		}
	}

	/// <summary>
	/// Follows the lobby: the host's controls show for the host only, the song list is filtered
	/// (and shown, where it is open) again when the songs every player has change, and it opens on
	/// every client when the lobby moves to song select.
	/// </summary>
	private void Update()
	{
		ShowHostMenu();
		if (CHNetManager.Instance.IsConnected && shownAvailable != SongAvailabilityManager.OnlineAvailableCount)
		{
			shownAvailable = SongAvailabilityManager.OnlineAvailableCount;
			SongLibrary.Refresh();
			if (songSelect && songSelect.activeSelf)
			{
				songSelect.GetComponent<SongSelect>().StartHighlight(0, true);
			}
		}
		IMessageHandler handler = CHNetManager.Instance.IsConnected ? OnlineLobby.Instance.GetCurrentHandler() : null;
		if (handler != shownHandler && handler is MultiplayerSongSelect && songSelect)
		{
			songSelect.SetActive(true);
			// The setlist panel shows the requested songs; the song list keeps the player's input.
			SetlistMenu setlist = songSelect.GetComponentInChildren<SetlistMenu>(true);
			if (setlist != null)
			{
				setlist.gameObject.SetActive(true);
				setlist.SetInputState(false, false);
			}
		}
		shownHandler = handler;
	}

	/// <summary>
	/// A host control: moves the whole lobby on (to song select, or on to player selection).
	/// </summary>
	public void SendHostAction(int action)
	{
		if (CHNetManager.Instance.IsReady)
		{
			OnlineLobby.Instance.SetLocalState((MenuAction)action);
		}
	}

	public void ShowHostMenu()
	{
		if (hostMenu)
		{
			hostMenu.SetActive(CHNetManager.Instance.IsReady);
		}
	}

	public void RefreshGameMode()
	{
		if (gameModeText)
		{
			gameModeText.text = LocalizationManager.Instance.GetLanguageText(GlobalVariables.Instance.Mode == GameMode.Quickplay ? "Quickplay" : "Versus");
		}
	}

	/// <summary>
	/// Leaves the lobby and closes the menu.
	/// </summary>
	public void GoBack()
	{
		gameObject.SetActive(false);
		if (CHNetManager.Instance.IsConnected)
		{
			OnlineLobby.Instance.ResetSession();
		}
	}
}
