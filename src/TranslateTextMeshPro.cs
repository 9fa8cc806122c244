/*
 * Writes LocalizationManager's text for m_Key into the TMP_Text on the same object. When the
 * manager is ready, the text is applied at once. Otherwise a coroutine waits, polling each frame
 * for an instance that reports IsReady, and then applies GetLanguageText. The key comes only from
 * m_Key and is never read from the label's current text. OnEnable and Start both apply it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TranslateTextMeshPro : MonoBehaviour
{
    /// <summary>
    /// Passed to the manager as is, with no fallback to the label's text when blank.
    /// </summary>
    [LocalizationKey]
    public string m_Key;
    /// <summary>
    /// Cached on first use with GetComponent&lt;TMP_Text&gt;.
    /// </summary>
    private TMP_Text _text;

    public void RefreshLocalizeText()
    {
        if (
            LocalizationManager.Instance != null &&
            LocalizationManager.Instance.IsReady
            )
        {
            if (_text == null)
                _text = GetComponent<TMP_Text>();
            _text.text =
                LocalizationManager.Instance
                    .GetLanguageText(m_Key);
        }
        else
            StartCoroutine(RefreshLocalizationCoroutine());
    }

    private IEnumerator WaitingLoadedLocalizationCoroutine()
    {
        // Reads Instance again on each poll, so a manager made after this enable is waited for.
        yield return new WaitUntil(() => LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady);
        if (_text == null)
            _text = GetComponent<TMP_Text>();
        _text.text =
            LocalizationManager.Instance
                .GetLanguageText(m_Key);
    }

    public void UpdateLocalizeText()
    {
        if (
            LocalizationManager.Instance != null &&
            LocalizationManager.Instance.IsReady
            )
        {
            if (_text == null)
                _text = GetComponent<TMP_Text>();
            _text.text =
                LocalizationManager.Instance
                    .GetLanguageText(m_Key);
        }
        else
            StartCoroutine(WaitingLoadedLocalizationCoroutine());
    }

    /// <summary>
    /// When ready, this writes GetTextOrKey, checking GetReadyState; if deferred, the coroutine
    /// waits on IsReady and writes GetLanguageText instead.
    /// </summary>
    public void UpdateTextOrKey()
    {
        if (
            LocalizationManager.Instance != null &&
            LocalizationManager.Instance.GetReadyState()
            )
        {
            if (_text == null)
                _text = GetComponent<TMP_Text>();
            _text.text =
                LocalizationManager.Instance
                    .GetTextOrKey(m_Key);
        }
        else
            StartCoroutine(SetLocalizationCoroutine());
    }

    /// <summary>
    /// Same wait-and-apply as the other coroutines; the final yield break only ends the iterator.
    /// </summary>
    private IEnumerator SetLocalizationCoroutine()
    {
        yield return new WaitUntil(() => LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady);
        if (_text == null)
            _text = GetComponent<TMP_Text>();
        _text.text =
            LocalizationManager.Instance
                .GetLanguageText(m_Key);
        yield break;
    }

    /// <summary>
    /// Runs on every enable, so the label picks up a language chosen while it was inactive.
    /// </summary>
    private void OnEnable()
    {
        UpdateLocalizeText();
    }

    /// <summary>
    /// On first activation this follows OnEnable, so the text is applied a second time.
    /// </summary>
    private void Start()
    {
        UpdateLocalizeText();
    }

    private IEnumerator RefreshLocalizationCoroutine()
    {
        yield return new WaitUntil(() => LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady);
        if (_text == null)
            _text = GetComponent<TMP_Text>();
        _text.text =
            LocalizationManager.Instance
                .GetLanguageText(m_Key);
        yield break;
    }
}
