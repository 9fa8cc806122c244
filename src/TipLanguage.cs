/*
 * Fills the UI Text on the same object with text from LocalizationManager, using m_Format as the
 * lookup key. Each public method checks that the manager exists and reports ready; if so, it
 * caches the Text, takes the label's current text as the key when m_Format is blank, and writes
 * the manager's result. Otherwise it starts a coroutine that waits for the manager to exist and
 * report IsReady. Every waiting coroutine writes GetLanguageText, whichever lookup the caller
 * asked for. OnEnable and Start both apply the text, so on first activation it is set twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipLanguage : MonoBehaviour
{
    /// <summary>
    /// Once filled from the label, this stays non-blank, so later calls reuse the original key
    /// instead of the already translated text.
    /// </summary>
    public string m_Format;
    /// <summary>
    /// Fetched with GetComponent on first use and then reused.
    /// </summary>
    private Text _text;

    public void RefreshLocalizeText()
    {
        // When Instance is null or not ready, the wait coroutine polls until a ready instance
        // exists.
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.GetReadyState())
        {
            if (_text == null) _text = GetComponent<Text>();
            // Example: the label shows "menu.start" and m_Format is empty, so m_Format becomes
            // "menu.start" before the label is overwritten with its translation.
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.TranslateKey(m_Format);
        }
        else StartCoroutine(WaitLocalizationCoroutine());
    }

    /// <summary>
    /// When ready, this uses GetEntryText; the deferred path writes GetLanguageText instead.
    /// </summary>
    public void UpdateEntryText()
    {
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.GetReadyState())
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.GetEntryText(m_Format);
        }
        else StartCoroutine(WaitLocalizationCoroutine());
    }

    /// <summary>
    /// When ready, this uses LookupText; the deferred path writes GetLanguageText instead.
    /// </summary>
    public void UpdateLookupText()
    {
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.GetReadyState())
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.LookupText(m_Format);
        }
        else StartCoroutine(WaitingLoadedLocalizationCoroutine());
    }

    /// <summary>
    /// Waits until LocalizationManager.Instance exists and is ready, then applies the text.
    /// </summary>
    private System.Collections.IEnumerator ApplyLocalizationCoroutine()
    {
        // WaitUntil evaluates the condition once per frame until it is true.
        yield return new WaitUntil(() => LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady);
        if (_text == null) _text = GetComponent<Text>();
        if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
        _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
        yield break;
    }

    /// <summary>
    /// Reapplies on every enable, so a label hidden during a language change shows the current
    /// language when shown again.
    /// </summary>
    private void OnEnable()
    {
        UpdateLocalizeText();
    }

    /// <summary>
    /// The manager instance is read again on each poll, so a manager made after the label is
    /// enabled is waited for.
    /// </summary>
    private System.Collections.IEnumerator WaitLocalizationCoroutine()
    {
        yield return new WaitUntil(() => LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady);

        if (_text == null) _text = GetComponent<Text>();
        if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
        _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
    }

    /// <summary>
    /// Each not-ready call starts its own waiting coroutine, so repeated calls before loading
    /// finishes each write the text once ready.
    /// </summary>
    public void UpdateLocalizeText()
    {
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady)
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
        }
        else StartCoroutine(WaitingLoadedLocalizationCoroutine());
    }

    private void Start()
    {
        UpdateLocalizeText();
    }

    /// <summary>
    /// Polls IsReady, not GetReadyState, even when started from methods that checked GetReadyState.
    /// </summary>
    private System.Collections.IEnumerator WaitingLoadedLocalizationCoroutine()
    {
        yield return new WaitUntil(() => LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady);

        if (_text == null) _text = GetComponent<Text>();
        if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
        _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
    }

    public void ApplyLocalizeText()
    {
        // When not ready this applies through the coroutine below once loading has finished.
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady)
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
        }
        else StartCoroutine(ApplyLocalizationCoroutine());
    }

    /// <summary>
    /// When ready, this uses LookupText; the deferred path writes GetLanguageText instead.
    /// </summary>
    public void RefreshLookupText()
    {
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.GetReadyState())
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.LookupText(m_Format);
        }
        else StartCoroutine(WaitLocalizationCoroutine());
    }

    /// <summary>
    /// When ready, this writes GetTextOrKey; the deferred path writes GetLanguageText instead.
    /// </summary>
    public void ShowTextOrKey()
    {
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady)
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.GetTextOrKey(m_Format);
        }
        else StartCoroutine(WaitingLoadedLocalizationCoroutine());
    }
}
