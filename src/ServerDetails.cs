using System.Net;
using TMPro;
using UnityEngine;

/// <summary>
/// The join panel: an address, port and password typed in, or a listed server that asks for a
/// password.
/// </summary>
public class ServerDetails : MonoBehaviour
{
	[SerializeField]
	private TMP_InputField addressInput;

	[SerializeField]
	private TMP_InputField portInput;

	[SerializeField]
	private TMP_InputField passwordInput;

	[SerializeField]
	private OnlineMenu onlineMenu;

	private IPEndPoint selectedServer;

	/// <summary>
	/// Opens the panel for a server typed in by hand.
	/// </summary>
	public void StartJoin()
	{
		selectedServer = null;
		passwordInput.text = "";
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the panel for a listed server, so only its password is asked.
	/// </summary>
	public void StartJoin(ServerEntry entry)
	{
		selectedServer = entry.ʶʾʿʶʻʶʼʻʽʿʿ;
		addressInput.text = selectedServer.Address.ToString();
		portInput.text = selectedServer.Port.ToString();
		passwordInput.text = "";
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The panel's join button.
	/// </summary>
	public void Join()
	{
		ConnectionSettings settings = new ConnectionSettings();
		if (selectedServer != null)
		{
			settings.EndPoint = selectedServer;
		}
		else
		{
			ushort port;
			settings.SetServerAddress(addressInput.text.Trim());
			settings.SetServerPort(ushort.TryParse(portInput.text, out port) ? port : ConnectionSettings.DefaultPort);
		}
		settings.SetPassword(passwordInput.text);
		gameObject.SetActive(false);
		onlineMenu.ʳʵʹʿʸʷʻʼʿʸʻ(settings);
	}
}
