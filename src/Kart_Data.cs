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
    /// A path with null segments; every member treats it as a zero-length path.
    /// </summary>
    public static readonly RoutePath Empty = FromArray(null);

    private Pattern[] _segments;

    public static RoutePath FromArray(Pattern[] objects)
    {
        RoutePath ga = new RoutePath();
        ga.Segments = objects;
        return ga;
    }

    public bool Equals(RoutePath obj)
    {
        // Null segments count as zero, so Empty equals any path built from a zero-length array.
        int tCount = (Segments == null ? 0 : Segments.Count());
        int oCount = (obj.Segments == null ? 0 : obj.Segments.Count());
        
        for (int o = 0; o < tCount && o < oCount; o++)
        {
            // Segment payloads are compared with the object != operator, so boxed values match
            // only by reference, not by value.
            if (Segments[o].obj != obj.Segments[o].obj)
            {
                return false;
            }
        }

        return tCount == oCount;
    }

    public int CompareTo(RoutePath obj)
    {
        int tCount = (Segments == null ? 0 : Segments.Count());
        int oCount = (obj.Segments == null ? 0 : obj.Segments.Count());
        
        for (int o = 0; o < tCount && o < oCount; o++)
        {
            // Ordering uses each segment's string form, so segments with equal text tie even if
            // their payloads differ.
            int comp = Segments[o].ToString().CompareTo(obj.Segments[o].ToString());

            if (comp != 0)
            {
                return comp;
            }
        }

        // Clamps the length difference to -1, 0 or 1: when one path is a prefix of the other, the
        // shorter one sorts first.
        return Math.Min(Math.Max(tCount - oCount, -1), 1);
    }

    public Pattern[] Segments
    {
        get => _segments;
        private set => _segments = value;
    }

    private int? _hashCode;

    /// <summary>
    /// Computed once and cached, which holds only because Segments has a private setter and is set
    /// only at construction.
    /// </summary>
    public override int GetHashCode()
    {
        if (_hashCode == null)
        {
            if (Segments == null || Segments.Count() < 1)
            {
                // Null and zero-length paths share -1, matching Equals, which treats them as
                // equal.
                _hashCode = -1;
            }
            else
            {
                // Joins segment strings with no separator, so segments "ab","c" and "a","bc" hash
                // alike; Equals still tells them apart.
                _hashCode = Segments.Select(nd => nd.ToString()).Aggregate((f, s) => f + s).GetHashCode();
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

        foreach (Pattern o in Segments.Skip(1))
        {
            // Only string segments get a "->" separator; other segments are appended directly to
            // the previous text.
            if (o.obj is string)
            {
                sb.Append("->");
            }
            
            sb.Append($"{o.ToString()}");
        }
        
        return sb.ToString();
    }

    public int CompareTo(object obj)
    {
        // Any non-RoutePath, including a boxed null, sorts before this path rather than throwing a
        // type error.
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

    private bool Load(Stream fileData, out IDictionary<string, IniSection> loadFrom)
    {
        using (var reader = new StreamReader(fileData))
        {
            bool error = false;
            
            Dictionary<string, IniSection> newInfo = new Dictionary<string, IniSection>();
            FileIniDataParser ppp = new FileIniDataParser();
            KeyDataCollection type;
            
            foreach (SectionData section in ((StreamIniDataParser)ppp).ReadData(reader).Sections)
            {
                type = section.Keys;
                Dictionary<string, string> tempCollection = new Dictionary<string, string>();
                
                foreach (KeyData key in type) {
                    // Add throws on a repeated key within one section, and the section Add below
                    // throws on a repeated section name.
                    tempCollection.Add(key.KeyName, key.Value);
                }
                
                newInfo.Add(section.SectionName, new IniSection()
                {
                    SectionName = section.SectionName,
                    Keys = tempCollection
                });
            }

            loadFrom = newInfo;

            return error;
        }
    }

    private bool Load(string data, out IDictionary<string, IniSection> loadFrom)
    {
        using (MemoryStream coolAF = new MemoryStream())
        {
            using (StreamWriter coolAW = new StreamWriter(coolAF))
            {
                coolAW.Write(data);
                coolAW.Flush();
                // Rewinds the stream so the parser reads the text just written instead of starting
                // at the end.
                coolAF.Position = 0;
                return Load(coolAF, out loadFrom);
            }
        }
    }

    public bool Load(out IDictionary<string, IniSection> loadFrom)
    {
        bool to;
        // A file on disk takes priority; the bundled resource is read only when no file exists at
        // FilePath.
        if (File.Exists(FilePath))
        {
            using (FileStream stream = File.OpenRead(FilePath))
            {
                to = Load(stream, out loadFrom);
            }
        }
        else
        {
            // Resources.Load returns null when the resource is missing, so the next line then
            // throws.
            TextAsset DEFAULT = Resources.Load<TextAsset>(ResourceName);
            to = Load(DEFAULT.text, out loadFrom);
        }

        return to;
    }
    
    public IniSettingsLoader(string path, string defaultPath)
    {
        _defaultFilePath = defaultPath;
        filePath = path;
    }
}

public class IniSection
{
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
    
    private Dictionary<Pattern, RouteNode> _objectIndex;

    /// <summary>
    /// Created on first access, so callers can add children without a null check.
    /// </summary>
    public Dictionary<Pattern, RouteNode> Children
    {
        get =>
            _objectIndex ?? (_objectIndex = new Dictionary<Pattern, RouteNode>());
    }
    
    #endregion
    
    #region Specific type dictionary

    private Dictionary<Pattern, Dictionary<KeyKind, string>> _objectData;

    public Dictionary<Pattern, Dictionary<KeyKind, string>> Values
    {
        get => _objectData ?? (_objectData =
            new Dictionary<Pattern, Dictionary<KeyKind, string>>());
        set => _objectData = value;
    }
    #endregion
}

#endregion
