/*
 * Each frame, this sums the score, bonus and combo of every active player, shows the total and the
 * combo in sprite fonts, feeds the score to the star progress bar, and slides a combo indicator
 * between two heights. Start keeps the component disabled until the game manager has players, so
 * Update never runs without them. A high-score banner is shown once per session. Three public
 * methods subtract a player's penalty points from the star bar.
 */
using System.Collections;
using StrikeCore;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
	/// <summary>
	/// -1 until the first combo change; 1 moves the indicator up, 2 moves it down, and any other
	/// value leaves it where it is.
	/// </summary>
	private int indicatorState = -1;
	
	private float indicatorSpeed = 0.30f;
	
	private float indicatorMaxY = 0.36f;
	
	private float indicatorMinY = 0.28f;
	
	public Transform Indicator;


	[SerializeField] private HighScoreDisplay highScoreDisplay;

	private bool hasActivePlayer;

	private BasePlayer[] players;

	private int score;

	private int bonusScore;

	private int combo;

	private int highScore;

	private int totalScore;

	private int lastCombo;

	private Vector3 indicatorPosition;

	private bool highScoreShown;

	private IEnumerator highScoreRoutine;

	private YieldInstruction highScoreDelay = new WaitForSeconds(3.5f);

	public SpriteFont ScoreFont;

	public SpriteFont TotalFont;

	public StarProgress StarProgressBar;

	public void DeductPlayerScore(int playerIndex)
	{
		StarProgressBar.AddPoints(-players[playerIndex].GetPenaltyPoints());
	}

	private void UpdateTotals()
	{
		combo = 0;
		score = 0;
		bonusScore = 0;
		for (int i = 0; i < players.Length; i++)
		{
			BasePlayer basePlayer = players[i];
			// Null slots and inactive profiles add nothing to the totals.
			if (!(basePlayer == null) && basePlayer.Profile.IsActive)
			{
				score += basePlayer.Score;
				bonusScore += basePlayer.BonusScore;
				combo += basePlayer.Combo;
			}
		}
		totalScore = score + bonusScore;
		TotalFont.UpdateToValue(totalScore);
	}

	public void DeductPlayerScoreSilently(int playerIndex)
	{
		StarProgressBar.AddPoints(-players[playerIndex].GetPenaltyPoints());
	}

	private IEnumerator ShowHighScoreRoutine()
	{
		highScoreDisplay.SetHidden(false);
		yield return highScoreDelay;
		highScoreDisplay.SetHidden(true);
	}

	private IEnumerator Start()
	{
		if (GlobalVariables.Instance.Mode == GameMode.Story && !GlobalVariables.Instance.ShowImageBackgrounds)
		{
			enabled = false;
			yield break;
		}
		// Disabling before the wait stops Update from reading the players array while it is still
		// null.
		enabled = false;
		GameManager gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
		// The enumerator is created only once, so the banner routine can run one time at most.
		highScoreRoutine = ShowHighScoreRoutine();
		highScoreDisplay.SetHidden(true);
		while (gameManager.players == null || gameManager.players.Length == 0)
		{
			yield return null;
		}
		players = gameManager.players;
		highScore = GlobalVariables.Instance.CurrentSong.scores.GetScore(GlobalVariables.Instance.GetPrimaryInstrument()).Score;
		hasActivePlayer = GlobalVariables.Instance.HasActivePlayer();
		enabled = true;
		yield break;
	}

	/// <summary>
	/// Returns true when indicatorPosition should be written back. An overshoot past a limit is
	/// clamped on the next frame; exactly at the limit it returns false. At 0.30 per second and 60
	/// fps, each step is 0.005, so 0.28 to 0.36 takes about 16 frames.
	/// </summary>
	private bool MoveIndicator(int indicatorState)
	{
		indicatorPosition = Indicator.localPosition;
		if (indicatorState == 1)
		{
			if (indicatorPosition.y >= indicatorMaxY)
			{
				if (indicatorPosition.y > indicatorMaxY)
				{
					indicatorPosition.y = indicatorMaxY;
					return true;
				}
				return false;
			}
			indicatorPosition.y += indicatorSpeed * Time.deltaTime;
		}
		if (indicatorState == 2)
		{
			if (indicatorPosition.y <= indicatorMinY)
			{
				if (indicatorPosition.y < indicatorMinY)
				{
					indicatorPosition.y = indicatorMinY;
					return true;
				}
				return false;
			}
			indicatorPosition.y -= indicatorSpeed * Time.deltaTime;
		}
		return true;
	}

	private void Update()
	{
		UpdateTotals();
		UpdateComboIndicator();
		if (!GlobalVariables.Instance.ShowImageBackgrounds)
		{
			// Uses score alone, without the bonus.
			StarProgressBar.SetProgress(score);
			// Needs a stored high score, no active player, Quickplay mode and a total above the
			// stored score.
			if (highScore != 0 && !hasActivePlayer && GlobalVariables.Instance.Mode == GameMode.Quickplay && totalScore > highScore && !highScoreShown)
			{
				highScoreShown = true;
				StartCoroutine(highScoreRoutine);
			}
		}
	}

	private void UpdateComboIndicator()
	{
		if (lastCombo != combo)
		{
			// Combo is summed across players, so two players at 15 each also move the indicator
			// down.
			if (combo >= 30)
			{
				indicatorState = 2;
			}
			else if (combo < 30)
			{
				indicatorState = 1;
			}
		}
		lastCombo = combo;
		ScoreFont.UpdateToValue(combo);
		if (MoveIndicator(indicatorState))
		{
			Indicator.localPosition = indicatorPosition;
		}
	}

	public void ApplyPlayerPenalty(int playerIndex)
	{
		StarProgressBar.AddPoints(-players[playerIndex].GetPenaltyPoints());
	}
}
