/// <summary>
/// Receives the track's view window from TrackFadeManager: the near and far edges along the
/// track and the two fade distances.
/// </summary>
public interface FadeListener
{
	FadeTarget FadeTarget { get; }

	void SetFade(float near, float far, float fadeDistance, float fadeCloseDistance);
}
