/*
 * Holds a three-component vector setting and keeps it in an INI section as three numbers under the
 * key with _x, _y and _z appended. The constructor registers the setting with Settings. ReadIni
 * loads the value, falls back to defaults for absent keys and writes those defaults back. Both
 * ReadIni and WriteIni record the stored value as the baseline that IsModified compares against,
 * while the reset methods change only the current value.
 */
using StrikeCore;

public class Vector3Setting : IGameSetting
{
	private string _key;
	public UnityEngine.Vector3 Value
	{
		get { return _value; }
		set { _value = value; }
	}
	public UnityEngine.Vector3 ʲʼʸʹʴʺʸʴʳʳʾ { get => Value; set => Value = value; }
	public UnityEngine.Vector3 GetCurrentValue() => _value;
	public void ApplyValue(UnityEngine.Vector3 value) => _value = value;
	public bool IsDefaultValue() => GetCurrentValue() == _defaultValue;

	UnityEngine.Vector3 _value;
	UnityEngine.Vector3 _defaultValue;
	UnityEngine.Vector3 _savedValue;

	/// <summary>
	/// This uses exact component equality, while IsAtDefault uses Vector3 ==, which Unity treats as
	/// an approximate comparison. Before any read or write, the baseline is the zero vector.
	/// </summary>
	public bool IsModified => !_savedValue.Equals(_value);
	public bool IsAtDefault => Value == _defaultValue;

	public Vector3Setting(SectionKey sectionKey, string key, UnityEngine.Vector3 defaultValue)
	{
		this._key = key;
		_defaultValue = defaultValue;
		_value = defaultValue;
		Settings.RegisterSetting(sectionKey, this);
	}

	public bool ReadIni(INIParser iniParser, string section)
	{
		// A missing key yields the matching default component, so an empty section loads the
		// default vector.
		float x = (float)iniParser.ReadValue(section, _key + "_x", _defaultValue.x);
		float y = (float)iniParser.ReadValue(section, _key + "_y", _defaultValue.y);
		float z = (float)iniParser.ReadValue(section, _key + "_z", _defaultValue.z);
		Value = new UnityEngine.Vector3(x, y, z);
		// The baseline is set right after loading, so IsModified is false until the value is
		// changed.
		_savedValue = _value;
		// Only absent keys are written back, so existing entries keep their file values.
		if (!iniParser.IsKeyExists(section, _key + "_x"))
		{
			iniParser.WriteValue(section, _key + "_x", (double)_defaultValue.x);
		}
		if (!iniParser.IsKeyExists(section, _key + "_y"))
		{
			iniParser.WriteValue(section, _key + "_y", (double)_defaultValue.y);
		}
		if (!iniParser.IsKeyExists(section, _key + "_z"))
		{
			iniParser.WriteValue(section, _key + "_z", (double)_defaultValue.z);
		}
		return true;
	}

	public void WriteIni(INIParser iniParser, string section)
	{
		iniParser.WriteValue(section, _key + "_x", (double)_value.x);
		iniParser.WriteValue(section, _key + "_y", (double)_value.y);
		iniParser.WriteValue(section, _key + "_z", (double)_value.z);
		// Saving moves the baseline to the current value, which clears IsModified.
		_savedValue = _value;
	}

	public void Reset() => Value = _defaultValue;
	public void SetCurrentValue(UnityEngine.Vector3 value) => ApplyValue(value);
	public void ResetToDefault() => ApplyValue(_defaultValue);
	public void RestoreDefault() => ApplyValue(_defaultValue);
}
