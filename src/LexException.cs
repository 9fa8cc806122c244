/// <summary>
/// Chart text that does not have the expected form. It is a kind of ParseException, so a reader
/// that skips unreadable parts (such as an unknown track name) catches both.
/// </summary>
public class LexException : ParseException
{
	public LexException() : base("Unexpected token in chart")
	{
	}

	public LexException(string message) : base(message)
	{
	}
}
