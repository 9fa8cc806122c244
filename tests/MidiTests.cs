using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using NoteMapping = MIDIInputManager.NoteMapping;

public class MidiTests
{
	/// <summary>
	/// Seats a local player in the slot, on the drum kit or not: the first through the game's keyboard join, a further
	/// kit's player (which only a kit of its own joins) with the next Rewired player.
	/// </summary>
	public static PlayerSlot Seat(int index, bool drums)
	{
		PlayerProfileMenu.JoinKeyboardPlayer();
		PlayerSlot slot = GlobalVariables.Instance.Players[index];
		if (slot.RewiredPlayer == null)
		{
			slot.RewiredPlayer = ReInput.players.GetPlayer(index);
			slot.Entity = GlobalVariables.Instance.Analytics.CreatePlayerEntity(false, false);
		}
		if (drums)
		{
			slot.Entity.instrument = StrikeCore.Instrument.Drums;
			slot.Entity.controllerType.CurrentValue = (int)StrikeCore.ControllerType.Drums;
		}
		return slot;
	}

	/// <summary>
	/// Starts the game with the kits plugged in, each chosen in the MIDI setup by the player of the same seat.
	/// </summary>
	static MIDIInputManager Start(string root, params string[] kits)
	{
		MidiDevices.Reset();
		TestGame.Start(root);
		for (int i = 0; i < kits.Length; i++)
		{
			MidiDevices.Connect(kits[i]);
			PlayerSlot slot = Seat(i, true);
			slot.Entity.MIDIInputDeviceIndex.CurrentValue = i;
			MIDIInputManager.Instance.AssignDevice(slot, i);
		}
		return MIDIInputManager.Instance;
	}

	static void Map(string pad, byte note, byte threshold, float overHit = 0)
	{
		List<NoteMapping> notes = new List<NoteMapping> { new NoteMapping { NoteNumber = note, Velocity = threshold, OverHitThreshold = overHit } };
		MIDIInputManager.Instance.StorePlayerMapping(GlobalVariables.Instance.Players[0], pad, notes);
	}

	/// <summary>
	/// Plays a note on the kit and returns player 0's axis of the action in that frame (0 when its button is not
	/// newly down); a second frame lets the pad go.
	/// </summary>
	static float Hit(string kit, byte note, byte velocity, int action, int player = 0)
	{
		MidiDevices.SendNote(kit, note, velocity);
		EngineLoop.Step(Program.Frame);
		Player rewired = ReInput.players.GetPlayer(player);
		float axis = rewired.GetButtonDown(action) ? rewired.GetAxis(action) : 0;
		EngineLoop.Step(Program.Frame);
		return axis;
	}

	[Fact]
	public void AKitsMappingIsSavedAsItsProfileAndReadBackOnTheNextStart()
	{
		string root = TestGame.NewRoot();
		Start(root, "Kit: 2/3");
		Map(MIDIInputManager.RedPadKey, 40, 20);
		Assert.Contains("NoteNumber: 40", File.ReadAllText(Path.Combine(root, "UserData", "MIDI Profiles", "Kit_ 2_3.yaml")));

		List<NoteMapping> red = Start(root, "Kit: 2/3").GetPlayerMapping(GlobalVariables.Instance.Players[0], MIDIInputManager.RedPadKey);
		Assert.Equal(40, red[0].NoteNumber);
		Assert.Equal(20, red[0].Velocity);
	}

	[Fact]
	public void NotesPlayTheMappedDrumActionsWithTheirVelocityFromTheThresholdUp()
	{
		Start(TestGame.NewRoot(), "Kit");
		Map(MIDIInputManager.RedPadKey, 40, 20);
		Assert.Equal(1f, Hit("Kit", 40, 127, 1));
		Assert.Equal(0.75f, Hit("Kit", 40, 64, 1), 2);
		Assert.Equal(0.58f, Hit("Kit", 40, 20, 1), 2);
		Assert.Equal(0f, Hit("Kit", 40, 19, 1));
		// The default kick is the General MIDI kick, apart from the yellow pad's note.
		Assert.Equal(1f, Hit("Kit", 36, 90, 4));
		Assert.Equal(0f, Hit("Kit", 48, 90, 4));
		Assert.NotEqual(0f, Hit("Kit", 48, 90, 2));
	}

	[Fact]
	public void ARepeatInsideTheOverHitWindowIsIgnoredAndAnUnreadableProfileGivesWayToTheDefaults()
	{
		string root = TestGame.NewRoot();
		Start(root, "Kit");
		Map(MIDIInputManager.RedPadKey, 40, 10, 0.05f);
		Assert.NotEqual(0f, Hit("Kit", 40, 100, 1));
		Assert.Equal(0f, Hit("Kit", 40, 100, 1));
		Assert.NotEqual(0f, Hit("Kit", 40, 100, 1));

		File.WriteAllText(Path.Combine(root, "UserData", "MIDI Profiles", "Kit.yaml"), "Mappings: [not, a, map");
		Start(root, "Kit");
		Assert.NotEqual(0f, Hit("Kit", 38, 100, 1));
		Assert.Contains("NoteNumber: 38", File.ReadAllText(Path.Combine(root, "UserData", "MIDI Profiles", "Kit.yaml")));
	}

	[Fact]
	public void TheSetupMenuLeavesThePadListOnSecondaryCancelAndStepsTheOverHitWindowDown()
	{
		string root = TestGame.NewRoot();
		TestSongs.Make(Path.Combine(root, "Songs"), "Alpha");
		Start(root, "Kit");
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		// The drum seat's profile, its MIDI Setup row, then Mappings; F is the secondary cancel.
		TestGame.Printed("click Play", "frames 2", "tap A", "frames 2", "tap D", "frames 2", "tap UpArrow", "tap UpArrow", "tap A", "frames 2", "tap DownArrow", "tap DownArrow", "tap A", "tap F");
		MIDISetupMenu menu = UnityEngine.Object.FindObjectOfType<MIDISetupMenu>();
		Assert.Equal("Mappings", menu.textObjects[2].text);
		// Mappings again, Red Pad, its first mapping, the over-hit row: two steps up and one down, stored by the
		// secondary cancel.
		TestGame.Printed("tap DownArrow", "tap DownArrow", "tap A", "tap A", "tap A", "tap DownArrow", "tap DownArrow", "tap A", "tap UpArrow", "tap UpArrow", "tap DownArrow");
		Assert.Equal("<noparse><5></noparse>", menu.textObjects[2].text);
		// Once stored the row is left: Down moves the cursor, and Back returns to the mapping list.
		TestGame.Printed("tap F", "tap DownArrow", "tap S");
		Assert.Equal(0.005f, MIDIInputManager.Instance.GetPlayerMapping(GlobalVariables.Instance.Players[0], MIDIInputManager.RedPadKey)[0].OverHitThreshold);
		Assert.Equal("Pad 38", menu.textObjects[0].text);
	}

	[Fact]
	public void UnpluggingAKitFreesItsPlayerAndEveryKitAfterItMovesDown()
	{
		Start(TestGame.NewRoot(), "A", "B", "C");
		MidiDevices.Disconnect("A");
		EngineLoop.Step(Program.Frame);
		List<PlayerSlot> players = GlobalVariables.Instance.Players;
		Assert.Equal(new[] { -1, 0, 1 }, new[] { 0, 1, 2 }.Select(i => players[i].Entity.MIDIInputDeviceIndex.CurrentValue));
		Assert.Null(MIDIInputManager.Instance.FindPlayerByDevice("A"));
		Assert.NotEqual(0f, Hit("C", 38, 100, 1, 2));
	}

	[Fact]
	public void AKitStaysBoundThroughASongWhereUnpluggingItIsNoticedAndTheOtherKitKeepsItsMappingsBackInTheMenus()
	{
		string root = TestGame.NewRoot();
		TestSongs.Make(Path.Combine(root, "Songs"), "Alpha", notes: 2, seconds: 4);
		Start(root, "A", "B");
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		Program.Play("1 drums");
		TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<BasePlayer>() != null);
		Assert.NotEqual(0f, Hit("A", 38, 100, 1));
		MidiDevices.Disconnect("A");
		EngineLoop.Step(Program.Frame);
		Assert.Null(MIDIInputManager.Instance.FindPlayerByDevice("A"));

		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "EndOfSong");
		TestGame.Run(1);
		Program.Command("tap A");
		TestGame.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu");
		Assert.Equal(38, MIDIInputManager.Instance.GetPlayerMapping(GlobalVariables.Instance.Players[1], MIDIInputManager.RedPadKey)[0].NoteNumber);
	}

	[Fact]
	public void TheMidiFileTestReadsEachFolderOnce()
	{
		string root = TestGame.NewRoot();
		string song = TestSongs.Make(Path.Combine(root, "Songs"), "Alpha");
		byte[] track = { 0, 0x99, 38, 100, 0x60, 0x89, 38, 0, 0, 0xFF, 0x2F, 0 };
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(song, "notes.mid"))))
		{
			w.Write(new byte[] { (byte)'M', (byte)'T', (byte)'h', (byte)'d', 0, 0, 0, 6, 0, 0, 0, 1, 1, 0xE0, (byte)'M', (byte)'T', (byte)'r', (byte)'k', 0, 0, 0, (byte)track.Length });
			w.Write(track);
		}
		TestGame.Start(root);
		TestGame.RunUntil(() => SongLibrary.TotalSongCount == 1);
		string printed = TestGame.Printed("click Play", "frames 2", "tap A", "frames 2", "midi test " + Path.Combine(root, "missing"), "midi test " + song);
		string[] results = printed.Split('\n').Where(l => l.StartsWith("[MIDI]")).ToArray();
		Assert.EndsWith("notes.mid could not be read", results[0].Trim());
		Assert.EndsWith("notes.mid read", results[1].Trim());
	}
}
