/// <summary>
/// Parameters of the BASS_FX pitch-shift effect. PitchShift is the pitch ratio (1 leaves the pitch alone), FftSize
/// the window in samples, Oversampling the overlap factor and Channel the channels it acts on.
/// </summary>
public class FftParameters
{
	public float PitchShift = 1f;

	public int FftSize = 2048;

	public int Oversampling = 8;

	public StereoPan Channel = StereoPan.All;

	/// <summary>
	/// The natives take a copy, so later changes to this object reach the effect only through another
	/// FXSetParameters call.
	/// </summary>
	public static explicit operator FxParameterHandle(FftParameters parameters)
	{
		return new FxParameterHandle(parameters.MemberwiseClone());
	}
}
