using System.Collections.Generic;
using System.Reflection;
using StrikeCore;
using UnityEngine;

/// <summary>
/// A colour theme: the palette of one Custom/Colors ini file. SetupSettings registers the theme's
/// colours as settings of that file, one section per palette group, so Settings.Load reads them
/// and writes every missing key with its default (a missing file is written whole).
/// Colours are written as #RRGGBB, or #RRGGBBAA when not opaque.
/// </summary>
public class ColorSettings : ColorPalette2, IGameSetting
{
	private static List<KeyValuePair<string, FieldInfo>> colorFields;

	private readonly Dictionary<FieldInfo, object> defaults = new Dictionary<FieldInfo, object>();

	public ColorSettings()
	{
		foreach (KeyValuePair<string, FieldInfo> entry in ColorFields)
		{
			object value = entry.Value.GetValue(this);
			defaults[entry.Value] = value is Color[] array ? array.Clone() : value;
		}
	}

	/// <summary>
	/// Public Color and Color[] fields of the palette, each with the section of the nearest
	/// Header at or above it.
	/// </summary>
	private static List<KeyValuePair<string, FieldInfo>> ColorFields
	{
		get
		{
			if (colorFields == null)
			{
				List<KeyValuePair<string, FieldInfo>> list = new List<KeyValuePair<string, FieldInfo>>();
				string section = "colors";
				foreach (FieldInfo field in typeof(ColorPalette2).GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					HeaderAttribute header = field.GetCustomAttribute<HeaderAttribute>();
					if (header != null)
					{
						section = header.header;
					}
					if (field.FieldType == typeof(Color) || field.FieldType == typeof(Color[]))
					{
						list.Add(new KeyValuePair<string, FieldInfo>(section, field));
					}
				}
				colorFields = list;
			}
			return colorFields;
		}
	}

	public void SetupSettings(string fileKey)
	{
		HashSet<string> sections = new HashSet<string>();
		foreach (KeyValuePair<string, FieldInfo> entry in ColorFields)
		{
			if (sections.Add(entry.Key))
			{
				Settings.RegisterSetting(Settings.RegisterSection(fileKey, entry.Key), this);
			}
		}
	}

	public bool IsModified => false;

	public bool ReadIni(INIParser iniParser, string section)
	{
		foreach (KeyValuePair<string, FieldInfo> entry in ColorFields)
		{
			if (entry.Key != section)
			{
				continue;
			}
			FieldInfo field = entry.Value;
			if (defaults[field] is Color[] defaultColors)
			{
				Color[] colors = new Color[defaultColors.Length];
				for (int i = 0; i < colors.Length; i++)
				{
					colors[i] = ReadColor(iniParser, section, field.Name + i, defaultColors[i]);
				}
				field.SetValue(this, colors);
			}
			else
			{
				field.SetValue(this, ReadColor(iniParser, section, field.Name, (Color)defaults[field]));
			}
		}
		return true;
	}

	public void WriteIni(INIParser iniParser, string section)
	{
		foreach (KeyValuePair<string, FieldInfo> entry in ColorFields)
		{
			if (entry.Key != section)
			{
				continue;
			}
			object value = entry.Value.GetValue(this);
			if (value is Color[] colors)
			{
				for (int i = 0; i < colors.Length; i++)
				{
					iniParser.WriteValue(section, entry.Value.Name + i, ToHex(colors[i]));
				}
			}
			else
			{
				iniParser.WriteValue(section, entry.Value.Name, ToHex((Color)value));
			}
		}
	}

	public void Reset()
	{
		foreach (KeyValuePair<FieldInfo, object> entry in defaults)
		{
			entry.Key.SetValue(this, entry.Value is Color[] array ? array.Clone() : entry.Value);
		}
	}

	/// <summary>
	/// A key that is missing is written with its default; a value that is not a colour keeps the
	/// default.
	/// </summary>
	private static Color ReadColor(INIParser iniParser, string section, string key, Color defaultColor)
	{
		if (!iniParser.IsKeyExists(section, key))
		{
			iniParser.WriteValue(section, key, ToHex(defaultColor));
			return defaultColor;
		}
		string text = iniParser.ReadValue(section, key, ToHex(defaultColor));
		return BitOps.TryParseHexColor(text, out Color color) ? color : defaultColor;
	}

	private static string ToHex(Color color)
	{
		string hex = "#" + ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
		if (ToByte(color.a) != 255)
		{
			hex += ToByte(color.a).ToString("X2");
		}
		return hex;
	}

	private static int ToByte(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
	}
}
