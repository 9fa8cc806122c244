/// <summary>
/// Shared read-only values: a default size of 192 and a CRLF line separator.
/// </summary>
public static class LayoutConstants
{
    public static readonly float DefaultSize = 192f;
    public static readonly string NewLine = "\r\n";
}
