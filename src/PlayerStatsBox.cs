using TMPro;
using UnityEngine;

/// <summary>
/// One player's box on the online results: a status line (ready, quit) and the option the player has
/// highlighted.
/// </summary>
public class PlayerStatsBox : MonoBehaviour
{
	public int TestedPlayerNum;

	[SerializeField]
	private TextMeshProUGUI statusText;

	[SerializeField]
	private GameObject[] selectionMarkers = new GameObject[0];

	public void SetStatus(string key)
	{
		statusText.text = LocalizationManager.Instance.GetLanguageText(key);
	}

	public void SetSelection(int selection)
	{
		for (int i = 0; i < selectionMarkers.Length; i++)
		{
			selectionMarkers[i].SetActive(i == selection);
		}
	}
}
