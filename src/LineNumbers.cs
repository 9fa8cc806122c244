/// <summary>
/// Line numbers of text offsets, for error messages.
/// </summary>
public static class LineNumbers
{
	/// <summary>
	/// The 1-based line the offset lies on.
	/// </summary>
	public static int GetLineNumber(string text, int offset)
	{
		int line = 1;
		int end = offset < text.Length ? offset : text.Length;
		for (int i = 0; i < end; i++)
		{
			if (text[i] == '\n')
			{
				line++;
			}
		}
		return line;
	}
}
