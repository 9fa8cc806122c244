// Prints what the screen shows: the texts of the active, enabled text components, and clicks buttons (or focuses
// input fields) by name.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenPrinter
{
	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	public static void Print()
	{
		Console.WriteLine("--- screen ---");
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			Console.WriteLine(PathOf(text.transform) + ": " + text.text);
		}
		foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
		{
			Console.WriteLine(PathOf(text.transform) + ": " + text.text);
		}
		Console.WriteLine("--------------");
	}

	public static void Click(string name)
	{
		Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
		TMP_InputField field = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.name == name);
		if (button == null && field != null)
		{
			// Clicking an input field focuses it: typed text goes there, Return submits.
			foreach (TMP_InputField other in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
			{
				other.DeactivateInputField();
			}
			field.ActivateInputField();
			return;
		}
		if (button == null)
		{
			Console.WriteLine("no button " + name);
			return;
		}
		button.onClick.Invoke();
	}
}
