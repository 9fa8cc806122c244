using System;

/// <summary>
/// Marks a field that holds a key of the language files.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LocalizationKeyAttribute : Attribute
{
}
