/*
 * Holds the one instance that the rest of the game reaches through Instance once Initialize has
 * run, and sets the presence text. In the menus it shows only whether CHNetManager reports a
 * connection; during play it shows the song as artist and title, plus a state.
 */
using UnityEngine;

/// <summary>
/// Tells the Discord presence service what the player is doing.
/// </summary>
public class DiscordController : MonoBehaviour
{
	public static DiscordController Instance;

	public void Initialize()
	{
		Instance = this;
		UpdateActivity();
	}

	public void UpdateActivity()
	{
		DiscordPresence.Set(CHNetManager.Instance != null && CHNetManager.Instance.IsConnected ? "Online lobby" : "In the menus", "");
	}

	public void SetGameplayPresence(bool practice, bool multiplayer, SongEntry song, PlayerSlot slot)
	{
		// Practice is checked first, then multiplayer. slot is only dereferenced in the solo case,
		// because the conditional operator evaluates only the branch it chooses.
		string state = practice ? "Practicing" : multiplayer ? "Playing with others" : "Playing " + PlayerSelectionMenu.GetInstrumentName(slot.Entity.instrument);
		DiscordPresence.Set(song.Artist.Value + " - " + song.Name.Value, state);
	}
}
