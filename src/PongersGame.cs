/*
 * Runs a Pong match: on start a coroutine waits three seconds, spins and shrinks an intro object
 * for two seconds, then spawns the first ball. Each AddPoint call updates one score and either
 * spawns another ball or ends the match by destroying balls, showing the game-over panel and
 * loading the main menu after three seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections.Generic;

public class PongersGame : MonoBehaviour
{
	public GameObject BallPrefab;

	public TextMeshProUGUI LeftScoreText;

	public TextMeshProUGUI RightScoreText;

	public TextMeshProUGUI StatusText;

	public int PointsToWin;

	private int leftScore = 0;

	private int rightScore = 0;

	public int MaxBalls;

	private int ballCount = 0;

	public GameObject SpinEffectObject;

	public GameObject GameOverPanel;

	private List<GameObject> balls = new List<GameObject>(100);

	public void AddPoint(bool leftScored)
	{
		if (leftScored)
		{
			leftScore = Mathf.Clamp(leftScore + 1, 0, PointsToWin);
			LeftScoreText.text = leftScore.ToString();
		}
		else
		{
			rightScore = Mathf.Clamp(rightScore + 1, 0, PointsToWin);
			RightScoreText.text = rightScore.ToString();
		}
		bool matchOver = false;
		// Left is checked first, so it wins if both sides reach PointsToWin.
		if (leftScore >= PointsToWin)
		{
			matchOver = true;
			StatusText.text = "You're\nWinner !";
		}
		else if (rightScore >= PointsToWin)
		{
			matchOver = true;
			StatusText.text = "You're\nLoser !";
		}
		if (matchOver)
		{
			StartCoroutine(ExitToMenuRoutine());
		}
		else
		{
			SpawnBall();
		}
	}

	private IEnumerator ExitToMenuRoutine()
	{
		DestroyBalls();
		GameOverPanel.SetActive(value: true);
		yield return new WaitForSeconds(3f);
		SceneManager.LoadScene("Main Menu");
	}

	private void SpawnBall()
	{
		// ballCount is never lowered, so MaxBalls caps spawns over the whole match; with MaxBalls
		// 3, the intro and the first two points spawn balls and later points spawn none.
		if (ballCount >= MaxBalls)
		{
			return;
		}
		balls.Add(UnityEngine.Object.Instantiate(BallPrefab));
		balls[ballCount++].GetComponent<Ball>().Game = this;
	}

	private void Start()
	{
		StartCoroutine(SpinShrinkRoutine());
		// The clock's tick count, cut to int, gives each run a different random sequence.
		UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
	}

	private void DestroyBalls()
	{
		for (int index = 0; index < balls.Count; index++)
		{
			UnityEngine.Object.Destroy(balls[index]);
		}
		balls.Clear();
	}

	private IEnumerator SpinShrinkRoutine()
	{
		float elapsed = 0f;
		SpinEffectObject.SetActive(value: true);
		yield return new WaitForSeconds(3f);
		while (elapsed < 2f)
		{
			// The step grows with elapsed, so the spin speeds up every frame.
			SpinEffectObject.transform.Rotate(Vector3.forward, elapsed * 1.5f * 360f);
			// Scale falls linearly from 1 toward 0, e.g. 0.5 at elapsed 1.
			SpinEffectObject.transform.localScale = new Vector2(1f - elapsed / 2f, 1f - elapsed / 2f);
			elapsed += Time.deltaTime;
			yield return null;
		}
		SpinEffectObject.SetActive(value: false);
		SpawnBall();
	}
}
