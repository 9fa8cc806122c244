/*
 * Runs the per-song player setup screen, showing the current song's name and subtitle and
 * revealing seats for active players on enable. Offline, each frame reveals seats whose player has
 * an entity and starts gameplay once every shown seat is ready and no open profile menu is
 * unfinished. Online, it only lets a spectator's primary player send a packet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelectionCanvas : MonoBehaviour
{
	[SerializeField]
	private Text headerText;

	public TextMeshProUGUI subtitleText;

	[SerializeField]
	private PlayerSelectionMenu[] players;

	[SerializeField]
	private GameObject songSelect;

	[SerializeField]
	private PlayerProfileMenu[] playerMenus;

	private bool isOnline;

	public void SongMenu()
	{
		SongLibrary.SetSetting(SongLibrary.ShowSetlist, newValue: false);
		gameObject.SetActive(false);
		songSelect.SetActive(true);
	}

	public void StartGameplay()
	{
		BassAudioManager.Instance.ReleaseSong();
		FadeBehaviour.Instance.FadeToScene("Gameplay", 0f);
		// Disabling stops Update, so gameplay isn't started again while the fade runs.
		enabled = false;
	}

	private void Update()
	{
		if (isOnline)
		{
			if (OnlineLobby.Instance.IsSpectator && GlobalVariables.Instance.PrimaryPlayer.RewiredPlayer.GetButtonDown(0))
			{
				OnlineLobby.Instance.SendPacket(new NetworkMessage(), DeliveryMode.ReliableOrdered, 0);
			}
			return;
		}
		int shownSeats = 0;
		int readySeats = 0;
		for (int i = 0; i < 4; i++)
		{
			if (!players[i].gameObject.activeInHierarchy)
			{
				if (GlobalVariables.Instance.Players[i].Entity != null)
				{
					players[i].gameObject.SetActive(true);
				}
				// A seat revealed here is counted only from the next frame.
				continue;
			}
			shownSeats++;
			if (players[i].IsReady)
			{
				readySeats++;
			}
		}
		// Needs at least one shown seat, all ready; three shown with two ready waits.
		if (shownSeats != readySeats || shownSeats == 0 || readySeats == 0)
		{
			return;
		}
		foreach (PlayerProfileMenu profileMenu in playerMenus)
		{
			if (profileMenu.IsOpen && !profileMenu.IsFinished)
			{
				return;
			}
		}
		StartGameplay();
	}

	private void OnEnable()
	{
		headerText.text = GlobalVariables.Instance.CurrentSong.Name.Value;
		subtitleText.text = GlobalVariables.Instance.CurrentSong.GetSubtitle();
		isOnline = CHNetManager.Instance.IsConnected;
		for (int i = 0; i < 4; i++)
		{
			if (!players[i].gameObject.activeInHierarchy && GlobalVariables.Instance.Players[i].IsActive)
			{
				players[i].gameObject.SetActive(true);
			}
		}
		// Hidden first so it stays off unless the spectator check re-enables it.
		transform.Find("SpectatorHost").gameObject.SetActive(false);
		if (CHNetManager.Instance.IsConnected && OnlineLobby.Instance.IsSpectator)
		{
			OnlineLobby.Instance.SendMenuEvent();
			if (CHNetManager.Instance.IsReady)
			{
				transform.Find("SpectatorHost").gameObject.SetActive(true);
			}
		}
	}
}
