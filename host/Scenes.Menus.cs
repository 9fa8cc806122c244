// The menus of the Main Menu scene (main buttons, song select, player selection, settings, confirmation dialog, menu
// background) and of the Gameplay scene (pause menu and its options pages), wired as the scenes would.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void MainMenuScreens()
	{
		GameObject canvasRoot = Root("MenuCanvas");
		Canvas canvas = canvasRoot.AddComponent<Canvas>();
		canvasRoot.AddComponent<CanvasScaler>();
		BlackMenu background = Child("BlackMenu", canvasRoot, true).AddComponent<BlackMenu>();
		background.gameObject.AddComponent<RawImage>();
		background.defaultMaterial = new Material((Shader)null);
		background.specialMaterial = new Material((Shader)null);
		for (int i = 0; i <= 13; i++)
		{
			Set(background, "SettingTexture" + i, new Texture2D(4, 4) { name = "Background " + i });
		}

		GameObject mainMenu = Child("MainMenu", canvasRoot, true);
		GameObject songSelect = Hidden(Child("SongSelect", canvasRoot, true));
		GameObject playerSelection = Hidden(Child("PlayerSelection", canvasRoot, true));
		GameObject settings = Hidden(Child("Settings", canvasRoot, true));
		BuildSongSelect(songSelect, canvas, mainMenu, playerSelection);
		BuildPlayerSelection(playerSelection, songSelect);
		BuildSettings(settings, mainMenu);
		ConfirmationMenu confirmation = Hidden(Child("ConfirmationMenu", canvasRoot, true)).AddComponent<ConfirmationMenu>();
		confirmation.textObjects = Rows(confirmation.gameObject, "Option", 2);
		Set(confirmation, "messageTitleText", Label("Title", confirmation.gameObject));
		Set(confirmation, "messageBodyText", Label("Body", confirmation.gameObject));

		MenuButton("Play", mainMenu, () =>
		{
			mainMenu.SetActive(false);
			songSelect.SetActive(true);
		});
		MenuButton("Settings", mainMenu, () =>
		{
			mainMenu.SetActive(false);
			settings.SetActive(true);
		});
		MenuButton("Calibration", mainMenu, () => SceneManager.LoadScene("Calibration"));
		MenuButton("Credits", mainMenu, () => SceneManager.LoadScene("Credits"));
		MenuButton("Online", mainMenu, () =>
		{
			OnlineMenu online = roots.Where(r => r != null).SelectMany(r => r.GetComponentsInChildren<OnlineMenu>(true)).FirstOrDefault();
			if (online == null)
			{
				Debug.Log("No online menu in this scene");
				return;
			}
			mainMenu.SetActive(false);
			online.gameObject.SetActive(true);
		});
	}

	static partial void GameplayMenus()
	{
		PauseMenu pause = Root("PauseMenu").AddComponent<PauseMenu>();
		pause.textObjects = Rows(pause.gameObject, "Option", 4);
		GameObject pages = Root("PauseOptions");
		InGameSettingsMenu options = Hidden(Child("Options", pages, true)).AddComponent<InGameSettingsMenu>();
		options.menuStrings = new[] { "Volume", "Calibration" };
		options.textObjects = Rows(options.gameObject, "Option", 2);
		Set(options, "pausedText", Label("Paused", options.gameObject));
		VolumeMenu volume = Hidden(Child("Volume", pages, true)).AddComponent<VolumeMenu>();
		volume.menuStrings = new[] { "Master Volume", "Sound Effects", "Guitar", "Bass", "Rhythm", "Vocals", "Drums", "Keys", "Song", "Crowd", "Track Mute", "Drums Freestyle" };
		volume.textObjects = Rows(volume.gameObject, "Row", volume.menuStrings.Length);
		Set(volume, "pausedText", Label("Paused", volume.gameObject));
		Set(volume, "previousMenu", options);
		CalibrationMenu calibration = Hidden(Child("Calibration", pages, true)).AddComponent<CalibrationMenu>();
		calibration.textObjects = Rows(calibration.gameObject, "Row", 2);
		Set(calibration, "previousMenu", options);
		options.PausePanel = pause;
		options.VolumePanel = volume;
		options.CalibrationPanel = calibration;
		Set(pause, "optionsMenu", options.gameObject);
		Set(pause, "subMenus", new[] { volume.gameObject, calibration.gameObject });
	}

	static void BuildSongSelect(GameObject root, Canvas canvas, GameObject mainMenu, GameObject playerSelection)
	{
		SongSelect select = root.AddComponent<SongSelect>();
		SongListAdder adder = root.AddComponent<SongListAdder>();
		GameObject container = Child("Panels", root, true);
		adder.PanelPrefab = SongPanel(container);
		adder.PanelContainer = container;
		adder.InstanceCount = 6;
		adder.SelectScreen = select;
		adder.PanelAnchor = (RectTransform)container.transform;
		adder.ScrollContent = (RectTransform)Child("ScrollContent", root, true).transform;
		Set(adder, "mainCanvas", canvas);

		SectionBrowser browser = Hidden(Child("SectionBrowser", root, true)).AddComponent<SectionBrowser>();
		browser.textObjects = Rows(browser.gameObject, "Row", 8);
		browser.backgroundObjects = browser.textObjects.Select(t => t.gameObject.AddComponent<Image>()).ToArray();
		Set(browser, "songSelect", select);

		SetlistMenu setlist = Hidden(Child("Setlist", root, true)).AddComponent<SetlistMenu>();
		setlist.textObjects = Rows(setlist.gameObject, "Song", 5);
		Set(setlist, "placeTexts", Enumerable.Range(1, 5).Select(i => Child("Place " + i, setlist.gameObject, true).AddComponent<Text>()).ToArray());
		Set(setlist, "lengthText", Child("Length", setlist.gameObject, true).AddComponent<Text>());
		Set(setlist, "titleText", Child("SetlistTitle", setlist.gameObject, true).AddComponent<Text>());
		Set(setlist, "animator", setlist.gameObject.AddComponent<UnityEngine.Animator>());
		SetlistTipSwitcher tips = Child("Tips", root, true).AddComponent<SetlistTipSwitcher>();
		Set(tips, "textObjects", new[] { Label("Tip", tips.gameObject) });
		Set(tips, "normalTips", new[] { "Press yellow for options" });
		Set(tips, "setlistTips", new[] { "Setlist" });
		Set(setlist, "tipSwitcher", tips);

		Set(select, "listAdder", adder);
		Set(select, "sectionBrowser", browser);
		Set(select, "playerSelection", playerSelection);
		Set(select, "mainMenu", mainMenu);
		Set(select, "sortText", Label("Sort", root));
	}

	/// <summary>
	/// One song row, as SongListAdder reads it: texts button, title (scrolling), artist, percent, star count, album,
	/// genre, year, charter; images background, star, FC, two icons, album art.
	/// </summary>
	static GameObject SongPanel(GameObject container)
	{
		GameObject panel = Child("SongPanel", container, true);
		panel.AddComponent<LayoutElement>().minHeight = 100f;
		panel.AddComponent<Image>();
		TextMeshProUGUI[] texts = new[] { "Button", "Title", "Artist", "Percent", "StarCount", "Album", "Genre", "Year", "Charter" }.Select(n => Label(n, panel)).ToArray();
		texts[1].gameObject.AddComponent<ScrollingText>();
		Image[] images = new[] { "Star", "FC", "Icon", "Source", "Art" }.Select(n => Child(n, panel, true).AddComponent<Image>()).ToArray();
		SongSelectPanel score = panel.AddComponent<SongSelectPanel>();
		Set(score, "star", images[0]);
		Set(score, "percentText", texts[3]);
		Set(score, "starCount", texts[4]);
		Set(score, "FCImage", images[1]);
		return panel;
	}

	static void BuildPlayerSelection(GameObject root, GameObject songSelect)
	{
		PlayerSelectionCanvas canvas = root.AddComponent<PlayerSelectionCanvas>();
		Set(canvas, "headerText", Child("Header", root, true).AddComponent<Text>());
		canvas.subtitleText = Label("Subtitle", root);
		Hidden(Child("SpectatorHost", root, true));
		PlayerSelectionMenu[] seats = new PlayerSelectionMenu[4];
		PlayerProfileMenu[] profiles = new PlayerProfileMenu[4];
		for (int i = 0; i < 4; i++)
		{
			seats[i] = Hidden(Child("Seat " + (i + 1), root, true)).AddComponent<PlayerSelectionMenu>();
			seats[i].PlayerIndex = i;
			profiles[i] = Hidden(Child("Profile", seats[i].gameObject, true)).AddComponent<PlayerProfileMenu>();
			profiles[i].SlotIndex = i;
			profiles[i].nameText = Label("Name", profiles[i].gameObject);
			profiles[i].textObjects = Rows(profiles[i].gameObject, "Row", 8);
			Set(seats[i], "statusText", Label("Status", seats[i].gameObject));
			Set(seats[i], "profileMenu", profiles[i]);
		}
		Set(canvas, "players", seats);
		Set(canvas, "playerMenus", profiles);
		Set(canvas, "songSelect", songSelect);
	}

	static void BuildSettings(GameObject root, GameObject mainMenu)
	{
		SettingsMenu hub = root.AddComponent<SettingsMenu>();
		hub.menuStrings = new[] { "General", "Audio", "Video", "Gameplay", "Credits", "Back" };
		hub.textObjects = Rows(root, "Tab", hub.menuStrings.Length);
		Set(hub, "mainMenu", mainMenu);
		Set(hub, "generalMenu", SettingsPage<GeneralSettingsMenu>("General", root, hub));
		Set(hub, "audioMenu", SettingsPage<AudioSettingsMenu>("Audio", root, hub));
		Set(hub, "videoMenu", SettingsPage<VideoSettingsMenu>("Video", root, hub));
		Set(hub, "gameplayMenu", SettingsPage<GameplaySettingsMenu>("Gameplay", root, hub));
	}

	static T SettingsPage<T>(string name, GameObject hub, BaseMenu previous) where T : BaseSettingMenu
	{
		T page = Hidden(Child(name + "Page", hub, true)).AddComponent<T>();
		page.textObjects = Rows(page.gameObject, "Row", 14);
		page.tabImage = Child("Tab", page.gameObject, true).AddComponent<Image>();
		Set(page, "descriptionText", Label("Description", page.gameObject));
		Set(page, "previousMenu", previous);
		return page;
	}

	static GameObject Hidden(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	static TextMeshProUGUI Label(string name, GameObject parent)
	{
		return Child(name, parent, true).AddComponent<TextMeshProUGUI>();
	}

	static TextMeshProUGUI[] Rows(GameObject parent, string name, int count)
	{
		return Enumerable.Range(1, count).Select(i => Label(name + " " + i, parent)).ToArray();
	}

	static void MenuButton(string name, GameObject parent, System.Action onClick)
	{
		GameObject go = Child(name, parent, true);
		go.AddComponent<Button>().onClick.AddListener(onClick);
		go.AddComponent<Text>().text = name;
	}
}
