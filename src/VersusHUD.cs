/*
 * Turns a needle image by an angle proportional to the life gap between two players. Awake
 * disables the object unless the game is in single mode without image backgrounds and uses chart
 * index 2. The Start coroutine waits until the game manager has players and then collects them.
 * FixedUpdate skips the needle until _players is filled.
 */
using System.Collections;
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;

public class VersusHUD : MonoBehaviour
{
	private BasePlayer[] _players;

	public int DistanceRange = 20000;

	public Image needleImage;

	public float RotationScale;

	private Vector3 _differenceAngleWork;

	private IEnumerator Start()
	{
		var gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
		while (gameManager.players == null || gameManager.players.Length == 0)
		{
			yield return null;
		}
		_players = new BasePlayer[2];
		int j = 0;
		// Non-null players are packed in order, so gaps in the manager's array are skipped.
		for (int i = 0; i < gameManager.players.Length; i++)
		{
			if (gameManager.players[i] != null)
			{
				_players[j++] = gameManager.players[i];
			}
		}
	}

	private void Awake()
	{
		if (GlobalVariables.Instance.Mode != GameMode.Single || GlobalVariables.Instance.ShowImageBackgrounds || GlobalVariables.Instance.ChartIndex != 2)
		{
			base.gameObject.SetActive(value: false);
		}
	}

	private void FixedUpdate()
	{
		if (_players == null)
		{
			return;
		}
		// For example, lives of 15000 and 5000 with a range of 20000 give 0.5, so the angle is
		// half of RotationScale. Any gap of 20000 or more clamps to 1.
		float lifeGapFraction = Mathf.Clamp(Mathf.Abs(_players[0].Life - _players[1].Life) / (float)DistanceRange, 0f, 1f);
		_differenceAngleWork.z = RotationScale * lifeGapFraction;
		// The angle is positive when player 0 has more life, negative when player 1 has more, and
		// zero when they are equal.
		if (_players[1].Life > _players[0].Life)
		{
			_differenceAngleWork.z *= -1f;
		}
		needleImage.transform.rotation = Quaternion.Euler(0f, 0f, _differenceAngleWork.z);
	}
}
