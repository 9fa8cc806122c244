using UnityEngine;

/// <summary>
/// The song clock the highway reads: the Gameplay scene's song time and pause state, and the dispatcher that carries
/// hit and sustain events to the note visuals.
/// </summary>
public static class Clock
{
	public static readonly NoteDispatcher NoteDispatcher = new NoteDispatcher();

	private static GameManager gameManager;

	private static GameManager Game
	{
		get
		{
			if (gameManager == null)
			{
				GameObject manager = GameObject.Find("Game Manager");
				gameManager = manager != null ? manager.GetComponent<GameManager>() : null;
			}
			return gameManager;
		}
	}

	/// <summary>
	/// Song seconds at which input is judged this frame; 0 outside the Gameplay scene.
	/// </summary>
	public static double CurrentTime => Game != null ? Game.songTime : 0.0;

	public static bool IsPaused => Game == null || Game.isPaused;
}
