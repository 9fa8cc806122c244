/*
 * Activates the notification, sets its title to the localized "Screenshot Saved" text and shows
 * the given texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class EOSScreenshotNotification : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private Text title;

	[SerializeField]
	private RawImage image;

	public void ShowScreenshotSaved(Texture2D texture)
	{
		base.gameObject.SetActive(true);
		title.text = LocalizationManager.Instance.GetLanguageText("Screenshot Saved");
		image.texture = texture;
	}
}
