/// <summary>
/// Which fade listeners a TrackFadeManager push reaches. All is the default value 0 and reaches
/// every listener.
/// </summary>
public enum FadeTarget
{
	All = 0,
	Notes,
	Highway
}
