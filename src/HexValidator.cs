/*
 * Accepts a typed character only when inserting it at the caret leaves at most six hex digits,
 * checked case-insensitively; lowercase letters pass but are stored as typed.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "Input Field Validator", menuName = "Clone Hero/Hex Color Input Field Validator")]
public class HexValidator : TMP_InputValidator
{
    public override char Validate(ref string text, ref int pos, char ch)
	{
		Match match = Regex.Match((text.Insert(pos, ch.ToString())).ToUpperInvariant(), "^[0123456789ABCDEF]{0,6}$");
		string newText = text.Insert(pos, ch.ToString());
		if (match.Success && match.Value.Length == newText.Length)
		{
			text = text.Insert(pos, ch.ToString());
			pos += 1;
			return ch;
		}
		// Returning the null character rejects the keystroke, leaving text and pos unchanged.
		return '\0';
	}
}
