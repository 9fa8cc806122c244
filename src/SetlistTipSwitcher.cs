/*
 * Switches a set of TextMeshPro labels between two lists of localization keys, writing each key's
 * translated text into the label at the same index.
 */
using TMPro;
using UnityEngine;

public class SetlistTipSwitcher : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI[] textObjects;

	[SerializeField]
	private string[] normalTips;

	[SerializeField]
	private string[] setlistTips;

	public void ApplyNormalTipsWrap()
	{
		// Loops by tip count, so textObjects needs at least that many entries; labels past it keep
		// their text.
		for (int i = 0; i < normalTips.Length; i++)
		{
			textObjects[i].text = LocalizationManager.Instance.GetLanguageText(normalTips[i]);
		}
	}

	public void ApplySetlistTips()
	{
		for (int i = 0; i < setlistTips.Length; i++)
		{
			textObjects[i].text = LocalizationManager.Instance.GetLanguageText(setlistTips[i]);
		}
	}
}
