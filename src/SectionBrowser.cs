/*
 * Drives one reusable list menu that shows one of four lists, chosen by four mode flags: the song
 * library's section names, a two-entry options list, the song filters, or the library's folders.
 * Each Show or Reopen method sets the flags and menuStrings, then prepares paging, sets the
 * starting highlight, refreshes the selectables, forces a canvas update, and finally shows or
 * hides the GameObject. Confirm, alternate-confirm and cancel calls are routed by the same flags.
 * Section picks jump the song list, filter rows reset, enable, disable or toggle filters, and
 * folder picks move the song list's highlight. ApplyArtistAlbumLabels redraws the rows per mode,
 * localizing text and tinting active filters or coloring folder rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;
using Rewired;
using System.Linq;
using System;

public class SectionBrowser : BaseMenu
{
    /// <summary>
    /// Song list that receives section jumps, filter changes and folder highlights from this menu.
    /// </summary>
    [SerializeField] SongSelect songSelect;

    /// <summary>
    /// The flags together pick the mode: sort-select alone is the options list, season filtering
    /// alone is the section list, songs filtering alone is the filter list, and all false is the
    /// folder list. Some Show methods set several flags at once; SelectEntry checks sort-select
    /// first, then season, then songs.
    /// </summary>
    private bool openFromSeasonFiltering;
    private bool openFromSongsFiltering;
    private bool openFromSortSelect;
    /// <summary>
    /// Passed on when one menu opens another, and blocks the close, cancel and confirm shortcuts.
    /// </summary>
    private bool openFromOptions;

    public void ShowSectionMenu(bool fromOptions)
    {
        // Flags and menuStrings are set before PreparePaging because PreparePaging branches on the
        // flags. Here sort-select and season are both true, so base paging runs over the section
        // names. The menu is left inactive at the end, so this only prepares the section list.
        openFromSortSelect = true;
        openFromSeasonFiltering = true;
        openFromSongsFiltering = false;
        openFromOptions = fromOptions;
        menuStrings = SongLibrary.SectionNames;
        // Multi-language text is allowed for the section and options lists and turned off for the
        // filter and folder lists.
        allowMultiLanguage = true;

        PreparePaging();

        StartHighlight(SongLibrary.CurrentSectionIndex);

        UpdateSelectables();
        // Makes Unity rebuild the canvases now, so layout reflects the new rows in the same frame.
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(false);
    }

    public override void TryCloseMenu()
    {
        // Only a section list opened outside options commits on close; every other mode ignores
        // the call.
        if (!openFromSeasonFiltering || openFromOptions)
        {
            return;
        }
        ApplySelectedSection();
    }

    public void RefreshLabels()
    {
        // Always replaces menuStrings with the filter list, whatever the current mode, then
        // repages and redraws so added or removed filters appear.
        BuildMenuStrings();
        PreparePaging();
        ApplyArtistAlbumLabels();
    }

    public override void PreparePagingSecond()
    {
        // List modes use base paging; only folder mode sizes paging from the folder count. Unlike
        // PreparePaging, a short folder list gets maxScrollOffset 1 here: 5 folders and 8 rows
        // give visibleCount 5 and offset 1.
        if (openFromSeasonFiltering || openFromSongsFiltering || openFromSortSelect)
        {
            base.PreparePaging();
            return;
        }

        visibleCount = textObjects.Length;
        if (SongLibrary.Folders.Count > visibleCount)
        {
            maxScrollOffset = SongLibrary.Folders.Count - visibleCount;
        }
        else
        {
            visibleCount = SongLibrary.Folders.Count;
            maxScrollOffset = 1;
        }
    }

    public override void RefreshIfActive()
    {
        // Refresh is skipped only in folder mode when the library has no folders; list modes
        // always refresh.
        if (!SongLibrary.HasFolders && !openFromSortSelect && !openFromSeasonFiltering && !openFromSongsFiltering)
        {
            return;
        }
        base.RefreshIfActive();
    }

    private void ApplySelectedSection()
    {
        // Jumps the song list by the selected section's string, not its index, then hides this
        // menu.
        songSelect.JumpToSection(selectedString);
        gameObject.SetActive(false);
    }

    public void ShowSongListMenu(bool fromOptions)
    {
        // All three list flags are set, so SelectEntry routes this list through its sort-select
        // branch; the filter strings are built, but the menu stays hidden.
        openFromSortSelect = true;
        openFromSeasonFiltering = true;
        openFromSongsFiltering = true;
        openFromOptions = fromOptions;
        BuildMenuStrings();
        allowMultiLanguage = false;

        PreparePaging();

        // Starts on row 1, the second of the fixed options that BuildMenuStrings keeps at the top.
        StartHighlight(1, true);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(false);
    }

    public void ShowFilterMenu(bool fromOptions)
    {
        // Songs filtering alone gives the filter list, which opens visible with row 0 highlighted.
        openFromSortSelect = false;
        openFromSeasonFiltering = false;
        openFromSongsFiltering = true;
        openFromOptions = fromOptions;
        BuildMenuStrings();
        allowMultiLanguage = false;

        PreparePaging();

        StartHighlight(0, true);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(true);
    }

    public override void ConfirmCurrentSelection()
    {
        // Ignored for any list opened with season filtering or from options; otherwise it jumps
        // the song list to the selected folder and closes.
        if (openFromSeasonFiltering || openFromOptions)
        {
            return;
        }
        CloseToSelectedFolder();
    }

    public void ShowSongListMenuAtTop(bool fromOptions)
    {
        // Sets the same state as ShowFilterMenu; SelectEntry opens the filter list through this
        // method and SelectEntryAlt through ShowFilterMenu.
        openFromSortSelect = false;
        openFromSeasonFiltering = false;
        openFromSongsFiltering = true;
        openFromOptions = fromOptions;
        BuildMenuStrings();
        allowMultiLanguage = false;

        PreparePaging();

        StartHighlight(0, true);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(true);
    }

    private void CloseToSelectedFolder()
    {
        // selectedIndex is read as an index into SongLibrary.Folders. A descending folder is
        // highlighted at its startIndex and any other one past it: startIndex 10 gives 10 when
        // descending and 11 otherwise.
        if (SongLibrary.HasFolders)
        {
            SongFolder folder = SongLibrary.Folders[selectedIndex];
            songSelect.StartHighlight(folder.isDescending ? folder.startIndex : folder.startIndex + 1, true);
        }
        // The menu hides even when there are no folders and nothing was highlighted.
        gameObject.SetActive(false);
    }

    public void ShowEntryAt(int folderIndex, bool fromOptions)
    {
        // All flags false selects folder mode. menuStrings is left as it was, because
        // ApplyArtistAlbumLabels takes folder labels from SongLibrary.Folders.
        openFromSortSelect = false;
        openFromSeasonFiltering = false;
        openFromSongsFiltering = false;
        openFromOptions = fromOptions;
        allowMultiLanguage = false;

        PreparePaging();

        StartHighlight(folderIndex, true);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();
        gameObject.SetActive(true);
    }

    public override void SelectEntry()
    {
        // Branches are checked in the order sort-select, season, songs, then folder, so a list
        // with several flags set takes the first match. In the options branch row 0 opens the
        // section list and any other row opens the filter list. In the filter branch row 0 resets
        // filters, row 1 enables all, and later rows toggle the named filter.
        if (openFromSortSelect)
        {
            if (selectedIndex == 0)
            {
                ShowStandardMenu(openFromOptions);
            }
            else
            {
                ShowSongListMenuAtTop(openFromOptions);
            }
        }
        else if (openFromSeasonFiltering)
        {
            ApplySelectedSection();
        }
        else if (openFromSongsFiltering)
        {
            if (selectedIndex == 0)
            {
                songSelect.ResetFilters();
            }
            else if (selectedIndex == 1)
            {
                songSelect.EnableAllFilters();
            }
            else
            {
                ToggleSelectedFilter();
            }
        }
        else
        {
            CloseToSelectedFolder();
        }
    }

    /// <summary>
    /// Labels for the options list; SelectEntry only tells row 0 apart from any other row.
    /// </summary>
    private static string[] optionsMenuStrings = new string[] { "Sort Options", "Filter Options" };
    public override void PreparePaging()
    {
        // In folder mode visibleCount is capped at the folder count, and maxScrollOffset is how
        // far the window can move. For example, 12 folders in 8 rows give 8 visible and offset 4,
        // while 5 folders give 5 visible and offset 0.
        if (openFromSeasonFiltering || openFromSongsFiltering || openFromSortSelect)
        {
            base.PreparePaging();
            return;
        }

        visibleCount = textObjects.Length;
        if (SongLibrary.Folders.Count > visibleCount)
        {
            maxScrollOffset = SongLibrary.Folders.Count - visibleCount;
        }
        else
        {
            visibleCount = SongLibrary.Folders.Count;
            maxScrollOffset = 0;
        }
    }

    public void ReopenSectionMenu(bool fromOptions)
    {
        // Sets exactly the same state as ShowSectionMenu, leaving the section list prepared but
        // inactive.
        openFromSortSelect = true;
        openFromSeasonFiltering = true;
        openFromSongsFiltering = false;
        openFromOptions = fromOptions;
        menuStrings = SongLibrary.SectionNames;
        allowMultiLanguage = true;

        PreparePaging();

        StartHighlight(SongLibrary.CurrentSectionIndex);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(false);
    }

    public void ShowStandardMenu(bool fromOptions)
    {
        // Season filtering alone, so confirm and close commit the highlighted section; unlike
        // ShowSectionMenu, it clears sort-select and shows the menu.
        openFromSortSelect = false;
        openFromSeasonFiltering = true;
        openFromSongsFiltering = false;
        openFromOptions = fromOptions;
        menuStrings = SongLibrary.SectionNames;
        allowMultiLanguage = true;

        PreparePaging();

        StartHighlight(SongLibrary.CurrentSectionIndex);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(true);
    }

    public override void PreparePagingFromOne()
    {
        // Same as PreparePagingSecond: a folder list shorter than the rows gets maxScrollOffset 1.
        if (openFromSeasonFiltering || openFromSongsFiltering || openFromSortSelect)
        {
            base.PreparePaging();
            return;
        }

        visibleCount = textObjects.Length;
        if (SongLibrary.Folders.Count > visibleCount)
        {
            maxScrollOffset = SongLibrary.Folders.Count - visibleCount;
        }
        else
        {
            visibleCount = SongLibrary.Folders.Count;
            maxScrollOffset = 1;
        }
    }

    public void BuildMenuStrings()
    {
        // Each dynamic filter option is inserted, in order, from index 2 of the fixed options, so
        // the first two fixed entries stay on rows 0 and 1 and the rest follow the filters. For
        // example, fixed [A, B, C] and filters [x, y] give [A, B, x, y, C]. With fewer than two
        // fixed options and any filter present, the first Insert throws
        // ArgumentOutOfRangeException.
        List<string> categories = new List<string>(SongLibrary.FixedFilterOptions);
        int insertIndex = 2;
        foreach (string option in SongLibrary.FilterOptions)
        {
            categories.Insert(insertIndex, option);
            insertIndex++;
        }
        
        menuStrings = categories.ToArray();
    }

    public override void SelectEntryAlt()
    {
        // Same routing as SelectEntry, except that a non-zero options row opens ShowFilterMenu and
        // row 1 of the filter list disables all filters.
        if (openFromSortSelect)
        {
            if (selectedIndex == 0)
            {
                ShowStandardMenu(openFromOptions);
            }
            else
            {
                ShowFilterMenu(openFromOptions);
            }
        }
        else if (openFromSeasonFiltering)
        {
            ApplySelectedSection();
        }
        else if (openFromSongsFiltering)
        {
            if (selectedIndex == 0)
            {
                songSelect.ResetFilters();
            }
            else if (selectedIndex == 1)
            {
                songSelect.DisableAllFilters();
            }
            else
            {
                ToggleSelectedFilter();
            }
        }
        else
        {
            CloseToSelectedFolder();
        }
    }

    public override void PreparePagingFromZero()
    {
        // Matches PreparePaging, with maxScrollOffset 0 when all folders fit.
        if (openFromSeasonFiltering || openFromSongsFiltering || openFromSortSelect)
        {
            base.PreparePaging();
            return;
        }

        visibleCount = textObjects.Length;
        if (SongLibrary.Folders.Count > visibleCount)
        {
            maxScrollOffset = SongLibrary.Folders.Count - visibleCount;
        }
        else
        {
            visibleCount = SongLibrary.Folders.Count;
            maxScrollOffset = 0;
        }
    }

    public void ShowOptionsMenu(bool fromOptions)
    {
        // Sort-select alone gives the two-entry options list, opened visible on row 0.
        openFromSortSelect = true;
        openFromSeasonFiltering = false;
        openFromSongsFiltering = false;
        openFromOptions = fromOptions;
        menuStrings = optionsMenuStrings;
        allowMultiLanguage = true;

        PreparePaging();

        StartHighlight(0, true);

        UpdateSelectables();
        Canvas.ForceUpdateCanvases();

        gameObject.SetActive(true);
    }

    public override void TryCloseOnCancel()
    {
        // Same rule as TryCloseMenu: only a section list not opened from options commits its
        // highlighted section on cancel.
        if (!openFromSeasonFiltering || openFromOptions)
        {
            return;
        }
        ApplySelectedSection();
    }

    public override void RefreshWhenVisible()
    {
        // Same skip condition as RefreshIfActive.
        if (!SongLibrary.HasFolders && !openFromSortSelect && !openFromSeasonFiltering && !openFromSongsFiltering)
        {
            return;
        }
        base.RefreshWhenVisible();
    }

    public override void HideMenu()
    {
        // Only deactivates the object; the mode flags stay set until the next Show call.
        gameObject.SetActive(false);
    }

    protected override void ApplyArtistAlbumLabels()
    {
        // In the section and options modes the base labels are drawn, every background is shown,
        // and any row reading exactly Artist - Album is rebuilt from the localized Artist and
        // Album texts.
        if (openFromSeasonFiltering || openFromSortSelect)
        {
            base.ApplyArtistAlbumLabels();
            for (int i = 0; i < backgroundObjects.Length; i++)
            {
                backgroundObjects[i].enabled = true;
            }

            for (int i = 0; i < textObjects.Length; i++)
            {
                if (textObjects[i].text == "Artist - Album")
                {
                    textObjects[i].text = LocalizationManager.Instance.GetLanguageText("Artist") + " - " + LocalizationManager.Instance.GetLanguageText("Album");
                }
            }
            
            return;
        }

        if (openFromSongsFiltering)
        {
            // Filter mode translates only texts listed in TranslatableOptions; other filter names
            // stay as written.
            base.ApplyArtistAlbumLabels();
            for (int i = 0; i < backgroundObjects.Length; i++)
            {
                backgroundObjects[i].enabled = true;
            }

            for (int i = 0; i < textObjects.Length; i++)
            {
                if (textObjects[i] != null && SongLibrary.TranslatableOptions.Contains(textObjects[i].text))
                {
                    textObjects[i].text = LocalizationManager.Instance.GetLanguageText(textObjects[i].text);
                }

                // Active filters other than the highlighted row get a 75%-alpha highlight
                // background, so the cursor row keeps its own look. The untranslated name is tested.
                if (i != highlightedRow && i < visibleCount && SongLibrary.IsFilterActive(menuStrings[i + scrollOffset]))
                {
                    Color tempColour = this.highlightColor;
                    tempColour.a = 0.75f;
                    backgroundObjects[i].enabled = true;
                    backgroundObjects[i].color = tempColour;
                }
            }
            
            return;
        }

        // Folder mode draws its own rows: each visible row i shows folder i + scrollOffset in
        // upper case, and rows past visibleCount are blanked with their background off.
        for (int i = 0; i < textObjects.Length; i++)
        {
            if (i >= visibleCount)
            {
                textObjects[i].text = "";
                backgroundObjects[i].enabled = false;
            }
            else
            {
                textObjects[i].text = SongLibrary.Folders[i + scrollOffset].FolderPath.ToUpperInvariant();
                backgroundObjects[i].enabled = true;
                Color tempColour = this.defaultColor;
                tempColour.a = 1f;
                Color tempHighlight = this.highlightColor;
                tempHighlight.a = 1f;

                // The highlighted row swaps colors, taking a default background with highlight
                // text, while other rows take a highlight background with default text. Text
                // colors are forced to full alpha, but backgrounds keep their configured alpha.
                if (i == highlightedRow)
                {
                    if (backgroundObjects != null && backgroundObjects.Length != 0 && backgroundObjects[i] != null)
                    {
                        backgroundObjects[i].color = this.defaultColor;
                    }
                    if (this.textObjects[i] != null)
                    {
                        textObjects[i].color = tempHighlight;
                    }
                }
                else
                {
                    if (backgroundObjects != null && backgroundObjects.Length != 0 && backgroundObjects[i] != null)
                    {
                        backgroundObjects[i].color = this.highlightColor;
                    }
                    if (textObjects[i] != null)
                    {
                        textObjects[i].color = tempColour;
                    }
                }
            }
        }
    }

    private void ToggleSelectedFilter()
    {
        // Checks the filter by the selected row's string, adds or removes it through songSelect,
        // then redraws so the active-filter tint updates at once.
        if (SongLibrary.IsFilterActive(selectedString))
        {
            songSelect.RemoveFilter(selectedString);
        }
        else
        {
            songSelect.AddFilter(selectedString);
        }
        ApplyArtistAlbumLabels();
    }

    public void RebuildAndRefresh()
    {
        // Same steps as RefreshLabels.
        BuildMenuStrings();
        PreparePaging();
        ApplyArtistAlbumLabels();
    }
}
