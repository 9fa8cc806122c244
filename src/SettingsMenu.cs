/*
 * Runs a tabbed settings screen with four sub-menus. Update watches currentOption, and when it
 * changes it hides every sub-menu and shows the hovered one as a preview marked with
 * selectedSprite. Submitting through ApplyGeneralSelection enables that sub-menu, gives its tab
 * defaultSprite and disables this menu. Credits and Back call StartSaveSequence before loading the
 * Credits scene or returning to mainMenu. OnEnable and Awake clear descriptions and cursors so
 * each opening starts fresh.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsMenu : BaseMenu
{
	protected override void OnEnable()
	{
		// Clearing lastOption makes the next Update see the current option as changed, so the
		// hovered tab's preview is shown again after re-enabling.
		this.lastOption = string.Empty;
		(this.generalMenu as GeneralSettingsMenu).SetDescription("");
		(this.audioMenu as AudioSettingsMenu).SetDescription("");
		(this.videoMenu as VideoSettingsMenu).SetDescription("");
		(this.gameplayMenu as GameplaySettingsMenu).SetDescription("");
		this.generalMenu.ResetCursor();
		this.audioMenu.ResetCursor();
		this.videoMenu.ResetCursor();
		this.gameplayMenu.ResetCursor();
		base.OnEnable();
		// Closes everything, and the following Update reopens only the hovered preview.
		this.HideSubMenus();
	}

	/// <summary>
	/// The video menu is initialized once here, before the same reset OnEnable performs.
	/// </summary>
	private void Awake()
	{
		(this.videoMenu as VideoSettingsMenu).Initialize();
		(this.generalMenu as GeneralSettingsMenu).SetDescription("");
		(this.audioMenu as AudioSettingsMenu).SetDescription("");
		(this.videoMenu as VideoSettingsMenu).SetDescription("");
		(this.gameplayMenu as GameplaySettingsMenu).SetDescription("");
		this.generalMenu.ResetCursor();
		this.audioMenu.ResetCursor();
		this.videoMenu.ResetCursor();
		this.gameplayMenu.ResetCursor();
	}

	private void HideSubMenus()
	{
		this.generalMenu.gameObject.SetActive(false);
		this.audioMenu.gameObject.SetActive(false);
		this.videoMenu.gameObject.SetActive(false);
		this.gameplayMenu.gameObject.SetActive(false);
		// Deactivating the objects alone is not enough. A preview shown by Update is active but
		// keeps its component disabled, so it only accepts input once submitted.
		this.generalMenu.enabled = false;
		this.audioMenu.enabled = false;
		this.videoMenu.enabled = false;
		this.gameplayMenu.enabled = false;
	}

	protected override void Update()
	{
		if (this.lastOption != this.currentOption)
		{
			this.lastOption = this.currentOption;
			// Hiding all panels first guarantees that at most one preview is visible.
			this.HideSubMenus();
			switch (this.currentOption)
			{
			case "General":
				// Clearing the submission on every hover change lets the next submit pass the null
				// guard in ApplyGeneralSelection.
				this.submittedOption = null;
				this.generalMenu.gameObject.SetActive(true);
				(this.generalMenu as GeneralSettingsMenu).tabImage.sprite = this.selectedSprite;
				break;
			case "Audio":
				this.submittedOption = null;
				this.audioMenu.gameObject.SetActive(true);
				(this.audioMenu as AudioSettingsMenu).tabImage.sprite = this.selectedSprite;
				break;
			case "Video":
				this.submittedOption = null;
				this.videoMenu.gameObject.SetActive(true);
				(this.videoMenu as VideoSettingsMenu).tabImage.sprite = this.selectedSprite;
				break;
			case "Gameplay":
				this.submittedOption = null;
				this.gameplayMenu.gameObject.SetActive(true);
				(this.gameplayMenu as GameplaySettingsMenu).tabImage.sprite = this.selectedSprite;
				break;
			case "Back":
				this.submittedOption = null;
				break;
			}
		}
		base.Update();
	}

	public override void ShowMainMenuPartial()
	{
		this.SetInputState(true, false);
		this.mainMenu.SetActive(true);
		this.ClearSubmission();
		GlobalVariables.Instance.StartSaveSequence();
		base.ShowMainMenuPartial();
	}

	public void NavigateBack()
	{
		this.ReturnToPrevious();
	}

	public override void ApplyGeneralSelection()
	{
		// Only one submission is processed until submittedOption is cleared again.
		if (this.submittedOption == null)
		{
			this.submittedOption = this.currentOption;
			switch (this.submittedOption)
			{
			case "General":
				this.submittedOption = null;
				this.generalMenu.gameObject.SetActive(true);
				this.generalMenu.enabled = true;
				(this.generalMenu as GeneralSettingsMenu).tabImage.sprite = this.defaultSprite;
				// Disabling this component stops its Update and input handling, leaving the opened
				// sub-menu in control.
				base.enabled = false;
				break;
			case "Audio":
				this.submittedOption = null;
				this.audioMenu.gameObject.SetActive(true);
				this.audioMenu.enabled = true;
				(this.audioMenu as AudioSettingsMenu).tabImage.sprite = this.defaultSprite;
				base.enabled = false;
				break;
			case "Video":
				this.submittedOption = null;
				this.videoMenu.gameObject.SetActive(true);
				this.videoMenu.enabled = true;
				(this.videoMenu as VideoSettingsMenu).tabImage.sprite = this.defaultSprite;
				base.enabled = false;
				break;
			case "Gameplay":
				this.submittedOption = null;
				this.gameplayMenu.gameObject.SetActive(true);
				this.gameplayMenu.enabled = true;
				(this.gameplayMenu as GameplaySettingsMenu).tabImage.sprite = this.defaultSprite;
				base.enabled = false;
				break;
			// Credits leaves submittedOption set, so further submits are ignored while the scene
			// loads.
			case "Credits":
				GlobalVariables.Instance.StartSaveSequence();
				SceneManager.LoadScene("Credits");
				break;
			case "Back":
				this.submittedOption = null;
				this.mainMenu.SetActive(true);
				GlobalVariables.Instance.StartSaveSequence();
				base.gameObject.SetActive(false);
				break;
			}
		}
	}

	[SerializeField]
	private GameObject mainMenu;

	[SerializeField]
	private BaseMenu generalMenu;

	[SerializeField]
	private BaseMenu audioMenu;

	[SerializeField]
	private BaseMenu videoMenu;

	[SerializeField]
	private BaseMenu gameplayMenu;

	public Sprite selectedSprite;

	public Sprite defaultSprite;

	/// <summary>
	/// Holds the option handled in the previous Update, so panels are swapped only when the hover
	/// changes.
	/// </summary>
	private string lastOption = string.Empty;
}
