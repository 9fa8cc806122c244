/*
 * Volume settings menu that maps each row label to a shared volume GameSetting on GlobalVariables
 * and pushes changes to the audio manager. ToggleSettingSelection works as a two-step switch: the
 * first call captures the setting under the cursor and shows its percentage, and the second
 * applies it and clears the selection. The value-change overrides here only redraw the percentage
 * text.
 */
using TMPro;
using UnityEngine;
using StrikeCore;

public class VolumeMenu : BaseSettingMenu
{
	protected override void Awake()
	{
		// Set before base.Awake runs so the base class already sees it during its own Awake.
		this.alreadyRetrievedSettingCache = true;
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Done on every enable, so the header follows the current language each time the menu
		// opens.
		this.pausedText.text = LocalizationManager.Instance.GetLanguageText("VOLUME");
	}

	public override void ToggleSettingSelection()
	{
		// A null name means no row is being edited, so this call enters edit mode instead of
		// applying.
		if (this.selectedSettingName == null)
		{
			this.selectedSettingName = this.CurrentSettingName;
			// A label with no matching case leaves selectedSetting as it was.
			switch (this.selectedSettingName)
			{
			case "Master Volume":
				this.selectedSetting = GlobalVariables.Instance.MasterVolume;
				break;
			case "Sound Effects":
				this.selectedSetting = GlobalVariables.Instance.SoundsVolume;
				break;
			case "Guitar":
				// Instrument indices are not contiguous (0, 1, 2, 3, 6, 11, 12, 13) and must match
				// those in GetSettingByName.
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[0];
				break;
			case "Bass":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[1];
				break;
			case "Rhythm":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[2];
				break;
			case "Vocals":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[3];
				break;
			case "Drums":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[6];
				break;
			case "Keys":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[11];
				break;
			case "Song":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[12];
				break;
			case "Crowd":
				this.selectedSetting = GlobalVariables.Instance.InstrumentVolumes[13];
				break;
			case "Track Mute":
				this.selectedSetting = GlobalVariables.Instance.MuteVolume;
				break;
			case "Drums Freestyle":
				this.selectedSetting = GlobalVariables.Instance.FreestyleDrumsVolume;
				break;
			}
			this.UpdateSettingText();
			return;
		}
		// Second call: apply, then clear both fields so the next call selects a row again before
		// the menu redraws.
		this.ApplySelectedSetting();
		this.selectedSetting = null;
		this.selectedSettingName = null;
		this.RefreshMenu();
	}

	protected override GameSetting GetSettingByName(string input)
	{
		GameSetting setting = null;
		// An unknown name falls through and returns null.
		switch (input)
		{
		case "Master Volume":
			setting = GlobalVariables.Instance.MasterVolume;
			break;
		case "Sound Effects":
			setting = GlobalVariables.Instance.SoundsVolume;
			break;
		case "Guitar":
			setting = GlobalVariables.Instance.InstrumentVolumes[0];
			break;
		case "Bass":
			setting = GlobalVariables.Instance.InstrumentVolumes[1];
			break;
		case "Rhythm":
			setting = GlobalVariables.Instance.InstrumentVolumes[2];
			break;
		case "Vocals":
			setting = GlobalVariables.Instance.InstrumentVolumes[3];
			break;
		case "Drums":
			setting = GlobalVariables.Instance.InstrumentVolumes[6];
			break;
		case "Keys":
			setting = GlobalVariables.Instance.InstrumentVolumes[11];
			break;
		case "Song":
			setting = GlobalVariables.Instance.InstrumentVolumes[12];
			break;
		case "Crowd":
			setting = GlobalVariables.Instance.InstrumentVolumes[13];
			break;
		case "Track Mute":
			setting = GlobalVariables.Instance.MuteVolume;
			break;
		case "Drums Freestyle":
			setting = GlobalVariables.Instance.FreestyleDrumsVolume;
			break;
		}
		return setting;
	}

	protected override void ApplySelectedSetting()
	{
		// The selected setting is not passed in; both calls take only -1.
		BassAudioManager.Instance.SetMasterVolume(-1);
		BassAudioManager.Instance.ApplyVolume(-1);
	}

	protected override void UpdateSettingText()
	{
		// Overwrites the text of the row at selectedIndex, so selectedSetting must be non-null
		// here.
		this.textObjects[this.selectedIndex].text = this.selectedSetting.GetPercentString;
	}

	public override void OnValueDecreased(string input = "")
	{
		this.UpdateSettingText();
	}

	public override void OnValueIncreased(string input = "")
	{
		this.UpdateSettingText();
	}

	public override void OnValueEntered(string input = "")
	{
		this.UpdateSettingText();
	}

	[SerializeField]
	private TextMeshProUGUI pausedText;
}
