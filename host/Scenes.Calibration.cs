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
}
