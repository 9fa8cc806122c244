/*
 * Polls the BuildCheck on the same GameObject every frame. Once LatestBuild is set, it fills the
 * sibling Text with the localized "buildUpdateText" template, shows that Text when an update is
 * available, and opens the download link on F12.
 */
using UnityEngine;
using UnityEngine.UI;


public class BuildHyperlink : MonoBehaviour
{

	BuildCheck buildCheck;
	Text buildText;
	bool textShown;

	private void ShowUpdateText()
	{
		string text = LocalizationManager.Instance.GetLanguageText("buildUpdateText");
		string version = buildCheck.LatestBuild.ToDisplayString();

		text = text.Replace("%version%", version);
		// The template marks line breaks with "%n".
		text = text.Replace("%n", "\n");

		buildText.text = text;
		textShown = true;
	}

	//If we're just checking for an update
	void Update()
	{
		if (!textShown && buildCheck.LatestBuild != null)
		{
			ShowUpdateText();
		}

		if (!buildText.enabled && buildCheck.UpdateAvailable)
		{
			buildText.enabled = true;
		}

		if (buildText.enabled && Input.GetKeyDown(KeyCode.F12))
		{
			Application.OpenURL(buildCheck.LatestBuild.download);
		}
	}

	void Start()
	{
		buildCheck = GetComponent<BuildCheck>();
		buildText = GetComponent<Text>();
	}
}
