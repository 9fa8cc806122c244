using TMPro;
using UnityEngine;

public class InGameSettingsMenu : BaseMenu
{
	public PauseMenu PausePanel;

	public VolumeMenu VolumePanel;

	public CalibrationMenu CalibrationPanel;

	[SerializeField]
	private TextMeshProUGUI pausedText;

	public override void SelectVolumeOrCalibration()
	{
		// Reads the inherited ʲʿʿʾʽʸʾˀʳʳˀ value: "Volume" swaps this panel for VolumePanel,
		// "Calibration" for CalibrationPanel, and any other value leaves every panel as it is.
		string option = ʲʿʿʾʽʸʾˀʳʳˀ;
		if (!(option == "Volume"))
		{
			if (!(option == "Calibration"))
			{
				return;
			}
		}
		else
		{
			base.gameObject.SetActive(value: false);
			VolumePanel.gameObject.SetActive(value: true);
			return;
		}
		base.gameObject.SetActive(value: false);
		CalibrationPanel.gameObject.SetActive(value: true);
	}

	private void OnEnable()
	{
		base.OnEnable();
		// The heading text is looked up again on each enable rather than once.
		pausedText.text = LocalizationManager.Instance.GetLanguageText("OPTIONS");
	}

	public override void ShowPauseMenuOnly()
	{
		// A save is started before this panel is swapped back for the pause panel.
		GlobalVariables.Instance.StartSaveSequence();
		PausePanel.gameObject.SetActive(value: true);
		base.gameObject.SetActive(value: false);
	}
}
