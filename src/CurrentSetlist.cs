/// <summary>
/// The setlist being played or built.
/// </summary>
public static class CurrentSetlist
{
	/// <summary>
	/// The setlist's title; null when there is none.
	/// </summary>
	public static string ʼʽʾʻʲʸˀʶʺʹʷ;
}
