using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Builds regular expression pieces.
/// </summary>
public static class PatternBuilder
{
	/// <summary>
	/// A named group matching the literal text of the value, for example (?&lt;type&gt;TS).
	/// </summary>
	public static string NamedLiteral(object literal, string group)
	{
		return "(?<" + group + ">" + Regex.Escape(System.Convert.ToString(literal, CultureInfo.InvariantCulture)) + ")";
	}
}
