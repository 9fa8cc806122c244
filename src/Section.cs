/// <summary>
/// A named part of the song ("section X" in the events track).
/// </summary>
public class Section : Envelope
{
	public string SectionName;

	public Section(string name, uint tick) : base(tick)
	{
		SectionName = name;
	}

	public string EventName => SectionName;
}
