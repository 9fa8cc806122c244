/// <summary>
/// Kind of a beat line on the highway: the first beat of a measure, a counted beat, or an
/// off-beat.
/// </summary>
public enum BeatType
{
	MEASURE,
	BEAT_STRONG,
	BEAT_WEAK
}
