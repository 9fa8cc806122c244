/*
 * Each press of A reads notes.mid from the serialized song directory into a DryWetMidi MidiFile.
 */
using Melanchall.DryWetMidi.Smf;
using UnityEngine;

public class MIDITest : MonoBehaviour
{
    [SerializeField]
    private string songDirectory;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            var filepath = System.IO.Path.Combine(songDirectory, "notes.mid");
            MidiFile midiFile = MidiFile.Read(filepath);
        }
    }
}
