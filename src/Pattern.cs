/// <summary>
/// One segment of a RoutePath: a name or another key. Segments with equal payloads are equal.
/// </summary>
public struct Pattern
{
	public object obj;

	public static Pattern FromString(string text)
	{
		return new Pattern { obj = text };
	}

	public override string ToString()
	{
		return obj?.ToString() ?? "";
	}

	public override bool Equals(object other)
	{
		return other is Pattern pattern && Equals(obj, pattern.obj);
	}

	public override int GetHashCode()
	{
		return obj?.GetHashCode() ?? 0;
	}
}
