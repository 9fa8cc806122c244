using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipLanguage : MonoBehaviour
{
    /// <summary>
    /// Lookup key; when blank, the first successful apply copies the label's current text into it,
    /// so later calls translate that text.
    /// </summary>
    public string m_Format;
    private Text _text;

    public void RefreshLocalizeText()
    {
        // The ready check is skipped when Instance is null, but the wait coroutine then captures
        // that null instance and the IsReady poll throws.
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.GetReadyState())
        {
            if (_text == null) _text = GetComponent<Text>();
            // Runs before the assignment below, so the untranslated text is kept as the key and
            // not overwritten by its translation.
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.TranslateKey(m_Format);
        }
        else StartCoroutine(WaitLocalizationCoroutine());
    }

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
    /// Runs in the same frame without waiting, so it reads LocalizationManager.Instance even when
    /// it is null or not ready.
    /// </summary>
    private System.Collections.IEnumerator ApplyLocalizationCoroutine()
    {
        if (_text == null) _text = GetComponent<Text>();
        if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
        _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
        yield break;
    }

    /// <summary>
    /// Together with Start, a first enable applies the text twice; both calls go through the same
    /// ready check.
    /// </summary>
    private void OnEnable()
    {
        UpdateLocalizeText();
    }

    /// <summary>
    /// The manager instance is captured once; the wait keeps polling that object even if Instance
    /// later changes.
    /// </summary>
    private System.Collections.IEnumerator WaitLocalizationCoroutine()
    {
        var instance = LocalizationManager.Instance;
        yield return new WaitUntil(() => instance.IsReady);

        if (_text == null) _text = GetComponent<Text>();
        if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
        _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
    }

    /// <summary>
    /// Reached from OnEnable and Start, so every label that becomes active before loading finishes
    /// queues one wait coroutine per call.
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

    private System.Collections.IEnumerator WaitingLoadedLocalizationCoroutine()
    {
        var instance = LocalizationManager.Instance;
        yield return new WaitUntil(() => instance.IsReady);

        if (_text == null) _text = GetComponent<Text>();
        if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
        _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
    }

    public void ApplyLocalizeText()
    {
        // When not ready this applies immediately via the coroutine below, so it does not wait for
        // loading.
        if (LocalizationManager.Instance != null && LocalizationManager.Instance.IsReady)
        {
            if (_text == null) _text = GetComponent<Text>();
            if (string.IsNullOrWhiteSpace(m_Format)) m_Format = _text.text;
            _text.text = LocalizationManager.Instance.GetLanguageText(m_Format);
        }
        else StartCoroutine(ApplyLocalizationCoroutine());
    }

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
    /// Deferred path falls back to GetLanguageText, so a label refreshed before loading ends shows
    /// that result, not GetTextOrKey's.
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
