using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Typed reads from a dictionary of parsed header values.
/// </summary>
public static class ConfigReader
{
	/// <summary>
	/// True when the key is present and its value is, or converts to, T; numbers convert between
	/// kinds (a whole number written as "0" reads as a float) and anything reads as a string.
	/// </summary>
	public static bool TryGetValue<T>(Dictionary<string, object> values, string key, out T value)
	{
		value = default(T);
		object raw;
		if (values == null || !values.TryGetValue(key, out raw) || raw == null)
		{
			return false;
		}
		if (raw is T typed)
		{
			value = typed;
			return true;
		}
		try
		{
			value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
			return true;
		}
		catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is OverflowException)
		{
			return false;
		}
	}
}
