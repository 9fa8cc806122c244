/*
 * Connects MIDI drum kits to Rewired input. AssignDevice opens a NoteListener on a device index,
 * attaches a new custom controller to the player, and loads or creates a per-device YAML profile
 * that maps pad keys to lists of notes. The listener's OnNote callback, QueueHit, appends notes to
 * the binding's PendingHits queue. On each Rewired input-source update, CheckEvents zeroes every
 * axis, polls the listeners, turns matching hits into axis values and empties the queues. The
 * CheckEvents subscription is added with the first binding and dropped with the last, tracked by
 * m_IsEventChecking, while Update rebinds or unbinds kits whose device count changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine;
using YamlDotNet.Serialization;

public class MIDIInputManager : MonoBehaviour
{
	/// <summary>
	/// One note accepted for a pad key: its note number, the lowest velocity that counts, and
	/// OverHitThreshold, a window after the last checked hit in which repeats of the note are
	/// ignored. hitTime holds the time of that last checked hit.
	/// </summary>
	public class NoteMapping
	{
		[YamlMember(Alias = "NoteNumber", ApplyNamingConventions = false)]
		public byte NoteNumber { get; set; }

		[YamlMember(Alias = "Velocity", ApplyNamingConventions = false)]
		public byte Velocity { get; set; }

		internal double hitTime;

		[YamlMember(Alias = "OverHitThreshold", ApplyNamingConventions = false)]
		public float OverHitThreshold { get; set; }

		/// <summary>
		/// Example: hitTime 10.0 with threshold 0.05 gives 10.05; a matching note at 10.03 or
		/// exactly 10.05 is ignored, one at 10.06 is checked.
		/// </summary>
		internal double ExpiryTime => hitTime + OverHitThreshold;

		public byte GetVelocity()
		{
			return Velocity;
		}
	}

	/// <summary>
	/// A note event captured by QueueHit; GetLastMIDIInput returns a default value, with a null
	/// DeviceName and zeros, when there is no hit.
	/// </summary>
	public struct PendingHit
	{
		public string DeviceName;

		public byte NoteNumber;

		public byte Velocity;

		public double Time;
	}

	/// <summary>
	/// Mappings keys are the pad key strings below, each with the notes that trigger that pad.
	/// </summary>
	public struct DeviceProfile
	{
		[YamlMember(Alias = "DeviceName", ApplyNamingConventions = false)]
		public string DeviceName { get; set; }

		[YamlMember(Alias = "Mappings", ApplyNamingConventions = false)]
		public Dictionary<string, List<NoteMapping>> Mappings { get; set; }
	}

	/// <summary>
	/// One per bound player, tying its listener, Rewired controller, profile and hit queue
	/// together; isEnabled only gates CheckEvents, which skips a disabled binding without clearing
	/// its queue.
	/// </summary>
	private class ControllerBinding
	{
		public PlayerSlot Player;

		public NoteListener Listener;

		public DeviceProfile Profile;

		public CustomController Controller;

		public List<PendingHit> PendingHits;

		public bool isEnabled;
	}

	/// <summary>
	/// Set in Awake by the first instance on a non-Android platform.
	/// </summary>
	public static MIDIInputManager Instance;

	private MidiDeviceList m_DeviceList;

	private bool m_IsEventChecking;

	/// <summary>
	/// Device count seen by the previous check; it starts at 0, so the first check with any kit
	/// connected runs the full scan.
	/// </summary>
	private int m_KnownConnectedDeviceCount;

	/// <summary>
	/// AssignDevice keeps at most one binding per player and per device name.
	/// </summary>
	private List<ControllerBinding> m_MIDIDevices = new List<ControllerBinding>();

	/// <summary>
	/// These key strings match the dictionary keys used literally in GetDefaultMapping and
	/// CheckEvents.
	/// </summary>
	public const string GreenPadKey = "Green Pad";

	public const string RedPadKey = "Red Pad";

	public const string YellowPadKey = "Yellow Pad";

	public const string BluePadKey = "Blue Pad";

	public const string KickPadKey = "Kick Pad";

	public const string YellowCymbalKey = "Yellow Cymbal";

	public const string BlueCymbalKey = "Blue Cymbal";

	public const string GreenCymbalKey = "Green Cymbal";

	public const string StartKey = "Start";

	public const string SelectKey = "Select";

	private string m_ProfileDirectory;

	public int GetDeviceCount()
	{
		return m_DeviceList.GetDeviceCount();
	}

	public int CountDevices()
	{
		return m_DeviceList.GetDeviceCount();
	}

	/// <summary>
	/// Drops the first binding owned by the player, disposes its listener and detaches its
	/// controller; the loop stops at once because the list was changed. An unbound player changes
	/// nothing except the unsubscribe check below.
	/// </summary>
	public void RemovePlayer(PlayerSlot player)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			ControllerBinding rewiredMIDIDevice = m_MIDIDevices[i];
			if (rewiredMIDIDevice.Player == player)
			{
				DisposeListener(rewiredMIDIDevice.Listener);
				player.RewiredPlayer.controllers.RemoveController(rewiredMIDIDevice.Controller);
				m_MIDIDevices.Remove(rewiredMIDIDevice);
				break;
			}
		}
		if (m_MIDIDevices.Count == 0 && m_IsEventChecking)
		{
			ReInput.InputSourceUpdateEvent -= CheckEvents;
			m_IsEventChecking = false;
		}
	}

	private void DisposeListener(NoteListener listener)
	{
		listener.Dispose();
	}

	/// <summary>
	/// Gives the device name, the in-use prefix plus the owner's name when another player holds the
	/// kit, or the localized not-available text when the name is empty.
	/// </summary>
	public string GetDeviceLabel(PlayerSlot player, int deviceIndex)
	{
		string notAvailableText = LocalizationManager.Instance.GetLanguageText("Device not available.");
		string deviceName = m_DeviceList.GetDeviceName(deviceIndex);
		if (deviceName != "")
		{
			PlayerSlot owner = FindPlayerByDevice(deviceName);
			if (owner != null && owner != player)
			{
				return GetInUsePrefix() + owner.Entity.playerName;
			}
			return deviceName;
		}
		return notAvailableText;
	}

	/// <summary>
	/// Remote players and players without a drum controller are ignored. An out-of-range index, a
	/// kit already owned by someone, or any exception while binding resets the player's stored
	/// index instead of binding.
	/// </summary>
	public void AssignDevice(PlayerSlot player, int deviceIndex)
	{
		if (player.Entity.isRemotePlayer)
		{
			return;
		}
		if (player.Entity.IsAnyDrumsController)
		{
			// Any existing binding for this player is dropped first, so each player holds at most
			// one kit. A device index of -1 then just leaves the player unbound.
			RemovePlayer(player);
			if (deviceIndex == -1)
			{
				return;
			}
			try
			{
				if (deviceIndex > CountDevices() - 1)
				{
					player.Entity.MIDIInputDeviceIndex.Reset();
					return;
				}
				string deviceName = m_DeviceList.GetDeviceName(deviceIndex);
				if (FindPlayerByDevice(deviceName) != null)
				{
					player.Entity.MIDIInputDeviceIndex.Reset();
					return;
				}
				// QueueHit finds the binding by comparing against this listener's DeviceName.
				NoteListener listener = new NoteListener(deviceIndex)
				{
					OnNote = QueueHit
				};
				// The axes of this controller are set by name (Snare, Tom1 and so on) in
				// CheckEvents and ResetControllers.
				CustomController customController = ReInput.controllers.CreateCustomController(1);
				player.RewiredPlayer.controllers.AddController(customController, false);
				ControllerBinding rewiredMIDIDevice = new ControllerBinding
				{
					Listener = listener,
					Player = player,
					Controller = customController,
					PendingHits = new List<PendingHit>(),
					isEnabled = true,
					Profile = LoadMappingProfile(deviceName)
				};
				m_MIDIDevices.Add(rewiredMIDIDevice);
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
				player.Entity.MIDIInputDeviceIndex.Reset();
			}
			if (m_MIDIDevices.Count > 0 && !m_IsEventChecking)
			{
				ReInput.InputSourceUpdateEvent += CheckEvents;
				m_IsEventChecking = true;
			}
		}
	}

	private void Start()
	{
		// Both fields must exist before AssignDevice or SaveMappingProfile runs.
		m_DeviceList = new MidiDeviceList(MidiDeviceList.DeviceKind.Input);
		m_ProfileDirectory = Path.Combine(Application.persistentDataPath, "MIDI Profiles");
	}

	/// <summary>
	/// A readable file is loaded and its DeviceName replaced by the live name; an unreadable file
	/// is overwritten with the defaults, and a missing one is created with them.
	/// </summary>
	private DeviceProfile LoadMappingProfile(string deviceName)
	{
		DeviceProfile result = default(DeviceProfile);
		// Load and save both pass the name through BitOps.GetFileName, so they name the same file.
		string path = Path.Combine(Application.persistentDataPath, "MIDI Profiles", BitOps.GetFileName(deviceName) + ".yaml");
		if (File.Exists(path))
		{
			IDeserializer deserializer = new DeserializerBuilder().Build();
			try
			{
				result = deserializer.Deserialize<DeviceProfile>(File.ReadAllText(path));
				result.DeviceName = deviceName;
			}
			catch (Exception ex)
			{
				Debug.LogError("Error while reading MIDI Profile for " + result.DeviceName + ": " + ex.Message);
				result.DeviceName = deviceName;
				result.Mappings = GetDefaultMapping();
				SaveMappingProfile(result, deviceName);
			}
		}
		else
		{
			result.Mappings = GetDefaultMapping();
			result.DeviceName = deviceName;
			SaveMappingProfile(result, deviceName);
		}
		return result;
	}

	/// <summary>
	/// Runs at the start of every CheckEvents pass, so an axis reads nonzero only during the update
	/// in which a hit arrived.
	/// </summary>
	private void ResetControllers()
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			ControllerBinding rewiredMIDIDevice = m_MIDIDevices[i];
			rewiredMIDIDevice.Controller.SetAxisValue("Snare", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Tom1", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Tom2", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Tom3", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Cymbal1", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Cymbal2", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Cymbal3", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("Kick", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("StartPad", 0f);
			rewiredMIDIDevice.Controller.SetAxisValue("SelectPad", 0f);
		}
	}

	/// <summary>
	/// Only a change in the device count starts a scan. Players whose kit is gone are gathered
	/// first and unbound after the loop, because RemovePlayer shrinks the list being walked.
	/// </summary>
	private void CheckForNewAndRemovedControllers()
	{
		if (!m_IsEventChecking && m_MIDIDevices.Count == 0)
		{
			return;
		}
		int deviceCount = CountDevices();
		if (m_KnownConnectedDeviceCount != deviceCount)
		{
			List<string> deviceNames = new List<string>();
			for (int i = 0; i < deviceCount; i++)
			{
				deviceNames.Add(m_DeviceList.GetDeviceName(i));
			}
			List<PlayerSlot> disconnectedPlayers = new List<PlayerSlot>();
			for (int j = 0; j < m_MIDIDevices.Count; j++)
			{
				bool isConnected = false;
				for (int k = 0; k < deviceNames.Count; k++)
				{
					if (m_MIDIDevices[j].Listener.DeviceName == deviceNames[k])
					{
						isConnected = true;
						// When a kit keeps its name but moves to a different index, the player's
						// stored index is updated and the kit is rebound through AssignDevice.
						// Rebinding removes entry j and appends the new binding, so j steps back to
						// visit the entry that moved into its place.
						if (m_MIDIDevices[j].Player.Entity.MIDIInputDeviceIndex.CurrentValue != k)
						{
							m_MIDIDevices[j].Player.Entity.MIDIInputDeviceIndex.CurrentValue = k;
							AssignDevice(m_MIDIDevices[j].Player, k);
							j--;
						}
						break;
					}
				}
				if (!isConnected)
				{
					Debug.Log(m_MIDIDevices[j].Listener.DeviceName + " was disconnected");
					disconnectedPlayers.Add(m_MIDIDevices[j].Player);
				}
			}
			for (int l = 0; l < disconnectedPlayers.Count; l++)
			{
				disconnectedPlayers[l].Entity.MIDIInputDeviceIndex.Reset();
				RemovePlayer(disconnectedPlayers[l]);
			}
		}
		m_KnownConnectedDeviceCount = deviceCount;
	}

	/// <summary>
	/// Returns the owner of the first binding whose listener has this exact name, or null.
	/// </summary>
	public PlayerSlot FindPlayerByDevice(string deviceName)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			ControllerBinding rewiredMIDIDevice = m_MIDIDevices[i];
			if (rewiredMIDIDevice.Listener.DeviceName == deviceName)
			{
				return rewiredMIDIDevice.Player;
			}
		}
		return null;
	}

	private void Update()
	{
		if (m_IsEventChecking)
		{
			CheckForNewAndRemovedControllers();
		}
	}

	/// <summary>
	/// Replaces the note list for the key in every binding the player owns and writes the profile
	/// file; a null list is stored as an empty one, so the key then matches no note. A missing key
	/// is added.
	/// </summary>
	public void SetPlayerMapping(PlayerSlot player, string rewiredButton, List<NoteMapping> noteMappings)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			if (m_MIDIDevices[i].Player != player)
			{
				continue;
			}
			if (noteMappings == null)
			{
				noteMappings = new List<NoteMapping>();
			}
			m_MIDIDevices[i].Profile.Mappings[rewiredButton] = noteMappings;
			SaveMappingProfile(m_MIDIDevices[i].Profile, m_MIDIDevices[i].Listener.DeviceName);
		}
	}

	/// <summary>
	/// Behaves the same as SetPlayerMapping.
	/// </summary>
	public void StorePlayerMapping(PlayerSlot player, string rewiredButton, List<NoteMapping> noteMappings)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			if (m_MIDIDevices[i].Player != player)
			{
				continue;
			}
			if (noteMappings == null)
			{
				noteMappings = new List<NoteMapping>();
			}
			m_MIDIDevices[i].Profile.Mappings[rewiredButton] = noteMappings;
			SaveMappingProfile(m_MIDIDevices[i].Profile, m_MIDIDevices[i].Listener.DeviceName);
		}
	}

	/// <summary>
	/// Each queued hit is tested against every pad key, so a note mapped under several keys sets
	/// several axes, and a later hit in the same pass overwrites an earlier axis value.
	/// </summary>
	private void CheckEvents()
	{
		ResetControllers();
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			ControllerBinding rewiredMIDIDevice = m_MIDIDevices[i];
			if (!rewiredMIDIDevice.isEnabled)
			{
				continue;
			}
			PollListener(rewiredMIDIDevice);
			foreach (PendingHit hit in rewiredMIDIDevice.PendingHits)
			{
				// Maps velocity 0 to 127 onto 0.5 to 1.0: 127 gives 1.0, 64 gives about 0.752, 0
				// gives 0.5, so any accepted hit reads at least 0.5.
				float axisValue = hit.Velocity / 127f / 2f + 0.5f;
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Red Pad", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Snare", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Yellow Pad", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Tom1", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Blue Pad", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Tom2", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Green Pad", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Tom3", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Yellow Cymbal", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Cymbal1", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Blue Cymbal", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Cymbal2", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Green Cymbal", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("Cymbal3", axisValue);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Kick Pad", hit))
				{
					// Kick, Start and Select always report 1 regardless of velocity.
					rewiredMIDIDevice.Controller.SetAxisValue("Kick", 1f);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Start", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("StartPad", 1f);
				}
				if (ContainsMatchingMIDINote(rewiredMIDIDevice, "Select", hit))
				{
					rewiredMIDIDevice.Controller.SetAxisValue("SelectPad", 1f);
				}
			}
			rewiredMIDIDevice.PendingHits.Clear();
		}
	}

	private void CloseMIDIInput()
	{
		m_DeviceList.Dispose();
		// Walks backwards because each RemovePlayer call removes an entry from the list.
		for (int i = m_MIDIDevices.Count - 1; i >= 0; i--)
		{
			RemovePlayer(m_MIDIDevices[i].Player);
		}
	}

	/// <summary>
	/// Only the first entry whose note number matches is judged. Within its window the hit is
	/// refused and hitTime is left alone; otherwise hitTime moves to the hit before the velocity
	/// test. So a hit at velocity 5 against a minimum of 10 is refused but still starts a new
	/// window.
	/// </summary>
	private bool ContainsMatchingMIDINote(ControllerBinding rewiredMIDIDevice, string rewiredName, PendingHit midiInput)
	{
		// The profile name is set from the device name at load and each hit's name from the
		// listener, so the two agree for a binding's own hits.
		if (rewiredMIDIDevice.Profile.DeviceName != midiInput.DeviceName)
		{
			Debug.LogError("Wrong midi device detected skipping check");
			return false;
		}
		if (!rewiredMIDIDevice.Profile.Mappings.TryGetValue(rewiredName, out var mappings))
		{
			return false;
		}
		for (int i = 0; i < mappings.Count; i++)
		{
			NoteMapping mapping = mappings[i];
			if (mapping.NoteNumber == midiInput.NoteNumber)
			{
				if (!(mapping.ExpiryTime < midiInput.Time))
				{
					break;
				}
				mapping.hitTime = midiInput.Time;
				if (midiInput.Velocity < mapping.Velocity)
				{
					break;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every binding owned by the player gets the new state.
	/// </summary>
	public void SetPlayerEnabled(PlayerSlot player, bool state)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			if (m_MIDIDevices[i].Player == player)
			{
				m_MIDIDevices[i].isEnabled = state;
			}
		}
	}

	public void OnApplicationQuit()
	{
		CloseMIDIInput();
	}

	public string GetInUsePrefix()
	{
		return LocalizationManager.Instance.GetLanguageText("Device in use by ");
	}

	/// <summary>
	/// Builds the same path as LoadMappingProfile and creates the folder on demand; write errors
	/// are logged and not thrown.
	/// </summary>
	private void SaveMappingProfile(DeviceProfile profile, string deviceName)
	{
		string path = Path.Combine(Application.persistentDataPath, "MIDI Profiles", BitOps.GetFileName(deviceName) + ".yaml");
		if (!Directory.Exists(m_ProfileDirectory))
		{
			Directory.CreateDirectory(m_ProfileDirectory);
		}
		ISerializer serializer = new SerializerBuilder().DisableAliases().Build();
		try
		{
			File.WriteAllText(path, serializer.Serialize(profile));
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
	}

	/// <summary>
	/// Returns the list object held in the profile, so edits to it change matching directly; null
	/// when the player is unbound or the key is absent.
	/// </summary>
	public List<NoteMapping> GetPlayerMapping(PlayerSlot player, string rewiredButton)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			if (m_MIDIDevices[i].Player == player)
			{
				if (m_MIDIDevices[i].Profile.Mappings.TryGetValue(rewiredButton, out var value))
				{
					return value;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// On Android the component removes itself and Instance stays null. A second instance elsewhere
	/// stays alive without becoming Instance, with a warning only in the editor.
	/// </summary>
	private void Awake()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			UnityEngine.Object.Destroy(this);
		}
		else if (Instance == null)
		{
			Instance = this;
		}
		else if (Application.isEditor)
		{
			Debug.LogWarning("MIDI Input Manager instance already present.");
		}
	}

	/// <summary>
	/// Polls the player's kit, returns only the newest queued hit and clears the queue, dropping
	/// any older ones; the default value means nothing arrived.
	/// </summary>
	public PendingHit GetLastMIDIInput(PlayerSlot player)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			if (m_MIDIDevices[i].Player != player)
			{
				continue;
			}
			PollListener(m_MIDIDevices[i]);
			if (m_MIDIDevices[i].PendingHits.Count > 0)
			{
				PendingHit result = m_MIDIDevices[i].PendingHits[m_MIDIDevices[i].PendingHits.Count - 1];
				m_MIDIDevices[i].PendingHits.Clear();
				return result;
			}
		}
		return default(PendingHit);
	}

	/// <summary>
	/// The status byte is not used. Every binding whose listener has this name gets its own copy of
	/// the hit.
	/// </summary>
	public void QueueHit(string deviceName, double hitTime, byte status, byte noteNumber, byte velocity)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			ControllerBinding rewiredMIDIDevice = m_MIDIDevices[i];
			if (deviceName == rewiredMIDIDevice.Listener.DeviceName)
			{
				PendingHit item = new PendingHit
				{
					DeviceName = deviceName,
					NoteNumber = noteNumber,
					Velocity = velocity,
					Time = hitTime
				};
				rewiredMIDIDevice.PendingHits.Add(item);
			}
		}
	}

	/// <summary>
	/// Each pad gets one note with a minimum velocity of 10 and a threshold of 0, so only a repeat
	/// at exactly the last hit's time is refused. Start and Select begin empty and match nothing
	/// until mapped.
	/// </summary>
	private Dictionary<string, List<NoteMapping>> GetDefaultMapping()
	{
		Dictionary<string, List<NoteMapping>> dictionary = new Dictionary<string, List<NoteMapping>>();
		dictionary.Add("Red Pad", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 38,
				Velocity = 10
			}
		});
		dictionary.Add("Yellow Pad", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 48,
				Velocity = 10
			}
		});
		dictionary.Add("Blue Pad", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 45,
				Velocity = 10
			}
		});
		dictionary.Add("Green Pad", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 41,
				Velocity = 10
			}
		});
		dictionary.Add("Kick Pad", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 36,
				Velocity = 10
			}
		});
		dictionary.Add("Yellow Cymbal", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 22,
				Velocity = 10
			}
		});
		dictionary.Add("Blue Cymbal", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 51,
				Velocity = 10
			}
		});
		dictionary.Add("Green Cymbal", new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 49,
				Velocity = 10
			}
		});
		dictionary.Add("Start", new List<NoteMapping>());
		dictionary.Add("Select", new List<NoteMapping>());
		return dictionary;
	}

	/// <summary>
	/// A binding is polled only while it is still in the list.
	/// </summary>
	private void PollListener(ControllerBinding device)
	{
		for (int i = 0; i < m_MIDIDevices.Count; i++)
		{
			if (m_MIDIDevices[i] == device)
			{
				m_MIDIDevices[i].Listener.Poll();
				break;
			}
		}
	}
}
