// Prints what the screen shows: the texts of the active, enabled text components, the numbers of the sprite fonts,
// the visible sprites of each highway, the song background, menu background textures and playing videos, and clicks buttons (or focuses input fields) by name.
using System;
using System.Collections.Generic;
using System.Globalization;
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
		foreach (SpriteFont font in UnityEngine.Object.FindObjectsOfType<SpriteFont>())
		{
			Console.WriteLine(PathOf(font.transform) + ": " + string.Concat(font.Renderers.Reverse().Where(r => r.sprite != null).Select(r => r.sprite.name)));
		}
		foreach (BasePlayer player in UnityEngine.Object.FindObjectsOfType<BasePlayer>())
		{
			PrintHighway(player);
		}
		foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.name == "Background" && i.enabled && i.sprite != null))
		{
			Console.WriteLine(PathOf(image.transform) + ": image " + image.sprite.texture.width + "x" + image.sprite.texture.height);
		}
		foreach (RawImage image in UnityEngine.Object.FindObjectsOfType<RawImage>().Where(i => i.enabled && i.texture != null))
		{
			Console.WriteLine(PathOf(image.transform) + ": texture " + image.texture.name);
		}
		foreach (UnityEngine.Video.VideoPlayer video in UnityEngine.Object.FindObjectsOfType<UnityEngine.Video.VideoPlayer>().Where(v => v.isPlaying))
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: video {1} at {2:0.00}s", PathOf(video.transform), video.url ?? video.clip?.originalPath, video.time));
		}
		Console.WriteLine("--------------");
	}

	/// <summary>
	/// The visible sprites of a highway, one "name sprite (x y z) #colour" each, in lines by part.
	/// </summary>
	static void PrintHighway(BasePlayer player)
	{
		Transform track = player.transform;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: time {1:0.00}, score {4}, star power {2:0%}{3}", track.name, Clock.CurrentTime, player.StarPowerAmount, player.isStarPowerActive ? " (active)" : "", player.Score));
		Dictionary<string, List<string>> parts = new Dictionary<string, List<string>>();
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		foreach (SpriteRenderer sprite in track.GetComponentsInChildren<SpriteRenderer>())
		{
			if (!sprite.enabled || sprite.sprite == null || sprite.color.a <= 0f)
			{
				continue;
			}
			Transform part = sprite.transform;
			while (part.parent != track)
			{
				part = part.parent;
			}
			string group = part.name.Replace("(Clone)", "").Trim();
			Vector3 p = sprite.transform.position - track.position;
			// A sprite made from a loaded image (a custom highway) has no name; its image's size stands in.
			string name = sprite.sprite.name == "" && sprite.sprite.texture != null ? "image " + sprite.sprite.texture.width + "x" + sprite.sprite.texture.height : sprite.sprite.name;
			string entry = string.Format(CultureInfo.InvariantCulture, "{0}({1:0.0} {2:0.0} {3:0.0}) #{4}", name, p.x, p.y, p.z, Hex(sprite.color));
			// A sustain's trail is drawn the length its shader is given.
			sprite.GetPropertyBlock(block);
			if (block.GetFloat("_TailLength") > 0f)
			{
				entry += string.Format(CultureInfo.InvariantCulture, " length {0:0.0}", block.GetFloat("_TailLength"));
			}
			if (!parts.TryGetValue(group, out List<string> entries))
			{
				parts[group] = entries = new List<string>();
			}
			entries.Add(entry);
		}
		foreach (KeyValuePair<string, List<string>> group in parts)
		{
			Console.WriteLine("  " + group.Key + ": " + string.Join(", ", group.Value));
		}
	}

	static string Hex(Color c)
	{
		return ((int)Mathf.Round(c.r * 255f)).ToString("X2") + ((int)Mathf.Round(c.g * 255f)).ToString("X2") + ((int)Mathf.Round(c.b * 255f)).ToString("X2");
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
