using System.Text.RegularExpressions;
using UnityEngine;

[CreateAssetMenu(fileName = "Input Field Validator", menuName = "Clone Hero/Filename Input Field Validator")]
public class FilenameValidator : TMPro.TMP_InputValidator
{
    public override char Validate(ref string input, ref int position, char character)
    {
        string text = input.Insert(position, character.ToString());
        // The pattern is unanchored, so the length check below confirms the whole text matched: a
        // letter, then word characters or hyphens. For "1a" the match is "a", length 1 versus 2,
        // rejected.
        Match match = Regex.Match(text, "[a-zA-Z][\\w-]*");
        if (match.Success && match.Value.Length == text.Length)
        {
            input = input.Insert(position, character.ToString());
            position++;
            return character;
        }
        // The character is rejected and input stays unchanged.
        return '\0';
    }
}
