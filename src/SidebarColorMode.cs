/// <summary>
/// The tint a track sidebar takes for a gameplay modifier.
/// </summary>
public enum SidebarColorMode
{
	DrunkMode,
	PrecisionMode
}
