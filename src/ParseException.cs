using System;

/// <summary>
/// A chart whose rows are readable but whose content is wrong (for example out of order).
/// </summary>
public class ParseException : Exception
{
	public ParseException(string message) : base(message)
	{
	}
}
