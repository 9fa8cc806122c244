/// <summary>
/// The steps of the calibration scene, in order: the intro screen, the audio tap-along, its result, the video
/// tap-along, its result.
/// </summary>
public enum CalibrationPhase
{
	Intro,
	Audio,
	AudioFinished,
	Video,
	VideoFinished,
}
