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
