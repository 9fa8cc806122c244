using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list menu driven by the player's menu actions: up and down move the cursor (up is the
/// increment, down the decrement), confirm (0), back (1), the secondary confirm (2) and the
/// secondary cancel (3). Each action runs a chain of hooks: the base body of each hook calls the
/// next name, so a subclass overriding any name of the chain handles that action.
/// </summary>
public class BaseMenu : MonoBehaviour
{
	public static bool RandomNoteFlip;

	public static bool ChaosMode;

	public static bool ʶʷʽʾʻʾˀˁʷʴˀ;

	private const int ActionConfirm = 0;

	private const int ActionBack = 1;

	private const int ActionSecondaryConfirm = 2;

	private const int ActionSecondaryCancel = 3;

	private const int ActionUp = 5;

	private const int ActionDown = 14;

	public string[] menuStrings;

	public TextMeshProUGUI[] textObjects;

	public Image[] backgroundObjects;

	public Color highlightColor = Color.white;

	public Color defaultColor = Color.black;

	/// <summary>
	/// The menu that ReturnToPrevious gives control back to.
	/// </summary>
	[SerializeField]
	protected BaseMenu previousMenu;

	protected bool allowMultiLanguage = true;

	protected int visibleCount;

	protected int maxScrollOffset;

	protected int scrollOffset;

	protected int highlightedRow;

	protected int selectedIndex;

	protected PlayerSlot player;

	protected string lockedSetting;

	protected string submittedOption;

	/// <summary>
	/// Whether the menu takes input.
	/// </summary>
	protected bool ʿˁʲˁʴʸʿˁˁʹʸ = true;

	private int enabledFrame = -1;

	protected int ˀʸʳʷʳʺʻʴʴʿʵ
	{
		get { return visibleCount; }
		set { visibleCount = value; }
	}

	protected int ʶʹʶʴʿʴˁʿʼʸʶ
	{
		get { return maxScrollOffset; }
		set { maxScrollOffset = value; }
	}

	protected int ʻʳˀʼʿʽʹʲʼʾʷ
	{
		get { return scrollOffset; }
		set { scrollOffset = value; }
	}

	protected int ʳʿʻʻʵʷʸʾʷʳʳ
	{
		get { return highlightedRow; }
		set { highlightedRow = value; }
	}

	protected int ʿʶʵʿʽʿʴʳʸʾʼ
	{
		get { return selectedIndex; }
		set { selectedIndex = value; }
	}

	protected int selectedMenuOption
	{
		get { return selectedIndex; }
		set { selectedIndex = value; }
	}

	protected int currentlySelectedSetting
	{
		get { return selectedIndex; }
		set { selectedIndex = value; }
	}

	protected int selectedResult
	{
		get { return selectedIndex; }
		set { selectedIndex = value; }
	}

	/// <summary>
	/// The untranslated string under the cursor, or null when the cursor is off the list.
	/// </summary>
	protected string selectedOption
	{
		get
		{
			if (menuStrings == null || selectedIndex < 0 || selectedIndex >= menuStrings.Length)
			{
				return null;
			}
			return menuStrings[selectedIndex];
		}
	}

	protected string selectedString => selectedOption;

	protected string currentOption => selectedOption;

	protected string ʲʿʿʾʽʸʾˀʳʳˀ => selectedOption;

	/// <summary>
	/// The number of entries the paging counted.
	/// </summary>
	private int ItemCount => visibleCount + maxScrollOffset;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
		// The press that opened this menu is still down in this frame, so input starts next frame.
		enabledFrame = Time.frameCount;
		ʿˁʲˁʴʸʿˁˁʹʸ = true;
		PlayerProfileMenu.JoinKeyboardPlayer();
		if (menuStrings != null)
		{
			CreateMenuItems();
			UpdateSelection();
		}
	}

	protected virtual void OnDisable()
	{
		ʿˁʲˁʴʸʿˁˁʹʸ = false;
	}

	protected virtual void Update()
	{
		ReadMenuInput();
	}

	protected virtual void UpdateMenuInput()
	{
	}

	private void ReadMenuInput()
	{
		if (!ʿˁʲˁʴʸʿˁˁʹʸ || Time.frameCount == enabledFrame)
		{
			return;
		}
		if (IsPressed(ActionUp))
		{
			OnIncrement();
		}
		else if (IsPressed(ActionDown))
		{
			OnDecrement();
		}
		else if (IsPressed(ActionConfirm))
		{
			OnConfirm();
		}
		else if (IsPressed(ActionBack))
		{
			OnBack();
		}
		else if (IsPressed(ActionSecondaryConfirm))
		{
			OnSecondaryConfirm();
		}
		else if (IsPressed(ActionSecondaryCancel))
		{
			OnSecondaryCancel();
		}
	}

	/// <summary>
	/// With a player set only that player drives the menu; otherwise any local player does.
	/// </summary>
	private bool IsPressed(int action)
	{
		if (player != null)
		{
			return player.RewiredPlayer != null && player.RewiredPlayer.GetButtonDown(action);
		}
		if (GlobalVariables.Instance == null || GlobalVariables.Instance.Players == null)
		{
			return false;
		}
		foreach (PlayerSlot slot in GlobalVariables.Instance.Players)
		{
			if (slot != null && slot.RewiredPlayer != null && slot.RewiredPlayer.GetButtonDown(action))
			{
				return true;
			}
		}
		return false;
	}

	public void SetPlayer(PlayerSlot slot)
	{
		player = slot;
	}

	public void SetInputState(bool acceptInput, bool resetCursor)
	{
		ʿˁʲˁʴʸʿˁˁʹʸ = acceptInput;
		if (resetCursor)
		{
			ResetCursor();
		}
	}

	public void ResetMenu()
	{
		ResetCursor();
		lockedSetting = null;
	}

	public void ResetCursor()
	{
		selectedIndex = 0;
		scrollOffset = 0;
		highlightedRow = 0;
		submittedOption = null;
	}

	public void ClearSubmission()
	{
		submittedOption = null;
	}

	/// <summary>
	/// Counts the entries and draws the rows, keeping the cursor on the list.
	/// </summary>
	public void CreateMenuItems()
	{
		PreparePaging();
		selectedIndex = Mathf.Clamp(selectedIndex, 0, Mathf.Max(0, ItemCount - 1));
		scrollOffset = Mathf.Clamp(scrollOffset, 0, maxScrollOffset);
		RefreshMenuText();
	}

	public void RebuildMenu()
	{
		CreateMenuItems();
	}

	/// <summary>
	/// Scrolls so the cursor is on screen, then redraws.
	/// </summary>
	public void UpdateSelection()
	{
		if (selectedIndex < scrollOffset)
		{
			scrollOffset = selectedIndex;
		}
		else if (visibleCount > 0 && selectedIndex >= scrollOffset + visibleCount)
		{
			scrollOffset = selectedIndex - visibleCount + 1;
		}
		scrollOffset = Mathf.Clamp(scrollOffset, 0, maxScrollOffset);
		highlightedRow = selectedIndex - scrollOffset;
		RefreshView();
	}

	public void HandleOptionChange(int index, bool redraw)
	{
		selectedIndex = Mathf.Clamp(index, 0, Mathf.Max(0, ItemCount - 1));
		if (redraw)
		{
			UpdateSelection();
		}
	}

	/// <summary>
	/// Puts the cursor on an entry; atTop scrolls that entry to the first row.
	/// </summary>
	public void StartHighlight(int index, bool atTop = false)
	{
		selectedIndex = Mathf.Clamp(index, 0, Mathf.Max(0, ItemCount - 1));
		if (atTop)
		{
			scrollOffset = Mathf.Min(selectedIndex, maxScrollOffset);
		}
		UpdateSelection();
	}

	public void UpdateSelectables()
	{
		RefreshView();
	}

	public void RefreshMenuText()
	{
		RefreshView();
	}

	/// <summary>
	/// Scrolls to the end of the list, where a new entry was added.
	/// </summary>
	public void ʷʺˀʸʾʺʽʴʻʳʶ()
	{
		scrollOffset = maxScrollOffset;
		selectedIndex = Mathf.Max(0, ItemCount - 1);
		highlightedRow = selectedIndex - scrollOffset;
	}

	/// <summary>
	/// Keeps the scroll and the cursor inside a list that became shorter.
	/// </summary>
	public void ˁʳʼʶʽʶʿʷʻʵʻ()
	{
		scrollOffset = Mathf.Clamp(scrollOffset, 0, maxScrollOffset);
		selectedIndex = Mathf.Clamp(selectedIndex, 0, Mathf.Max(0, ItemCount - 1));
		highlightedRow = selectedIndex - scrollOffset;
	}

	/// <summary>
	/// Records the choice and hides the menu (or, with hide false, only stops its input).
	/// </summary>
	public void CloseMenu(bool accepted, bool hide)
	{
		submittedOption = accepted ? selectedOption : null;
		if (hide)
		{
			gameObject.SetActive(false);
		}
		else
		{
			enabled = false;
		}
	}

	/// <summary>
	/// Records the choice and leaves the menu, giving control back to the previous one or only
	/// hiding.
	/// </summary>
	public void ExitMenu(bool accepted, bool returnToPrevious)
	{
		submittedOption = accepted ? selectedOption : null;
		if (returnToPrevious)
		{
			ReturnToPrevious();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A previous menu still on screen (a settings page beside its tabs) gets its input back while
	/// this one stays visible; a hidden one is shown again in place of this one. With none set, the
	/// menu this one sits in is the previous one.
	/// </summary>
	public void ReturnToPrevious()
	{
		if (previousMenu == null && transform.parent != null)
		{
			previousMenu = transform.parent.GetComponentInParent<BaseMenu>();
		}
		if (previousMenu != null && previousMenu.gameObject.activeInHierarchy)
		{
			enabled = false;
			previousMenu.enabled = true;
			return;
		}
		gameObject.SetActive(false);
		if (previousMenu != null)
		{
			previousMenu.gameObject.SetActive(true);
		}
	}

	// Moving

	public virtual void OnIncrement()
	{
		MoveCursor(-1);
	}

	public virtual void OnDecrement()
	{
		OnDecrementRepeat();
	}

	public virtual void OnDecrementRepeat()
	{
		MoveCursor(1);
	}

	private void MoveCursor(int step)
	{
		int count = ItemCount;
		if (count <= 0)
		{
			return;
		}
		selectedIndex = ((selectedIndex + step) % count + count) % count;
		UpdateSelection();
	}

	// Confirm: OnConfirm, OnItemSubmitted, OnItemClicked, SelectEntry, ApplyGeneralSelection,
	// SelectVolumeOrCalibration, OnConfirmClosed, OnDefaultClosed, OnPrimaryClosed.

	public virtual void OnConfirm()
	{
		OnItemSubmitted();
	}

	public virtual void OnItemSubmitted()
	{
		OnItemClicked();
	}

	public virtual void OnItemClicked()
	{
		SelectEntry();
	}

	public virtual void SelectEntry()
	{
		ApplyGeneralSelection();
	}

	public virtual void ApplyGeneralSelection()
	{
		SelectVolumeOrCalibration();
	}

	public virtual void SelectVolumeOrCalibration()
	{
		OnConfirmClosed();
	}

	public virtual void OnConfirmClosed()
	{
		OnDefaultClosed();
	}

	public virtual void OnDefaultClosed()
	{
		OnPrimaryClosed();
	}

	public virtual void OnPrimaryClosed()
	{
		submittedOption = selectedOption;
	}

	// Back: OnBack, OnCancelPressed, OnCancelKeepOpen, ShowPauseMenuOnly, ShowMainMenuPartial,
	// HideMenu.

	public virtual void OnBack()
	{
		OnCancelPressed();
	}

	public virtual void OnCancelPressed()
	{
		OnCancelKeepOpen();
	}

	public virtual void OnCancelKeepOpen()
	{
		ShowPauseMenuOnly();
	}

	public virtual void ShowPauseMenuOnly()
	{
		ShowMainMenuPartial();
	}

	public virtual void ShowMainMenuPartial()
	{
		HideMenu();
	}

	public virtual void HideMenu()
	{
		ReturnToPrevious();
	}

	// Secondary confirm: OnSecondaryConfirm, OnSecondaryConfirmClosed, OnPrimaryConfirm,
	// OnConfirmPressed, OnConfirmKeepOpen, OnItemSpectated, SelectEntryAlt,
	// ConfirmCurrentSelection, then the confirm chain.

	public virtual void OnSecondaryConfirm()
	{
		OnSecondaryConfirmClosed();
	}

	public virtual void OnSecondaryConfirmClosed()
	{
		OnPrimaryConfirm();
	}

	public virtual void OnPrimaryConfirm()
	{
		OnConfirmPressed();
	}

	public virtual void OnConfirmPressed()
	{
		OnConfirmKeepOpen();
	}

	public virtual void OnConfirmKeepOpen()
	{
		OnItemSpectated();
	}

	public virtual void OnItemSpectated()
	{
		SelectEntryAlt();
	}

	public virtual void SelectEntryAlt()
	{
		ConfirmCurrentSelection();
	}

	public virtual void ConfirmCurrentSelection()
	{
		OnConfirm();
	}

	// Secondary cancel: OnSecondaryCancel, TryCloseOnCancel, TryCloseMenu, then the back chain.

	public virtual void OnSecondaryCancel()
	{
		TryCloseOnCancel();
	}

	public virtual void TryCloseOnCancel()
	{
		TryCloseMenu();
	}

	public virtual void TryCloseMenu()
	{
		OnBack();
	}

	/// <summary>
	/// The callback of dialogs given none: does nothing.
	/// </summary>
	public virtual void OnDefaultPressed()
	{
	}

	// Online menus

	public virtual void JoinSelectedServer()
	{
		submittedOption = selectedOption;
	}

	public virtual void OnActivate()
	{
		ʿˁʲˁʴʸʿˁˁʹʸ = true;
	}

	public virtual void OnDeactivate()
	{
		ʿˁʲˁʴʸʿˁˁʹʸ = false;
	}

	public virtual void OnMenuFocus()
	{
	}

	// Refreshing

	public virtual void RefreshIfActive()
	{
		RefreshWhenVisible();
	}

	public virtual void RefreshWhenVisible()
	{
		if (isActiveAndEnabled)
		{
			RefreshView();
		}
	}

	// Paging: PreparePaging is the hook; the other names are the same hook.

	public virtual void PreparePaging()
	{
		ClampScrollToZero();
	}

	public virtual void PreparePagingSecond()
	{
	}

	public virtual void PreparePagingFromZero()
	{
	}

	public virtual void PreparePagingFromOne()
	{
	}

	public virtual void ClampScrollToZeroAlt()
	{
	}

	public virtual void ClampScrollToOne()
	{
	}

	public virtual void ClampScrollToOneAlt()
	{
	}

	public virtual void ClampScrollToOneLoop()
	{
	}

	/// <summary>
	/// A list longer than the rows scrolls by the difference; a shorter one leaves the extra rows
	/// blank.
	/// </summary>
	public virtual void ClampScrollToZero()
	{
		int count = (menuStrings == null) ? 0 : menuStrings.Length;
		visibleCount = (textObjects == null) ? count : Mathf.Min(textObjects.Length, count);
		maxScrollOffset = count - visibleCount;
	}

	// Drawing: RefreshView, RefreshItems, ApplyArtistAlbumLabels.

	protected virtual void RefreshView()
	{
		RefreshItems();
	}

	protected virtual void RefreshItems()
	{
		ApplyArtistAlbumLabels();
	}

	/// <summary>
	/// Writes the visible entries into the rows; the cursor row swaps the text and background
	/// colours.
	/// </summary>
	protected virtual void ApplyArtistAlbumLabels()
	{
		if (textObjects == null)
		{
			return;
		}
		for (int i = 0; i < textObjects.Length; i++)
		{
			Image background = (backgroundObjects != null && i < backgroundObjects.Length) ? backgroundObjects[i] : null;
			if (textObjects[i] == null)
			{
				continue;
			}
			if (i >= visibleCount || menuStrings == null || i + scrollOffset >= menuStrings.Length)
			{
				textObjects[i].text = "";
				if (background != null)
				{
					background.enabled = false;
				}
				continue;
			}
			string text = menuStrings[i + scrollOffset];
			textObjects[i].text = (allowMultiLanguage && LocalizationManager.Instance != null) ? LocalizationManager.Instance.GetLanguageText(text) : text;
			bool highlighted = i == highlightedRow;
			textObjects[i].color = highlighted ? highlightColor : defaultColor;
			if (background != null)
			{
				background.enabled = true;
				background.color = highlighted ? defaultColor : highlightColor;
			}
		}
	}
}
