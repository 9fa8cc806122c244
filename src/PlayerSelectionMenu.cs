using StrikeCore;
using TMPro;
using UnityEngine;

/// <summary>
/// One seat of the player selection screen: confirm readies the seat's player, back unreadies
/// (or, when not ready, returns to the song list), and the secondary confirm opens the seat's
/// profile menu.
/// </summary>
public class PlayerSelectionMenu : MonoBehaviour
{
	public int PlayerIndex;

	public bool IsReady;

	[SerializeField]
	private TextMeshProUGUI statusText;

	[SerializeField]
	private PlayerProfileMenu profileMenu;

	private int enabledFrame = -1;

	private void OnEnable()
	{
		IsReady = false;
		enabledFrame = Time.frameCount;
		RefreshStatus();
	}

	private void Update()
	{
		PlayerSlot slot = GlobalVariables.Instance.Players[PlayerIndex];
		if (slot == null || slot.RewiredPlayer == null || Time.frameCount == enabledFrame)
		{
			return;
		}
		// While the profile menu is open, it has this player's input.
		if (profileMenu != null && profileMenu.IsOpen && !profileMenu.IsFinished)
		{
			return;
		}
		// Online, a press only tells the server; its echo of the menu event flips the seat on every client.
		bool online = CHNetManager.Instance != null && CHNetManager.Instance.IsConnected;
		if (slot.RewiredPlayer.GetButtonDown(0))
		{
			if (!online)
			{
				ApplySelection(1);
			}
			else if (!IsReady)
			{
				OnlineLobby.Instance.SendMenuEvent();
			}
		}
		else if (slot.RewiredPlayer.GetButtonDown(1))
		{
			if (IsReady && online)
			{
				OnlineLobby.Instance.SendMenuEvent();
			}
			else if (IsReady)
			{
				ApplySelection(0);
			}
			else
			{
				Object.FindObjectOfType<PlayerSelectionCanvas>().SongMenu();
			}
		}
		else if (slot.RewiredPlayer.GetButtonDown(2) && profileMenu != null && !IsReady)
		{
			profileMenu.Open(slot);
		}
	}

	/// <summary>
	/// Sets the seat's ready state (1 ready, 0 not), for a local press or a peer's selection.
	/// </summary>
	public void ApplySelection(int selection)
	{
		IsReady = selection != 0;
		RefreshStatus();
	}

	/// <summary>
	/// A peer pressed in this seat's menu: the ready state flips.
	/// </summary>
	public void OnRemoteMenuEvent()
	{
		ApplySelection(IsReady ? 0 : 1);
	}

	private void RefreshStatus()
	{
		if (statusText != null)
		{
			statusText.text = LocalizationManager.Instance.GetLanguageText(IsReady ? "Ready" : "Not Ready");
		}
	}

	private static readonly string[] InstrumentNames = { "Guitar", "Bass", "Rhythm", "Guitar Coop", "Six-Fret Guitar", "Six-Fret Bass", "Drums", "Pro Drums", "Keys", "Band" };

	/// <summary>
	/// The label key of an instrument (its enum name is ambiguous: each value also has a second name).
	/// </summary>
	public static string GetInstrumentName(Instrument instrument)
	{
		return InstrumentNames[(int)instrument];
	}

	/// <summary>
	/// The label key of a modifier: its name with spaces; with no modifier "No Modifiers". The
	/// names are the same for every instrument.
	/// </summary>
	public static string GetModifierName(Modifier modifier, Instrument instrument)
	{
		if ((int)modifier == 0)
		{
			return "No Modifiers";
		}
		return modifier.ToString().Replace('_', ' ');
	}
}
