using System.Text.RegularExpressions;

public static class StringUtils
{
	private static readonly Regex Tags = new Regex("<[^<>]*>");

	/// <summary>
	/// Removes rich-text tags such as &lt;b&gt; or &lt;color=#FF0000&gt;; with trim, the surrounding blanks too.
	/// </summary>
	public static string StripTags(string text, bool trim)
	{
		string stripped = Tags.Replace(text ?? "", "");
		return trim ? stripped.Trim() : stripped;
	}
}
