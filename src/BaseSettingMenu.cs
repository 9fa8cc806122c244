using System.Collections.Generic;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list of settings: confirm selects the setting under the cursor and shows its value, up and
/// down then change it, and a second confirm (or back) applies it and shows the labels again.
/// </summary>
public class BaseSettingMenu : BaseMenu
{
	/// <summary>
	/// The tab of this page in the settings hub.
	/// </summary>
	public Image tabImage;

	[SerializeField]
	private TextMeshProUGUI descriptionText;

	protected bool alreadyRetrievedSettingCache;

	protected string selectedSettingName;

	protected GameSetting selectedSetting;

	protected string CurrentSettingName => selectedOption;

	/// <summary>
	/// The page's labels, where the page lists them.
	/// </summary>
	protected virtual string[] SettingNames => menuStrings;

	/// <summary>
	/// The page's labels are set; unless a subclass already did so, they are checked once against GetSettingByName and
	/// those with no setting are dropped.
	/// </summary>
	protected override void Awake()
	{
		menuStrings = SettingNames;
		base.Awake();
		if (!alreadyRetrievedSettingCache && menuStrings != null && GlobalVariables.Instance != null)
		{
			List<string> names = new List<string>();
			foreach (string name in menuStrings)
			{
				if (GetSettingByName(name) != null)
				{
					names.Add(name);
				}
			}
			menuStrings = names.ToArray();
			alreadyRetrievedSettingCache = true;
		}
	}

	public void SetDescription(string text)
	{
		if (descriptionText != null)
		{
			descriptionText.text = text;
		}
	}

	public void RefreshMenu()
	{
		CreateMenuItems();
		UpdateSelection();
	}

	public override void OnConfirm()
	{
		ToggleSettingSelection();
	}

	public override void OnBack()
	{
		if (selectedSettingName != null)
		{
			ToggleSettingSelection();
			return;
		}
		base.OnBack();
	}

	public override void OnIncrement()
	{
		if (selectedSetting == null)
		{
			base.OnIncrement();
			return;
		}
		((NumericGameSetting<int>)selectedSetting).Increment();
		OnValueIncreased(selectedSettingName);
	}

	public override void OnDecrementRepeat()
	{
		if (selectedSetting == null)
		{
			base.OnDecrementRepeat();
			return;
		}
		((NumericGameSetting<int>)selectedSetting).Decrement();
		OnValueDecreased(selectedSettingName);
	}

	public virtual void ToggleSettingSelection()
	{
		if (selectedSettingName == null)
		{
			selectedSetting = GetSettingByName(CurrentSettingName);
			if (selectedSetting != null)
			{
				selectedSettingName = CurrentSettingName;
				UpdateSettingText();
			}
			return;
		}
		ApplySelectedSetting();
		selectedSetting = null;
		selectedSettingName = null;
		RefreshMenu();
	}

	protected virtual GameSetting GetSettingByName(string input)
	{
		return null;
	}

	/// <summary>
	/// The value already sits in the setting; pages whose settings act at once override this.
	/// </summary>
	protected virtual void ApplySelectedSetting()
	{
	}

	protected virtual void UpdateSettingText()
	{
		if (selectedSetting != null && textObjects != null && highlightedRow < textObjects.Length)
		{
			textObjects[highlightedRow].text = "<" + ValueText(selectedSetting) + ">";
		}
	}

	/// <summary>
	/// The language by its name, a switch (0 to 1) as Off/On, any other setting as its number.
	/// </summary>
	private static string ValueText(GameSetting setting)
	{
		GlobalVariables globals = GlobalVariables.Instance;
		if (setting == globals.Language)
		{
			return globals.LanguageNames[setting.CurrentValue];
		}
		if (setting.MinValue == 0 && setting.MaxValue == 1)
		{
			return LocalizationManager.Instance.GetLanguageText(setting.GetBoolValue ? "On" : "Off");
		}
		return setting.CurrentValue.ToString();
	}

	public virtual void OnValueDecreased(string input = "")
	{
		UpdateSettingText();
	}

	public virtual void OnValueIncreased(string input = "")
	{
		UpdateSettingText();
	}

	public virtual void OnValueEntered(string input = "")
	{
	}
}
