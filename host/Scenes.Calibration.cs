// The calibration scene, and the MIDI kit setup menus of the Main Menu scene.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
	static partial void Calibration()
	{
		GameObject root = Root("Calibrator");
		GameObject flash = Child("Flash", root);
		CalVideoRenderer video = root.AddComponent<CalVideoRenderer>();
		Set(video, "flash", flash);
		GameObject sample = new GameObject("LatencySample");
		sample.SetActive(false);
		sample.transform.SetParent(root.transform, false);
		LatencySpreadDisplay graph = Child("LatencyGraph", root, true).AddComponent<LatencySpreadDisplay>();
		Set(graph, "samplePrefab", sample);
		Calibrator calibrator = root.AddComponent<Calibrator>();
		TextMeshProUGUI startText = Child("StartText", root, true).AddComponent<TextMeshProUGUI>();
		startText.text = "Press any button to start the audio calibration: tap along with the clicks.";
		Set(calibrator, "startText", startText);
		Set(calibrator, "latencyGraph", graph);
	}

	/// <summary>
	/// A MIDI kit setup menu in each seat's profile menu, asleep until the profile's "MIDI Setup" row opens it, with the
	/// note detection panel it shows while pads are hit.
	/// </summary>
	static partial void MainMenuMidi()
	{
		foreach (GameObject root in roots.ToArray())
		{
			foreach (PlayerProfileMenu profile in root.GetComponentsInChildren<PlayerProfileMenu>(true))
			{
				GameObject go = Child("MIDISetupMenu", profile.gameObject, true);
				go.SetActive(false);
				MIDISetupMenu menu = go.AddComponent<MIDISetupMenu>();
				menu.textObjects = new TextMeshProUGUI[10];
				for (int i = 0; i < menu.textObjects.Length; i++)
				{
					menu.textObjects[i] = Child("Row" + i, go, true).AddComponent<TextMeshProUGUI>();
				}
				GameObject panel = Child("NoteDetectionPanel", go, true);
				panel.SetActive(false);
				Set(menu, "NoteDetectionPanel", panel.transform);
				Set(menu, "NoteDetectionInstructions", Child("Instructions", panel, true).AddComponent<TextMeshProUGUI>());
				Set(menu, "DetectedNoteDisplay", Child("DetectedNote", panel, true).AddComponent<TextMeshProUGUI>());
				Set(menu, "profileMenu", profile);
				Set(profile, "midiSetupMenu", menu);
			}
		}
	}
}
