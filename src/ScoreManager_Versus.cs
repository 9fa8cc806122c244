using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Score keeping of the versus modes other than standard versus: a player who leaves is taken out of
/// the match and their score panel is hidden.
/// </summary>
public class ScoreManager_Versus : MonoBehaviour
{
	[SerializeField]
	private GameObject[] scorePanels = new GameObject[0];

	private readonly List<int> removedPlayers = new List<int>();

	public void RemovePlayer(int playerIndex)
	{
		if (removedPlayers.Contains(playerIndex))
		{
			return;
		}
		removedPlayers.Add(playerIndex);
		if (playerIndex >= 0 && playerIndex < scorePanels.Length && scorePanels[playerIndex])
		{
			scorePanels[playerIndex].SetActive(false);
		}
	}
}
