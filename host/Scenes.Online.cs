// The Main Menu scene's online part: the lobby menu (latency, game mode, host controls, chat, spectator count), the
// server list and the join panel, as "Main Canvas/OnlineMenu" (where the lobby looks for it). It stays inactive until
// the main menu's "Online" button (Scenes.Menus.cs) opens it, or is open at once while a session goes on (back from a song).
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void MainMenuOnline()
	{
		bool connected = CHNetManager.Instance != null && CHNetManager.Instance.IsConnected;
		GameObject canvas = roots.FirstOrDefault(r => r.name == "Main Canvas") ?? Root("Main Canvas");
		GameObject root = Child("OnlineMenu", canvas, true);
		OnlineMenu menu = root.AddComponent<OnlineMenu>();
		menu.latencyText = OnlineText("Latency", root);
		menu.gameModeText = OnlineText("GameMode", root);
		GameObject hostMenu = Child("HostMenu", root, true);
		Set(menu, "hostMenu", hostMenu);
		OnlineHostButton("SongSelect", hostMenu, menu, MenuAction.SongSelect);
		OnlineHostButton("Start", hostMenu, menu, MenuAction.RetryCancel);
		Child("Leave", root, true).AddComponent<Button>().onClick.AddListener(menu.GoBack);
		SongSelect songSelect = roots.SelectMany(r => r.GetComponentsInChildren<SongSelect>(true)).FirstOrDefault();
		Set(menu, "songSelect", songSelect != null ? songSelect.gameObject : null);

		GameObject chat = Child("Chat", root, true);
		CHNetChatBox chatBox = chat.AddComponent<CHNetChatBox>();
		Set(chatBox, "text", OnlineText("Log", chat));
		Set(chatBox, "chatInput", OnlineInput("ChatInput", chat));
		Set(chatBox, "scrollRect", chat.AddComponent<ScrollRect>());
		OnlineText("SpectatorCount", root).gameObject.AddComponent<SpectatorCount>();

		GameObject details = Child("ServerDetails", root, true);
		ServerDetails join = details.AddComponent<ServerDetails>();
		Set(join, "addressInput", OnlineInput("AddressInput", details));
		Set(join, "portInput", OnlineInput("PortInput", details));
		Set(join, "passwordInput", OnlineInput("PasswordInput", details));
		Set(join, "onlineMenu", menu);
		Child("Join", details, true).AddComponent<Button>().onClick.AddListener(join.Join);
		details.SetActive(false);

		GameObject list = Child("ServerList", root, true);
		ServerListMenu servers = list.AddComponent<ServerListMenu>();
		GameObject[] rows = new GameObject[5];
		for (int i = 0; i < rows.Length; i++)
		{
			rows[i] = Child("Server" + (i + 1), list, true);
			OnlineText("Name", rows[i]).gameObject.AddComponent<ScrollingText>();
			OnlineText("Mode", rows[i]);
			OnlineText("Players", rows[i]);
			OnlineText("Spectators", rows[i]);
			Child("Password", rows[i], true).AddComponent<Image>();
			Child("Joinable", rows[i], true).AddComponent<Image>();
			rows[i].SetActive(false);
		}
		Set(servers, "itemObjects", rows);
		Set(servers, "thisSelection", Child("Selection", list, true).transform);
		Set(servers, "loadIcon", Child("Loading", list, true));
		Set(servers, "onlineMenu", menu);
		Set(servers, "serverDetails", join);
		servers.statusText = OnlineText("Status", list);
		Child("JoinByAddress", list, true).AddComponent<Button>().onClick.AddListener(servers.JoinSelectedServer);
		Child("Refresh", list, true).AddComponent<Button>().onClick.AddListener(servers.OnMenuFocus);
		list.SetActive(!connected);

		root.SetActive(connected);
	}

	static TextMeshProUGUI OnlineText(string name, GameObject parent)
	{
		return Child(name, parent, true).AddComponent<TextMeshProUGUI>();
	}

	static TMP_InputField OnlineInput(string name, GameObject parent)
	{
		return Child(name, parent, true).AddComponent<TMP_InputField>();
	}

	static void OnlineHostButton(string name, GameObject hostMenu, OnlineMenu menu, MenuAction action)
	{
		Child(name, hostMenu, true).AddComponent<Button>().onClick.AddListener(() => menu.SendHostAction((int)action));
	}
}
