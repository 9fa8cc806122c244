// Stand-in for DryWetMidi's standard MIDI file reader (Melanchall.DryWetMidi.Smf, before 5.0): hands on to the
// served NAudio.Midi package. Not the library; written from the game's calls.
namespace Melanchall.DryWetMidi.Smf
{
	public sealed class MidiFile
	{
		/// <summary>Parses the file; throws when it is missing or is not a standard MIDI file.</summary>
		public static MidiFile Read(string filePath)
		{
			new NAudio.Midi.MidiFile(filePath, false);
			return new MidiFile();
		}
	}
}
