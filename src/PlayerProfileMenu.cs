using System;
using System.Collections.Generic;
using System.Linq;
using StrikeCore;
using TMPro;
using UnityEngine;

/// <summary>
/// A seat's profile menu: the player's instrument, difficulty, modifier, lefty flip, highway and colour theme, the MIDI
/// kit setup for drums, and Done. Confirm on a row steps its value.
/// </summary>
public class PlayerProfileMenu : BaseMenu
{
	private const string InstrumentOption = "Instrument";

	private const string DifficultyOption = "Difficulty";

	private const string ModifierOption = "Modifiers";

	private const string LeftyOption = "Lefty Flip";

	private const string HighwayOption = "Highway";

	private const string ColorOption = "Color Theme";

	private const string MidiOption = "MIDI Setup";

	private const string DoneOption = "Done";

	public int SlotIndex;

	public TextMeshProUGUI nameText;

	[SerializeField]
	private MIDISetupMenu midiSetupMenu;

	private string[] options;

	public bool IsFinished { get; private set; }

	public bool IsOpen => isActiveAndEnabled || (midiSetupMenu != null && midiSetupMenu.isActiveAndEnabled);

	/// <summary>
	/// Opens the menu of a seat with a profile name; an empty name clears and closes the seat's
	/// menu.
	/// </summary>
	public static void AssignProfile(int slotIndex, string profileName)
	{
		foreach (PlayerProfileMenu menu in UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>())
		{
			if (menu.SlotIndex != slotIndex)
			{
				continue;
			}
			menu.nameText.text = profileName;
			if (string.IsNullOrEmpty(profileName))
			{
				menu.IsFinished = true;
				menu.gameObject.SetActive(false);
			}
			else
			{
				menu.Open(GlobalVariables.Instance.Players[slotIndex]);
			}
		}
	}

	/// <summary>
	/// The keyboard player (Rewired player 0) takes the first seat with a new profile when no seat
	/// has a player yet, and becomes the primary player; a seated one becomes it again where there
	/// is none, as after spectating.
	/// </summary>
	public static void JoinKeyboardPlayer()
	{
		GlobalVariables globals = GlobalVariables.Instance;
		if (globals == null || globals.Players.Exists(slot => slot.RewiredPlayer != null))
		{
			if (globals != null)
			{
				globals.PrimaryPlayer ??= globals.Players.Find(slot => slot.RewiredPlayer != null);
			}
			return;
		}
		for (int i = 0; i < globals.Players.Count; i++)
		{
			globals.Players[i].SlotIndex = i;
		}
		PlayerSlot first = globals.Players[0];
		first.RewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
		first.RewiredPlayer.isPlaying = true;
		first.Entity = globals.Analytics.CreatePlayerEntity(false, false);
		globals.PrimaryPlayer = first;
		first.IsActive = true;
		// The number of seated players, which the Gameplay scene lays its highways out for.
		globals.ChartIndex = 1;
		PlayerSlot.SetKeyboardForFirstPlayer(true);
	}

	public static void Show(int slotIndex, string profileName)
	{
		AssignProfile(slotIndex, profileName);
	}

	/// <summary>
	/// Marks the seat of this machine's player; -1 marks none.
	/// </summary>
	public static void HighlightLocalSlot(int slotIndex)
	{
		foreach (PlayerProfileMenu menu in UnityEngine.Object.FindObjectsOfType<PlayerProfileMenu>())
		{
			menu.nameText.color = (menu.SlotIndex == slotIndex) ? Color.green : Color.white;
		}
	}

	public void Open(PlayerSlot slot)
	{
		SetPlayer(slot);
		if (string.IsNullOrEmpty(nameText.text))
		{
			nameText.text = slot.Entity.playerName.CurrentValueNoTags;
		}
		IsFinished = false;
		ResetMenu();
		enabled = true;
		gameObject.SetActive(true);
		Refresh(true);
	}

	/// <summary>
	/// Writes the rows from the profile; rebuild also recounts them (the MIDI row shows for drums).
	/// </summary>
	public void Refresh(bool rebuild)
	{
		if (player == null || player.Entity == null)
		{
			return;
		}
		if (rebuild || options == null)
		{
			options = IsDrums ? new string[] { InstrumentOption, DifficultyOption, ModifierOption, LeftyOption, HighwayOption, ColorOption, MidiOption, DoneOption } : new string[] { InstrumentOption, DifficultyOption, ModifierOption, LeftyOption, HighwayOption, ColorOption, DoneOption };
		}
		menuStrings = new string[options.Length];
		for (int i = 0; i < options.Length; i++)
		{
			menuStrings[i] = RowText(options[i]);
		}
		allowMultiLanguage = false;
		CreateMenuItems();
		UpdateSelection();
	}

	private bool IsDrums => player.Entity.instrument == Instrument.Drums || player.Entity.instrument == Instrument.ProDrums;

	private string RowText(string option)
	{
		LocalizationManager lang = LocalizationManager.Instance;
		PlayerEntity entity = player.Entity;
		switch (option)
		{
		case InstrumentOption:
			return lang.GetLanguageText(option) + ": " + lang.GetLanguageText(PlayerSelectionMenu.GetInstrumentName(entity.instrument));
		case DifficultyOption:
			return lang.GetLanguageText(option) + ": " + lang.GetLanguageText(entity.difficulty.ToString());
		case ModifierOption:
			return lang.GetLanguageText(option) + ": " + lang.GetLanguageText(PlayerSelectionMenu.GetModifierName(entity.modifiers, entity.instrument));
		case LeftyOption:
			return lang.GetLanguageText(option) + ": " + lang.GetLanguageText(entity.leftyFlip.GetBoolValue ? "On" : "Off");
		case HighwayOption:
			return lang.GetLanguageText(option) + ": " + entity.highwayName;
		case ColorOption:
			return lang.GetLanguageText(option) + ": " + entity.colorTheme;
		}
		return lang.GetLanguageText(option);
	}

	public override void OnConfirm()
	{
		PlayerEntity entity = player.Entity;
		switch (options[selectedIndex])
		{
		case InstrumentOption:
			entity.instrument = NextValue(entity.instrument, Instrument.Band);
			// The player's track (five-fret, six-fret or drums) follows the instrument.
			entity.controllerType.CurrentValue = (int)(IsDrums ? ControllerType.Drums : (entity.instrument == Instrument.GHLGuitar || entity.instrument == Instrument.GHLBass) ? ControllerType.GHLGuitar : ControllerType.Guitar);
			Refresh(true);
			break;
		case DifficultyOption:
			entity.difficulty = NextValue(entity.difficulty, null);
			Refresh(false);
			break;
		case ModifierOption:
			entity.modifiers = NextValue(entity.modifiers, null);
			Refresh(false);
			break;
		case LeftyOption:
			entity.leftyFlip.CurrentValue = entity.leftyFlip.GetBoolValue ? 0 : 1;
			Refresh(false);
			break;
		case HighwayOption:
			entity.highwayName.CurrentValue = NextName(entity.highwayName.CurrentValue, GlobalVariables.Instance.Highways.Select(highway => highway.name));
			Refresh(false);
			break;
		case ColorOption:
			entity.colorTheme.CurrentValue = NextName(entity.colorTheme.CurrentValue, GlobalVariables.Instance.Colors.FileNames);
			Refresh(false);
			break;
		case MidiOption:
			enabled = false;
			midiSetupMenu.gameObject.SetActive(true);
			midiSetupMenu.enabled = true;
			midiSetupMenu.Open(player);
			break;
		case DoneOption:
			Finish();
			break;
		}
	}

	public override void OnBack()
	{
		Finish();
	}

	/// <summary>
	/// Closes the menu; online, the picks (instrument, difficulty, ...) go to the other players as a profile update.
	/// </summary>
	private void Finish()
	{
		IsFinished = true;
		gameObject.SetActive(false);
		if (CHNetManager.Instance != null && CHNetManager.Instance.IsConnected && player != null && !player.IsRemote)
		{
			OnlineLobby.Instance.UpdateProfile(player.Entity);
		}
	}

	/// <summary>
	/// The next value of an enum, once per value (aliases skipped) and with 0 (no modifier) among
	/// them; the last wraps to the first, and a left-out value is skipped.
	/// </summary>
	private static T NextValue<T>(T current, T? leftOut) where T : struct, Enum
	{
		T[] values = Enum.GetValues(typeof(T)).Cast<T>().Append(default(T)).Distinct().Where(value => !value.Equals(leftOut)).OrderBy(value => Convert.ToInt64(value)).ToArray();
		int index = Array.IndexOf(values, current);
		return values[(index + 1) % values.Length];
	}

	/// <summary>
	/// The next of "Random" and the listed names (highways, colour themes); the last wraps to "Random".
	/// </summary>
	private static string NextName(string current, IEnumerable<string> names)
	{
		string[] values = names.Prepend("Random").Distinct().ToArray();
		return values[(Array.IndexOf(values, current) + 1) % values.Length];
	}
}
