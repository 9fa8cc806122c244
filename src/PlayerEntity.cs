using StrikeCore;

/// <summary>
/// A player's profile: what they play (instrument, difficulty, controller), how the highway looks to them and the
/// modifiers they chose. Settings that only belong to a profile are kept outside any config file.
/// </summary>
public class PlayerEntity
{
	public bool isBot;

	public bool isRemotePlayer;

	public Instrument instrument = Instrument.Guitar;

	public Chart.Difficulty2 difficulty = Chart.Difficulty2.Expert;

	public bool HasModChartModifier;

	public Modifier modifiers;

	public StringGameSetting playerName = new StringGameSetting(Settings.NoSection, "player_name", "Player");

	public ControllerTypeSetting controllerType = new ControllerTypeSetting(Settings.NoSection, "controller_type", ControllerType.Guitar);

	/// <summary>
	/// -1 lets the controller decide the scheme, 0 is a guitar or kit, 1 a gamepad.
	/// </summary>
	public GameSetting controlSchemeSetting = new GameSetting(Settings.NoSection, "control_scheme", -1, -1, 1, 1);

	public GameSetting noteSpeed = new GameSetting(Settings.NoSection, "note_speed", 8, 1, 30, 1);

	public GameSetting highwayLength = new GameSetting(Settings.NoSection, "highway_length", 100, 50, 300, 5);

	public StringGameSetting highwayName = new StringGameSetting(Settings.NoSection, "highway", "Default");

	/// <summary>
	/// The colour theme (a file name under Custom/Colors) the highway draws with.
	/// </summary>
	public StringGameSetting colorTheme = new StringGameSetting(Settings.NoSection, "color_theme", "DefaultColors");

	public GameSetting leftyFlip = new GameSetting(Settings.NoSection, "lefty_flip", false);

	public GameSetting altTaps = new GameSetting(Settings.NoSection, "alt_taps", false);

	public GameSetting drumDynamicsHidden = new GameSetting(Settings.NoSection, "hide_drum_dynamics", false);

	public GameSetting squareTomNotes = new GameSetting(Settings.NoSection, "square_tom_notes", false);

	/// <summary>
	/// -1: the kit sends no velocity, so every hit has unknown strength; 0: velocities are read.
	/// </summary>
	public GameSetting velocityMode = new GameSetting(Settings.NoSection, "velocity_mode", 0, -1, 0, 1);

	/// <summary>
	/// Velocity (0-127) below which a drum hit counts as ghost; at or above it, as accent.
	/// </summary>
	public GameSetting HitDynamicsThreshold = new GameSetting(Settings.NoSection, "hit_dynamics_threshold", 64, 0, 127, 1);

	/// <summary>
	/// The MIDI input device bound to the player, -1 for none.
	/// </summary>
	public GameSetting MIDIInputDeviceIndex = new GameSetting(Settings.NoSection, "midi_input_device", -1, -1, 63, 1);

	public PlayerEntity()
	{
	}

	public PlayerEntity(bool isBot, bool isRemotePlayer)
	{
		this.isBot = isBot;
		this.isRemotePlayer = isRemotePlayer;
	}

	public GameSetting ghostThreshold => HitDynamicsThreshold;

	public GameSetting InputDevice => MIDIInputDeviceIndex;

	public Chart.Instrument2 ChartInstrument => ChartConverter.ToChartInstrument(instrument);

	public Chart.Instrument2 Stem => ChartInstrument;

	public Chart.Instrument2 instrumentUsing => ChartInstrument;

	public Chart.Difficulty2 ChartDifficulty => difficulty;

	public Chart.Difficulty2 TrackDifficulty => difficulty;

	public bool IsGHLController => controllerType.GetControllerType == ControllerType.GHLGuitar;

	public bool IsAnyDrumsController => controllerType.GetControllerType == ControllerType.Drums || controllerType.GetControllerType == ControllerType.ProDrums;

	public bool IsDrumsInstrument => instrument == Instrument.Drums || instrument == Instrument.ProDrums;

	public bool IsGamepadMode()
	{
		return controlSchemeSetting.CurrentValue == 1;
	}

	public bool HasModifier(Modifier modifier)
	{
		return (modifiers & modifier) != 0;
	}
}
