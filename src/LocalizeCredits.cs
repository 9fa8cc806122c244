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
        Destroy(this);
    }

    private void LocalizeLines()
    {
        LanguageTable languageTable = LanguageLoader.Load();
        string text;
        if (!languageTable.LanguageCodes.TryGetValue(LocalizationManager.Instance.CurrentLanguage, out text))
        {
            text = "en";
        }
        string languageFilePath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, text + ".yaml");
        languageTable.LoadResource<IniSettingsLoader>(languageFilePath, text, text, RoutePath.FromSegments(new Pattern[] { Pattern.FromString("CREDITS") }), false);
        var t2 = new System.Text.StringBuilder();
        using (var str = new System.IO.StringReader(creditsText.text))
        {
            string line;
            do
            {
                line = str.ReadLine();
                if (!string.IsNullOrEmpty(line) && line[0] == '%')
                {
                    line = languageTable.Translate(line.Substring(1), null);
                }
                t2.AppendLine(line);
            }
            while (line != null);
        }
        creditsText.text = t2.ToString();
    }
}
