/// <summary>
/// A time signature change; Scale holds its start in seconds.
/// </summary>
public class TimeSignatureEvent : Envelope
{
	public uint Numerator;

	public uint Denominator;

	public float Scale;

	public TimeSignatureEvent(uint tick, uint numerator, uint denominator) : base(tick)
	{
		Numerator = numerator;
		Denominator = denominator;
	}
}
