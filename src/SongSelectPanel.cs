using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongSelectPanel : MonoBehaviour
{
	public void Hide()
	{
		starCount.enabled = false;
		star.enabled = false;
		percentText.enabled = false;
		FCImage.enabled = false;
	}

	public void SetScore(ScoreRecord score)
	{
		// An Instrument value of -1 means no instrument was played, so every element is hidden and
		// the star and full-combo branches are skipped.
		if ((int)score.Instrument == -1)
		{
			Hide();
			return;
		}
		if (score.Stars <= 0)
		{
			star.enabled = false;
			starCount.enabled = false;
		}
		else
		{
			star.enabled = true;
			starCount.enabled = true;
			// The shown count is capped at 7.
			starCount.text = Mathf.Min((int)score.Stars, 7).ToString();
		}
		if (score.IsFullCombo)
		{
			percentText.enabled = false;
			FCImage.enabled = true;
		}
		else
		{
			FCImage.enabled = false;
			percentText.enabled = true;
			percentText.text = score.Accuracy.ToString() + "%";
		}
	}

	[SerializeField]
	private Image star;

	[SerializeField]
	private TextMeshProUGUI percentText;

	[SerializeField]
	private TextMeshProUGUI starCount;

	[SerializeField]
	private Image FCImage;
}
