using System;

/// <summary>
/// Marks a method that sorts a list, so it can be offered as a sort choice.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SortOptionAttribute : Attribute
{
}
