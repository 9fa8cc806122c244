using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The known languages (name to code) and a tree of loaded texts: each section of a language file becomes a node under the
/// route it was loaded at, holding its keys.
/// </summary>
public class LanguageTable
{
	private readonly RouteNode root = new RouteNode();

	public Dictionary<string, string> LanguageCodes { get; } = new Dictionary<string, string>();

	public Dictionary<string, string> Languages => LanguageCodes;

	/// <summary>
	/// Loads a language file: the file at path when it exists, else Resources/Languages/code, else the fallback code's.
	/// With replace, the texts loaded before are dropped first.
	/// </summary>
	public void LoadResource<T>(string path, string code, string fallbackCode, RoutePath route, bool replace) where T : IniSettingsLoader
	{
		string resource = "Languages/" + (Resources.Load<TextAsset>("Languages/" + code) != null ? code : fallbackCode);
		((T)Activator.CreateInstance(typeof(T), path, resource)).Load(out IDictionary<string, IniSection> sections);
		if (replace)
		{
			root.Children.Clear();
			root.Values.Clear();
		}
		RouteNode node = root;
		foreach (Pattern segment in route.Segments ?? new Pattern[0])
		{
			if (!node.Children.TryGetValue(segment, out RouteNode child))
			{
				node.Children[segment] = child = new RouteNode();
			}
			node = child;
		}
		foreach (KeyValuePair<string, IniSection> section in sections)
		{
			Pattern name = Pattern.FromString(section.Key);
			if (!node.Children.TryGetValue(name, out RouteNode sectionNode))
			{
				node.Children[name] = sectionNode = new RouteNode();
			}
			foreach (KeyValuePair<string, string> text in section.Value.Keys)
			{
				sectionNode.Values[Pattern.FromString(text.Key)] = new Dictionary<KeyKind, string> { { KeyKind.Text, text.Value } };
			}
		}
	}

	/// <summary>
	/// The text of a key anywhere under the node (the whole table when null); the key itself when none is found.
	/// </summary>
	public string Translate(string key, RouteNode scope)
	{
		return Find(scope ?? root, Pattern.FromString(key)) ?? key;
	}

	private static string Find(RouteNode node, Pattern key)
	{
		if (node.Values.TryGetValue(key, out Dictionary<KeyKind, string> value))
		{
			return value[KeyKind.Text];
		}
		foreach (RouteNode child in node.Children.Values)
		{
			string text = Find(child, key);
			if (text != null)
			{
				return text;
			}
		}
		return null;
	}
}
