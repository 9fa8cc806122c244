/// <summary>
/// One player's result for a song: score, best streak, notes hit, star power and the share of notes hit in each section.
/// </summary>
public class PlayerStats
{
	public int score;

	public int combo;

	public int notesHit;

	public int totalNotes;

	public int overhits;

	public int starPowersHit;

	public int totalStarPowers;

	public int chartBaseScore;

	public int soloScore;

	public int stars;

	public bool versusWinner;

	/// <summary>
	/// Notes hit and notes in each section of the song, in section order.
	/// </summary>
	public int[] sectionHits = new int[0];

	public int[] sectionNotes = new int[0];

	/// <summary>
	/// Every note hit and no streak broken by an overhit.
	/// </summary>
	public bool IsFC => totalNotes > 0 && notesHit == totalNotes && overhits == 0;

	/// <summary>
	/// Notes hit in whole percent, rounded down.
	/// </summary>
	public int Accuracy => totalNotes == 0 ? 0 : notesHit * 100 / totalNotes;

	/// <summary>
	/// The score with the solo bonus.
	/// </summary>
	public int TotalScore => score + soloScore;
}
