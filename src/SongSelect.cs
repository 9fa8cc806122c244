using System.Collections.Generic;
using System.Linq;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The song list. Up and down move through SongLibrary's visible songs, confirm picks the song for
/// player selection, back returns to the main menu, the secondary confirm opens the sort and
/// filter options, the secondary cancel the section list and the fifth button steps the sort order
/// (SongLibrary.SortNames, shown in sortText). Each panel from SongListAdder shows
/// one song with its best score.
/// </summary>
public class SongSelect : MonoBehaviour
{
	[SerializeField]
	private SongListAdder listAdder;

	[SerializeField]
	private SectionBrowser sectionBrowser;

	[SerializeField]
	private GameObject playerSelection;

	[SerializeField]
	private GameObject mainMenu;

	[SerializeField]
	private TextMeshProUGUI sortText;

	public Color highlightColor = Color.white;

	public Color defaultColor = Color.black;

	public SongSelectPanel[] ˀʷʺʿʻʶʶʴʶʽʶ;

	public Image[] ʷʺʳʲʷʸʻʺʾˀʲ;

	private TextMeshProUGUI[] titleTexts;

	private TextMeshProUGUI[] artistTexts;

	private ScrollingText[] titleScrollers;

	private ScrollingText[] artistScrollers;

	private TextMeshProUGUI[] publisherTexts;

	private TextMeshProUGUI[] buttonTexts;

	private int selectedIndex;

	private int topIndex;

	private int enabledFrame = -1;

	private bool browserOpenLastFrame;

	private bool panelsPending;

	private List<SongEntry> Songs
	{
		get
		{
			List<SongEntry> listed = new List<SongEntry>();
			foreach (SongEntry song in new SongEntryEnumerator(SongLibrary.Songs, false))
			{
				listed.Add(song);
			}
			return listed;
		}
	}

	public SongEntry SelectedSong => (selectedIndex < Songs.Count) ? Songs[selectedIndex] : null;

	/// <summary>
	/// Takes the texts, scrollers and images of the panels, one entry per panel.
	/// </summary>
	public void ʵʶʿˁʵʽʻʶˁʷˁ(TextMeshProUGUI[] titles, TextMeshProUGUI[] artists, ScrollingText[] titleScrollers, ScrollingText[] artistScrollers, Image[] artImages, TextMeshProUGUI[] publishers)
	{
		titleTexts = titles;
		artistTexts = artists;
		this.titleScrollers = titleScrollers;
		this.artistScrollers = artistScrollers;
		publisherTexts = publishers;
	}

	public void ʻʲʻʽʴʲˀˁʹˀʲ(TextMeshProUGUI[] buttons)
	{
		buttonTexts = buttons;
	}

	public void ˁʻʸʹˁʽʿʻʴʿʽ(TextMeshProUGUI[] buttons)
	{
		ʻʲʻʽʴʲˀˁʹˀʲ(buttons);
	}

	private void OnEnable()
	{
		enabledFrame = Time.frameCount;
		PlayerProfileMenu.JoinKeyboardPlayer();
		panelsPending = true;
	}

	private void Update()
	{
		// The panels are filled once their texts have woken up, on the first frame after enabling.
		if (panelsPending)
		{
			panelsPending = false;
			if (listAdder != null && listAdder.IsReady())
			{
				listAdder.ArrangeSongPanels();
			}
			StartHighlight(selectedIndex, false);
		}
		// The press that closed the section browser is still down in this frame.
		bool blocked = browserOpenLastFrame || Time.frameCount == enabledFrame;
		browserOpenLastFrame = sectionBrowser != null && sectionBrowser.gameObject.activeSelf;
		if (blocked || browserOpenLastFrame)
		{
			return;
		}
		if (IsPressed(5))
		{
			StartHighlight(selectedIndex - 1, false);
		}
		else if (IsPressed(14))
		{
			StartHighlight(selectedIndex + 1, false);
		}
		else if (IsPressed(0) && CHNetManager.Instance.IsConnected)
		{
			// Online a pick is a request: the server adds it to every client's setlist.
			(OnlineLobby.Instance.GetCurrentHandler() as MultiplayerSongSelect)?.SelectSong(SelectedSong);
		}
		else if (IsPressed(0) || IsPressed(8) && !CHNetManager.Instance.IsConnected)
		{
			// Offline, the practice key picks the song as confirm does, to practise it.
			GlobalVariables.Instance.ShowImageBackgrounds = IsPressed(8);
			SelectCurrent();
		}
		else if (IsPressed(7) && SelectedSong != null && !CHNetManager.Instance.IsConnected)
		{
			// Offline the highlighted song goes on the setlist at the song speed, as an online request does.
			GetComponentInChildren<SetlistMenu>(true).AddSong(SelectedSong, GlobalVariables.Instance.SongSpeed.CurrentValue);
		}
		else if (IsPressed(1))
		{
			GoBack();
		}
		else if (IsPressed(2) && sectionBrowser != null)
		{
			sectionBrowser.ShowOptionsMenu(false);
		}
		else if (IsPressed(3) && sectionBrowser != null)
		{
			sectionBrowser.ShowStandardMenu(false);
		}
		else if (IsPressed(4))
		{
			// After the last order the sort starts over; the choice is saved with the settings.
			GameSetting sort = GlobalVariables.Instance.SortFilter;
			sort.CurrentValue = sort.CurrentValue < sort.MaxValue ? sort.CurrentValue + 1 : sort.MinValue;
			SongLibrary.Refresh();
			GlobalVariables.Instance.StartSaveSequence();
			StartHighlight(0, true);
		}
	}

	private static bool IsPressed(int action)
	{
		foreach (PlayerSlot slot in GlobalVariables.Instance.Players)
		{
			if (slot != null && slot.RewiredPlayer != null && slot.RewiredPlayer.GetButtonDown(action))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Puts the cursor on a song (wrapping at both ends); atTop scrolls it to the first panel.
	/// </summary>
	public void StartHighlight(int index, bool atTop = false)
	{
		int count = Songs.Count;
		int rows = (ˀʷʺʿʻʶʶʴʶʽʶ == null) ? 0 : ˀʷʺʿʻʶʶʴʶʽʶ.Length;
		selectedIndex = (count == 0) ? 0 : ((index % count) + count) % count;
		if (atTop || selectedIndex < topIndex)
		{
			topIndex = selectedIndex;
		}
		else if (rows > 0 && selectedIndex >= topIndex + rows)
		{
			topIndex = selectedIndex - rows + 1;
		}
		topIndex = Mathf.Clamp(topIndex, 0, Mathf.Max(0, count - rows));
		RefreshPanels();
	}

	/// <summary>
	/// Moves to the first song of a section of the current sort.
	/// </summary>
	public void JumpToSection(string sectionName)
	{
		int index = Songs.FindIndex(song => SongLibrary.SectionOf(song) == sectionName);
		if (index >= 0)
		{
			StartHighlight(index, true);
		}
	}

	public void ResetFilters()
	{
		SongLibrary.ResetFilters();
		OnFiltersChanged();
	}

	public void EnableAllFilters()
	{
		foreach (string filter in SongLibrary.FilterOptions.ToArray())
		{
			SongLibrary.SetFilter(filter, true);
		}
		OnFiltersChanged();
	}

	public void DisableAllFilters()
	{
		SongLibrary.ResetFilters();
		OnFiltersChanged();
	}

	public void AddFilter(string filterName)
	{
		SongLibrary.SetFilter(filterName, true);
		OnFiltersChanged();
	}

	public void RemoveFilter(string filterName)
	{
		SongLibrary.SetFilter(filterName, false);
		OnFiltersChanged();
	}

	private void OnFiltersChanged()
	{
		StartHighlight(0, true);
		if (sectionBrowser != null && sectionBrowser.gameObject.activeSelf)
		{
			sectionBrowser.RebuildAndRefresh();
		}
	}

	/// <summary>
	/// Picks the highlighted song and goes on to player selection, which starts the Gameplay scene.
	/// </summary>
	public void SelectCurrent()
	{
		// A setlist is played from its first song.
		GlobalVariables.Instance.PlaylistActive = SongLibrary.Playlist.Count > 0;
		GlobalVariables.Instance.PlaylistIndex = 0;
		SongEntry song = GlobalVariables.Instance.PlaylistActive ? SongLibrary.Playlist[0] : SelectedSong;
		if (song == null)
		{
			return;
		}
		GlobalVariables.Instance.CurrentSong = song;
		gameObject.SetActive(false);
		playerSelection.SetActive(true);
	}

	public void GoBack()
	{
		gameObject.SetActive(false);
		if (mainMenu != null)
		{
			mainMenu.SetActive(true);
		}
	}

	private void RefreshPanels()
	{
		if (ˀʷʺʿʻʶʶʴʶʽʶ == null)
		{
			return;
		}
		Instrument instrument = GlobalVariables.Instance.GetPrimaryInstrument();
		sortText.text = "Sort: " + SongLibrary.SortNames[GlobalVariables.Instance.SortFilter.CurrentValue];
		for (int i = 0; i < ˀʷʺʿʻʶʶʴʶʽʶ.Length; i++)
		{
			int index = topIndex + i;
			SongEntry song = (index < Songs.Count) ? Songs[index] : null;
			// The row's button text marks the cursor.
			SetText(buttonTexts, null, i, (song != null && index == selectedIndex) ? ">" : "");
			if (song == null)
			{
				SetText(titleTexts, titleScrollers, i, "");
				SetText(artistTexts, artistScrollers, i, "");
				SetText(publisherTexts, null, i, "");
				if (ˀʷʺʿʻʶʶʴʶʽʶ[i] != null)
				{
					ˀʷʺʿʻʶʶʴʶʽʶ[i].Hide();
				}
				continue;
			}
			SetText(titleTexts, titleScrollers, i, song.Name.Value);
			SetText(artistTexts, artistScrollers, i, song.Artist.Value);
			SetText(publisherTexts, null, i, song.Charter.Value);
			if (ˀʷʺʿʻʶʶʴʶʽʶ[i] != null)
			{
				if (song.scores != null && song.scores.HasScores)
				{
					ˀʷʺʿʻʶʶʴʶʽʶ[i].SetScore(song.scores.GetScore(instrument));
				}
				else
				{
					ˀʷʺʿʻʶʶʴʶʽʶ[i].Hide();
				}
			}
			if (ʷʺʳʲʷʸʻʺʾˀʲ != null && i < ʷʺʳʲʷʸʻʺʾˀʲ.Length && ʷʺʳʲʷʸʻʺʾˀʲ[i] != null)
			{
				ʷʺʳʲʷʸʻʺʾˀʲ[i].color = (index == selectedIndex) ? highlightColor : defaultColor;
			}
		}
	}

	/// <summary>
	/// Writes a panel's text through its scroller when it has one.
	/// </summary>
	private static void SetText(TextMeshProUGUI[] texts, ScrollingText[] scrollers, int i, string text)
	{
		if (scrollers != null && i < scrollers.Length && scrollers[i] != null && texts != null && i < texts.Length && scrollers[i].gameObject == texts[i].gameObject)
		{
			scrollers[i].SetTextAndReset(text);
		}
		else if (texts != null && i < texts.Length && texts[i] != null)
		{
			texts[i].text = text;
		}
	}
}
