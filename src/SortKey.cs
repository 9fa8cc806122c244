/// <summary>
/// The column a list is sorted by.
/// </summary>
public enum SortKey
{
	None,
	Name,
	Players,
	Spectators,
	GameMode,
	Password,
	Joinable
}
