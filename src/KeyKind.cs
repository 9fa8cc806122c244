/// <summary>
/// The kind of value a RouteNode keeps under a key.
/// </summary>
public enum KeyKind
{
	Text
}
