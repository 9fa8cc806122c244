/// <summary>
/// The menus of an online session and the actions the server asks the current menu to take.
/// </summary>
public enum MenuAction : byte
{
	OnlineMenu,
	SongSelect,
	PlayerSelection,
	Gameplay,
	Results,
	Exit,
	Play,
	EndSong,
	NextSong,
	RetryCancel,
	Back,
	EndShow,
	ExitLobby,
	SoloCounter
}
