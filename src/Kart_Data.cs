/*
 * Defines a value key made of a sequence of Pattern segments, a loader that reads INI text into
 * named sections, and a tree node whose children and stored values are both keyed by Pattern.
 * RoutePath orders segments by their string forms and caches its hash after the first request.
 * IniSettingsLoader prefers the file at its path and otherwise reads a Unity text resource; both
 * routes feed one stream parser that turns every section into an IniSection holding a key-to-value
 * dictionary. RouteNode creates its dictionaries lazily, so reading Children or Values never
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using IniParser;
using IniParser.Model;
using UnityEngine;
using System.IO;

public struct RoutePath : IComparable, IEquatable<RoutePath>, IComparable<RoutePath>
{
    /// <summary>
    /// Empty holds null segments, which every member treats the same as a zero-length array.
    /// </summary>
    public static readonly RoutePath Empty = FromArray(null);

    private Pattern[] _segments;

    public static RoutePath FromArray(Pattern[] objects)
    {
        RoutePath path = new RoutePath();
        path.Segments = objects;
        return path;
    }

    public bool Equals(RoutePath other)
    {
        int count = (Segments == null ? 0 : Segments.Count());
        int otherCount = (other.Segments == null ? 0 : other.Segments.Count());
        
        // Segments are compared only up to the shorter length; the final length check then makes a
        // path unequal to any longer path that starts with it.
        for (int i = 0; i < count && i < otherCount; i++)
        {
            if (Segments[i].obj != other.Segments[i].obj)
            {
                return false;
            }
        }

        return count == otherCount;
    }

    public int CompareTo(RoutePath other)
    {
        int count = (Segments == null ? 0 : Segments.Count());
        int otherCount = (other.Segments == null ? 0 : other.Segments.Count());
        
        for (int i = 0; i < count && i < otherCount; i++)
        {
            // Ordering is by each segment's ToString, not by the underlying obj, so this can
            // disagree with Equals.
            int comparison = Segments[i].ToString().CompareTo(other.Segments[i].ToString());

            if (comparison != 0)
            {
                return comparison;
            }
        }

        // A longer path sorts after its prefix, and the length difference is clamped to -1, 0 or
        // 1: lengths 3 and 1 give 2, which becomes 1.
        return Math.Min(Math.Max(count - otherCount, -1), 1);
    }

    public Pattern[] Segments
    {
        get => _segments;
        private set => _segments = value;
    }

    private int? _hashCode;

    public override int GetHashCode()
    {
        // The hash is computed once from the concatenated segment strings and reused on later
        // calls on the same value.
        if (_hashCode == null)
        {
            if (Segments == null || Segments.Count() < 1)
            {
                _hashCode = -1;
            }
            else
            {
                _hashCode = Segments.Select(segment => segment.ToString()).Aggregate((joined, next) => joined + next).GetHashCode();
            }
        }

        return _hashCode.Value;
    }

    public override string ToString()
    {
        if (Segments == null || Segments.Count() < 1)
        {
            return "<empty>";
        }
            
        StringBuilder sb = new StringBuilder(Segments.First().ToString());

        foreach (Pattern segment in Segments.Skip(1))
        {
            // Only segments whose obj is a string get an arrow before them; every other segment is
            // appended with no separator.
            if (segment.obj is string)
            {
                sb.Append("->");
            }
            
            sb.Append($"{segment.ToString()}");
        }
        
        return sb.ToString();
    }

    public int CompareTo(object obj)
    {
        // Any object that is not a RoutePath sorts before this path.
        if (obj.GetType() != typeof(RoutePath))
        {
            return -1;
        }

        return CompareTo((RoutePath)obj);
    }

    public static RoutePath FromSegments(Pattern[] objects)
    {
        return new RoutePath()
        {
            Segments = objects
        };
    }
}

#region Configuration File and Data Handling

public class IniSettingsLoader : ConfigSource
{
    private string filePath;

    public string FilePath
    {
        get => filePath;
    }
    
    private string _defaultFilePath;

    public string ResourceName
    {
        get => _defaultFilePath;
    }

    private bool Load(Stream fileData, out IDictionary<string, IniSection> sections)
    {
        using (var reader = new StreamReader(fileData))
        {
            bool error = false;
            
            Dictionary<string, IniSection> parsedSections = new Dictionary<string, IniSection>();
            FileIniDataParser parser = new FileIniDataParser();
            KeyDataCollection keys;
            
            // Each section becomes an IniSection; a repeated section name or key makes
            // Dictionary.Add throw ArgumentException.
            foreach (SectionData section in ((StreamIniDataParser)parser).ReadData(reader).Sections)
            {
                keys = section.Keys;
                Dictionary<string, string> values = new Dictionary<string, string>();
                
                foreach (KeyData key in keys) {
                    values.Add(key.KeyName, key.Value);
                }
                
                parsedSections.Add(section.SectionName, new IniSection()
                {
                    SectionName = section.SectionName,
                    Keys = values
                });
            }

            sections = parsedSections;

            return error;
        }
    }

    private bool Load(string data, out IDictionary<string, IniSection> sections)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(data);
                writer.Flush();
                // Rewinding is needed because writing left the position at the end, and the parser
                // would otherwise read nothing.
                stream.Position = 0;
                return Load(stream, out sections);
            }
        }
    }

    public bool Load(out IDictionary<string, IniSection> sections)
    {
        bool error;
        // A file on disk takes precedence; the named Unity resource is used only when no file
        // exists at FilePath.
        if (File.Exists(FilePath))
        {
            using (FileStream stream = File.OpenRead(FilePath))
            {
                error = Load(stream, out sections);
            }
        }
        else
        {
            TextAsset resource = Resources.Load<TextAsset>(ResourceName);
            error = Load(resource.text, out sections);
        }

        return error;
    }
    
    public IniSettingsLoader(string path, string defaultPath)
    {
        _defaultFilePath = defaultPath;
        filePath = path;
    }
}

public class IniSection
{
    /// <summary>
    /// The name can be set but is never read back.
    /// </summary>
    string _name;

    public string SectionName
    {
        set => _name = value;
    }

    private Dictionary<string, string> _data;

    public Dictionary<string, string> Keys
    {
        get => _data;
        set => _data = value;
    }
}

public class RouteNode
{
    #region Object Sub-Types (DIFFERENT TYPE THAN A COMPARABLE TYPE)
    
    /// <summary>
    /// Created on first access to Children, so nodes without children allocate nothing.
    /// </summary>
    private Dictionary<Pattern, RouteNode> _children;

    public Dictionary<Pattern, RouteNode> Children
    {
        get =>
            _children ?? (_children = new Dictionary<Pattern, RouteNode>());
    }
    
    #endregion
    
    #region Specific type dictionary

    /// <summary>
    /// For each Pattern, holds a map from KeyKind to a string value.
    /// </summary>
    private Dictionary<Pattern, Dictionary<KeyKind, string>> _values;

    public Dictionary<Pattern, Dictionary<KeyKind, string>> Values
    {
        get => _values ?? (_values =
            new Dictionary<Pattern, Dictionary<KeyKind, string>>());
        set => _values = value;
    }
    #endregion
}

#endregion
