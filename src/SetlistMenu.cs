/*
 * Shows a setlist panel listing the songs held in three parallel SongLibrary lists (song, speed,
 * suffix), tracks their total play time in milliseconds, and opens and closes through an Animator.
 * AddSong, RemoveLastSongPercent and ClearSetlist change those lists and the running length. A
 * ClampScroll method then sets the visible row count and offset, and RefreshView writes the rows.
 * idleTimer, advanced in Update, brings a hidden panel back after two seconds. CloseRoutine plays
 * the close animation and deactivates the object, and isClosing lets a song added meanwhile cancel
 * that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SetlistMenu : BaseMenu
{
    [SerializeField]
    private Text[] placeTexts;

    [SerializeField]
    private Text lengthText;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private SetlistTipSwitcher tipSwitcher;

    [SerializeField]
    private UnityEngine.Animator animator;

    /// <summary>
    /// Total play time in milliseconds: each song's length divided by its speed fraction.
    /// </summary>
    private int setlistLength;

    public float idleTimer;

    private bool isClosing;

    public void AddSong(SongEntry song, int speed = 100, string suffix = "")
    {
        // Cancels a running CloseRoutine so the panel isn't deactivated right after this song is
        // added.
        if (isClosing)
        {
            StopAllCoroutines();
            isClosing = false;
        }
        if (!base.isActiveAndEnabled)
        {
            ApplyTitle();
            base.gameObject.SetActive(value: true);
            ClearSetlist(animate: false);
        }
        tipSwitcher.ApplySetlistTips();
        SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Add(song);
        SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ.Add(speed);
        SongLibrary.ʵʵʿʹʽʹʼʵʶʸʳ.Add(suffix);
        // A faster speed shortens play time: a 180000 ms song at speed 150 adds 180000 / 1.5 =
        // 120000.
        setlistLength += (int)(song.songLength / ((float)speed / 100f));
        ClampScrollToZero();
        ʷʺˀʸʾʺʽʴʻʳʶ();
        RefreshView();
    }

    protected override void RefreshView()
    {
        int songIndex = ʻʳˀʼʿʽʹʲʼʾʷ;
        bool anyShown = false;
        for (int i = 0; i < textObjects.Length; i++)
        {
            // Rows past the visible count are blanked so entries from a longer earlier list don't
            // linger.
            if (i >= ˀʸʳʷʳʺʻʴʴʿʵ)
            {
                textObjects[i].text = "";
                placeTexts[i].text = "";
            }
            else
            {
                // Speed 150 with suffix "B" gives "Name (150%) - B"; speed 100 with an empty
                // suffix gives just the name.
                textObjects[i].text = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ[songIndex].Name.ˁʴʿˁʾʹʶʷʵʷʵ + ((SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ[songIndex] != 100) ? (" (" + SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ[songIndex] + "%)") : "") + ((SongLibrary.ʵʵʿʹʽʹʼʵʶʸʳ[songIndex] != "") ? (" - " + SongLibrary.ʵʵʿʹʽʹʼʵʶʸʳ[songIndex]) : "");
                placeTexts[i].text = (songIndex + 1).ToString() + ".";
                songIndex++;
                anyShown = true;
            }
        }
        if (anyShown)
        {
            ShowPanel();
        }
        // Integer division drops the leftover milliseconds, so 125999 becomes 125000 before
        // conversion.
        lengthText.text = string.Format(LocalizationManager.Instance.GetLanguageText("SETLIST LENGTH") + ": {0:hh:mm:ss}", TimeSpan.FromMilliseconds(setlistLength / 1000 * 1000).ToString());
    }

    public override void ClampScrollToOne()
    {
        ˀʸʳʷʳʺʻʴʴʿʵ = textObjects.Length;
        if (SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count > ˀʸʳʷʳʺʻʴʴʿʵ)
        {
            ʶʹʶʴʿʴˁʿʼʸʶ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - ˀʸʳʷʳʺʻʴʴʿʵ;
            return;
        }
        ˀʸʳʷʳʺʻʴʴʿʵ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count;
        ʶʹʶʴʿʴˁʿʼʸʶ = 1;
    }

    public override void ClampScrollToZero()
    {
        // With 10 rows and 12 songs, the count stays 10 and the offset becomes 2. With 4 songs,
        // the count becomes 4 and the offset 0. The other clamp variants differ only in the offset
        // they set when the songs fit.
        ˀʸʳʷʳʺʻʴʴʿʵ = textObjects.Length;
        if (SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count > ˀʸʳʷʳʺʻʴʴʿʵ)
        {
            ʶʹʶʴʿʴˁʿʼʸʶ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - ˀʸʳʷʳʺʻʴʴʿʵ;
            return;
        }
        ˀʸʳʷʳʺʻʴʴʿʵ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count;
        ʶʹʶʴʿʴˁʿʼʸʶ = 0;
    }

    public override void ClampScrollToZeroAlt()
    {
        ˀʸʳʷʳʺʻʴʴʿʵ = textObjects.Length;
        if (SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count > ˀʸʳʷʳʺʻʴʴʿʵ)
        {
            ʶʹʶʴʿʴˁʿʼʸʶ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - ˀʸʳʷʳʺʻʴʴʿʵ;
            return;
        }
        ˀʸʳʷʳʺʻʴʴʿʵ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count;
        ʶʹʶʴʿʴˁʿʼʸʶ = 0;
    }

    protected override void Update()
    {
        idleTimer += Time.deltaTime;
        // ShowPanel doesn't reset the timer, so past two seconds this calls it every frame until
        // HidePanel zeroes it.
        if (idleTimer > 2f)
        {
            ShowPanel();
        }
    }

    public override void ClampScrollToOneAlt()
    {
        ˀʸʳʷʳʺʻʴʴʿʵ = textObjects.Length;
        if (SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count > ˀʸʳʷʳʺʻʴʴʿʵ)
        {
            ʶʹʶʴʿʴˁʿʼʸʶ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - ˀʸʳʷʳʺʻʴʴʿʵ;
            return;
        }
        ˀʸʳʷʳʺʻʴʴʿʵ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count;
        ʶʹʶʴʿʴˁʿʼʸʶ = 1;
    }

    public void ApplyTitle()
    {
        titleText.text = CurrentSetlist.ʼʽʾʻʲʸˀʶʺʹʷ;
        ShowPanel();
    }

    public override void ClampScrollToOneLoop()
    {
        ˀʸʳʷʳʺʻʴʴʿʵ = textObjects.Length;
        if (SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count > ˀʸʳʷʳʺʻʴʴʿʵ)
        {
            ʶʹʶʴʿʴˁʿʼʸʶ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - ˀʸʳʷʳʺʻʴʴʿʵ;
            return;
        }
        ˀʸʳʷʳʺʻʴʴʿʵ = SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count;
        ʶʹʶʴʿʴˁʿʼʸʶ = 1;
    }

    private void RecalculateLength()
    {
        setlistLength = 0;
        for (int i = 0; i < SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count; i++)
        {
            setlistLength += (int)(SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ[i].songLength / ((float)SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ[i] * 0.01f));
        }
    }

    private IEnumerator CloseRoutine()
    {
        isClosing = true;
        tipSwitcher.ApplyNormalTipsWrap();
        animator.SetTrigger("Close");
        // Gives the Close animation 0.3 s to play before the object is deactivated.
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActive(value: false);
        isClosing = false;
    }

    public void RemoveLastSongPercent()
    {
        // Needs at least one song, because on an empty list the Count - 1 index is -1 and the
        // indexer throws. The length is subtracted with the same formula AddSong used, before
        // removal.
        setlistLength -= (int)(SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ[SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - 1].songLength / ((float)SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ[SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ.Count - 1] / 100f));
        SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.RemoveAt(SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count - 1);
        SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ.RemoveAt(SongLibrary.ʲʵʵʼʸʶʹʹʷʺʼ.Count - 1);
        SongLibrary.ʵʵʿʹʽʹʼʵʶʸʳ.RemoveAt(SongLibrary.ʵʵʿʹʽʹʼʵʶʸʳ.Count - 1);
        ClampScrollToZero();
        ˁʳʼʶʽʶʿʷʻʵʻ();
        RefreshView();
        if (SongLibrary.ʴʾʵʶʻʴʶʹʵʷʽ.Count == 0 || ˀʸʳʷʳʺʻʴʴʿʵ == 0)
        {
            // Plays the close animation only when not connected.
            ClearSetlist(!CHNetManager.Instance.IsConnected);
        }
    }

    public void ShowPanel()
    {
        animator.SetBool("isHidden", value: false);
    }

    protected override void Start()
    {
    }

    public void HidePanel()
    {
        idleTimer = 0f;
        animator.SetBool("isHidden", value: true);
    }

    public void OpenSetlistAlt()
    {
        base.gameObject.SetActive(value: true);
        tipSwitcher.ApplySetlistTips();
        ApplyTitle();
        ClampScrollToZero();
        setlistLength = 0;
        RecalculateLength();
        // Starts the view at the clamp offset: 12 songs in 10 rows start at index 2, showing
        // entries 3 to 12.
        ʻʳˀʼʿʽʹʲʼʾʷ = ʶʹʶʴʿʴˁʿʼʸʶ;
        RefreshView();
    }

    public void ReloadView()
    {
        RecalculateLength();
        ClampScrollToZero();
        RefreshView();
    }

    public void ClearSetlist(bool animate = true)
    {
        SongLibrary.ʴʿʽˁˀʼʷʴˀʴˁ();
        CurrentSetlist.ʼʽʾʻʲʸˀʶʺʹʷ = null;
        setlistLength = 0;
        setlistLength = (ʻʳˀʼʿʽʹʲʼʾʷ = 0);
        // With animation the method returns before refreshing, so the old rows stay visible while
        // the panel closes.
        if (animate)
        {
            StartCoroutine(CloseRoutine());
            return;
        }
        ClampScrollToZero();
        ˁʳʼʶʽʶʿʷʻʵʻ();
        RefreshView();
    }
}
