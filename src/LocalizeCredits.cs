/*
 * Awake fills the credits label from the "credits" text resource and then translates it. Each line
 * starting with '%' is replaced by the translation of the rest of the line, looked up in a
 * language table that is loaded from a per-language ".yaml" file in persistent data.
 */
using System.Text;
using UnityEngine;
#pragma warning disable 1591

public class LocalizeCredits : UnityEngine.MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI creditsText;

    private void Awake()
    {
        creditsText.text = Resources.Load<TextAsset>("credits").text;
        LocalizeLines();
        // The component removes itself, so the work runs once.
        Destroy(this);
    }

    private void LocalizeLines()
    {
        LanguageTable languageTable = LanguageLoader.Load();
        string languageCode;
        if (!languageTable.LanguageCodes.TryGetValue(LocalizationManager.Instance.CurrentLanguage, out languageCode))
        {
            // Fall back to "en" when the current language has no code.
            languageCode = "en";
        }
        string languageFilePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, languageCode + ".yaml");
        languageTable.LoadResource<IniSettingsLoader>(languageFilePath, languageCode, languageCode, RoutePath.FromSegments(new Pattern[] { Pattern.FromString("CREDITS") }), false);
        var localizedText = new System.Text.StringBuilder();
        using (var reader = new System.IO.StringReader(creditsText.text))
        {
            string line;
            do
            {
                line = reader.ReadLine();
                // The empty check keeps line[0] from failing on blank lines and on the final null,
                // which only adds a trailing line break.
                if (!string.IsNullOrEmpty(line) && line[0] == '%')
                {
                    line = languageTable.Translate(line.Substring(1), null);
                }
                localizedText.AppendLine(line);
            }
            while (line != null);
        }
        creditsText.text = localizedText.ToString();
    }
}
