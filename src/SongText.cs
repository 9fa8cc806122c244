/// <summary>
/// A text field of a song's metadata as song.ini gives it (it may hold rich-text tags).
/// </summary>
public struct SongText
{
	public string Value;

	public SongText(string value)
	{
		Value = value ?? string.Empty;
	}

	public string Text => Value;

	public string ˁʴʿˁʾʹʶʷʵʷʵ => Value;

	public override string ToString()
	{
		return Value;
	}
}
