/// <summary>
/// Tick-stamped record whose timeout defaults to 120000 and whose Scale starts at zero.
/// </summary>
public class TimedPacket : Envelope
{
    public uint Timeout;
	public float Scale;

    public TimedPacket(uint tick = 0, uint timeout = 120000): base(tick) { Timeout = timeout; }
}
