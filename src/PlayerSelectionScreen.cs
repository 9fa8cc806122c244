/*
 * Keeps player selection menus in sync over the network. Initialize caches every
 * PlayerSelectionMenu in the scene, and incoming selection packets and remote menu events are
 * forwarded to each cached menu whose PlayerIndex matches. Play and Exit go to the
 * PlayerSelectionCanvas, and a disconnect clears that player's profile.
 */
using System;
using StrikeCore;

internal class PlayerSelectionScreen : OnlineSettingsBase
{
	private PlayerSelectionMenu[] selectionMenus;

	private PlayerSelectionPacket selectionPacket = new PlayerSelectionPacket();

	protected override void RegisterHandlers()
	{
		NetworkHub.RegisterHandler(NetMessageType.PlayerSelection, new PacketHandler(OnPlayerSelectionReceived));
	}

	public override void ShowHostMenu()
	{
	}

	private void OnPlayerSelectionReceived()
	{
		GetReader().Read<PlayerSelectionPacket>(selectionPacket);
		// selectionMenus is only filled by Initialize, so this loop relies on it having run; a
		// PeerIndex that no menu has is ignored.
		foreach (PlayerSelectionMenu playerSelectionMenu in selectionMenus)
		{
			if (playerSelectionMenu.PlayerIndex == selectionPacket.PeerIndex)
			{
				playerSelectionMenu.ApplySelection(selectionPacket.Selection);
			}
		}
	}

	public override void Initialize()
	{
		selectionMenus = UnityEngine.Object.FindObjectsOfType<PlayerSelectionMenu>();
	}

	public override bool HandleMenuAction(MenuAction action)
	{
		if (action == MenuAction.Play)
		{
			UnityEngine.Object.FindObjectOfType<PlayerSelectionCanvas>().StartGameplay();
			return true;
		}
		if (action == MenuAction.Exit)
		{
			UnityEngine.Object.FindObjectOfType<PlayerSelectionCanvas>().SongMenu();
			return true;
		}
		return false;
	}

	public override void OnMenuEvent(MenuEventArgs args)
	{
		// Menu events reach only the cached menus whose PlayerIndex matches the event's player.
		foreach (PlayerSelectionMenu playerSelectionMenu in selectionMenus)
		{
			if (playerSelectionMenu.PlayerIndex == args.PlayerIndex)
			{
				playerSelectionMenu.OnRemoteMenuEvent();
			}
		}
	}

	public override void OnUpdate()
	{
	}

	public override void OnPlayerDisconnected(int playerIndex)
	{
		PlayerProfileMenu.AssignProfile(playerIndex, string.Empty);
	}
}
