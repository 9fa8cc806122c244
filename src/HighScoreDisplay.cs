using UnityEngine;

/// <summary>
/// The "new high score" notice on the HUD.
/// </summary>
public class HighScoreDisplay : MonoBehaviour
{
	public void SetHidden(bool hidden)
	{
		gameObject.SetActive(!hidden);
	}
}
