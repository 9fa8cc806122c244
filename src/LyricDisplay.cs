/*
 * Builds a list of lyric phrases from the chart's text events once, in Initialize, then on each
 * frame shows the phrase whose span contains the game's display time. Each phrase's start, end and
 * text live in three lists kept in step by index, and only AddPhrase fills them. Initialize turns
 * the component off when there is nothing to show or lyrics are disabled.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the song's lyrics one phrase at a time: each phrase (phrase_start to phrase_end) fades in as it begins and
/// its text is cleared when it ends. Lyrics show only with Enable Lyrics, their background only with Lyrics Background.
/// </summary>
public class LyricDisplay : MonoBehaviour
{
	public TextMeshProUGUI lyricText;

	public LyricAnimator lyricAnimator;

	public Image lyricBackground;

	public float fadeInTime = 0.2f;

	private GameManager gameManager;

	private readonly List<float> phraseStarts = new List<float>();

	private readonly List<float> phraseEnds = new List<float>();

	private readonly List<string> phraseTexts = new List<string>();

	private int phraseIndex = -1;

	public void Initialize(GameManager gameManager)
	{
		this.gameManager = gameManager;
		phraseStarts.Clear();
		phraseEnds.Clear();
		phraseTexts.Clear();
		phraseIndex = -1;
		Chart chart = gameManager.Chart;
		if (chart != null && chart.TextEvents != null)
		{
			// text is null outside a phrase, so syllables before the first phrase start, or after
			// a phrase has closed, are dropped.
			StringBuilder text = null;
			float start = 0f;
			foreach (LyricEvent lyric in chart.TextEvents)
			{
				if (lyric.Kind == LyricEvent.PhraseMarkerKind.LyricText)
				{
					if (text != null)
					{
						AppendSyllable(text, lyric.Text);
					}
					continue;
				}
				// Any marker other than a syllable closes the open phrase at the marker's own
				// time, so a phrase start without an end closes at the next start.
				float time = chart.TickToSeconds(lyric.Tick);
				if (text != null)
				{
					AddPhrase(start, time, text.ToString());
					text = null;
				}
				if (lyric.Kind == LyricEvent.PhraseMarkerKind.PhraseStart)
				{
					text = new StringBuilder();
					start = time;
				}
			}
		}
		if (lyricText != null)
		{
			lyricText.text = string.Empty;
		}
		// While enabled is false, Unity does not call Update, so the text stays empty for the
		// song.
		enabled = phraseTexts.Count > 0 && GlobalVariables.Instance.EnableLyrics;
		lyricBackground.enabled = enabled && GlobalVariables.Instance.EnableLyricsBackground;
	}

	/// <summary>
	/// A syllable ending in '-' joins the next one; '=' stands for a hyphen that shows.
	/// </summary>
	private static void AppendSyllable(StringBuilder text, string syllable)
	{
		if (text.Length > 0 && text[text.Length - 1] != '\u0001')
		{
			text.Append(' ');
		}
		if (text.Length > 0 && text[text.Length - 1] == '\u0001')
		{
			text.Length--;
		}
		bool joins = syllable.EndsWith("-");
		text.Append(syllable.TrimEnd('-').Replace('=', '-'));
		if (joins)
		{
			text.Append('\u0001');
		}
	}

	private void AddPhrase(float start, float end, string text)
	{
		// Strips a mark left behind by a phrase whose last syllable ended in '-', and skips
		// phrases that are empty after trimming.
		text = text.Replace("\u0001", string.Empty).Trim();
		if (text.Length == 0)
		{
			return;
		}
		phraseStarts.Add(start);
		phraseEnds.Add(end);
		phraseTexts.Add(text);
	}

	private void Update()
	{
		if (gameManager == null || lyricText == null)
		{
			return;
		}
		double time = gameManager.displayTime;
		int index = -1;
		// Takes the last phrase that has started by now. The loop stops at the first later start,
		// so this relies on the starts being in ascending order.
		for (int i = 0; i < phraseStarts.Count && phraseStarts[i] <= time; i++)
		{
			index = i;
		}
		// Nothing shows between phrases: with phrases [1,3) and [4,6) seconds, time 3.5 finds
		// index 0, which is past its end, so index becomes -1.
		if (index >= 0 && time >= phraseEnds[index])
		{
			index = -1;
		}
		// The text and the fade are set only when the phrase changes, so each phrase fades in once
		// instead of restarting every frame.
		if (index != phraseIndex)
		{
			phraseIndex = index;
			lyricText.text = index >= 0 ? phraseTexts[index] : string.Empty;
			if (index >= 0 && lyricAnimator != null)
			{
				lyricAnimator.ResetState();
				lyricAnimator.ConfigureAlphaOn(lyricText, 0f, 1f);
				lyricAnimator.SetDuration(fadeInTime);
			}
		}
		if (lyricAnimator != null)
		{
			lyricAnimator.TickAnimation();
		}
	}
}
