using StrikeCore;
using UnityEngine;

/// <summary>
/// Online handler for the main online menu; only Exit is handled, and every frame goes to the lobby
/// song sync.
/// </summary>
public class OnlineMenuScreen : OnlineSettingsBase
{
	public override void OnMenuEvent(MenuEventArgs args)
	{
	}

	public override void OnUpdate()
	{
		OnlineLobby.Instance.SongAvailability.ContinueSync();
	}

	public override bool HandleMenuAction(MenuAction action)
	{
		if (action != MenuAction.Exit)
		{
			return false;
		}
		// Throws if no OnlineMenu exists in the scene.
		UnityEngine.Object.FindObjectOfType<OnlineMenu>().GoBack();
		return true;
	}

	public override void OnPlayerDisconnected(int playerIndex)
	{
		// Clears the leaving player's profile slot.
		PlayerProfileMenu.AssignProfile(playerIndex, string.Empty);
	}

	protected override void RegisterHandlers()
	{
	}

	public override void ShowHostMenu()
	{
		UnityEngine.Object.FindObjectOfType<OnlineMenu>().ShowHostMenu();
	}

	public override void Initialize()
	{
	}
}
