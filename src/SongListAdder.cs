/*
 * Fills a scroll list with copies of a panel prefab and hands the parts of those panels to a
 * SongSelect screen. Several builder methods spawn the copies under PanelContainer. All of them
 * share the isInitialized flag, so only the first build that runs has any effect. The IsReady and
 * CanProceed methods run a build on their first call and then return a fixed true or false. The
 * Arrange methods walk the active children of PanelContainer and pick text, scroller and image
 * components by their position in each panel. They pass these to SelectScreen as parallel arrays
 * and stretch ScrollContent down to the lowest panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongListAdder : MonoBehaviour
{
    /// <summary>
    /// Sets how many copies a build makes. The FromZero builders and ResetListFromZero make this
    /// many; BuildListFromOne and InitializeListOnce make one fewer, e.g. 14 for the default 15.
    /// </summary>
    public int InstanceCount = 15;

    /// <summary>
    /// Every builder reads a LayoutElement from this prefab, so it must carry one or the build
    /// throws.
    /// </summary>
    public GameObject PanelPrefab;
    /// <summary>
    /// Spawned copies are parented here, and the Arrange methods scan only the direct children of
    /// this object.
    /// </summary>
    public GameObject PanelContainer;

    public SongSelect SelectScreen;
    public List<GameObject> spawnedPanels;

    /// <summary>
    /// Must carry both a CanvasScaler and a RectTransform, because every builder reads them through
    /// GetComponent.
    /// </summary>
    [SerializeField]
    private Canvas mainCanvas;
    public RectTransform PanelAnchor;
    /// <summary>
    /// The Arrange methods change only the height of this rect and keep its current width.
    /// </summary>
    public RectTransform ScrollContent;

    /// <summary>
    /// Filled by whichever builder runs first.
    /// </summary>
    private RectTransform canvasRect; //canvas rectransform
    private float panelHeight; //height for objects
    private Vector2 referenceResolution; //canvas referenceResolution

    /// <summary>
    /// Shared guard for every builder. Nothing here sets it back to false, so at most one batch of
    /// copies is ever spawned per component.
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// Builds with BuildListFromOne on the first call and returns true whether or not a build ran.
    /// </summary>
    public bool IsReady()
    {
        if (!isInitialized) { //Add new list objects
            BuildListFromOne();
        }
        return true;
    }

    public void ArrangeSongPanels()
    {
        // panels.Count is still zero here, so the lists below start with no reserved capacity.
        // Each active child adds exactly one entry to every list, so the same index means the same
        // panel in all of them.
        List<SongSelectPanel> panels = new List<SongSelectPanel>(PanelContainer.transform.childCount);
        List<TextMeshProUGUI> buttonTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> titleTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> artistTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> publisherTexts = new List<TextMeshProUGUI>(panels.Count);
        List<ScrollingText> titleScrollers = new List<ScrollingText>(panels.Count);
        List<ScrollingText> artistScrollers = new List<ScrollingText>(panels.Count);
        List<Image> backgrounds = new List<Image>(panels.Count);
        List<Image> artImages = new List<Image>(panels.Count);
        // Keeps the smallest anchored y seen, starting from 1835. If the lowest active panel sits
        // at -2000, lowestY ends at -2000.
        Single lowestY = 1835f;
        foreach (Transform t in PanelContainer.transform)
        {
            if (t.gameObject.activeSelf)
            {
                // GetComponentsInChildren includes the panel root and walks its descendants in
                // hierarchy order, skipping inactive ones by default. The indices below therefore
                // depend on the prefab layout. A panel with fewer than 9 texts or 6 images throws
                // IndexOutOfRangeException here.
                TextMeshProUGUI[] texts = t.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                Image[] images = t.gameObject.GetComponentsInChildren<Image>();
                panels.Add(t.gameObject.GetComponentInChildren<SongSelectPanel>());


                buttonTexts.Add(texts[0]);

                titleScrollers.Add(texts[1].GetComponent<ScrollingText>());
                titleTexts.Add(texts[1]);

                artistScrollers.Add(texts[2].GetComponent<ScrollingText>());
                publisherTexts.Add(texts[8]);

                artistTexts.Add(texts[2]);

                backgrounds.Add(images[0]);
                artImages.Add(images[5]);

                // The as-cast gives null for a child that is not a RectTransform, and reading it
                // then throws. Every child must therefore be a UI element.
                if ((t as RectTransform).anchoredPosition.y < lowestY)
                {
                    lowestY = (t as RectTransform).anchoredPosition.y;
                }
            }
        }

        // The arrays keep the child order of PanelContainer, so entry k of each array refers to
        // the same panel.
        SelectScreen.ˀʷʺʿʻʶʶʴʶʽʶ = panels.ToArray();
        SelectScreen.ʵʶʿˁʵʽʻʶˁʷˁ(titleTexts.ToArray(), artistTexts.ToArray(), titleScrollers.ToArray(), artistScrollers.ToArray(), artImages.ToArray(), publisherTexts.ToArray());
        SelectScreen.ʻʲʻʽʴʲˀˁʹˀʲ(buttonTexts.ToArray());
        SelectScreen.ʷʺʳʲʷʸʻʺʾˀʲ = backgrounds.ToArray();

        // Mathf.Abs makes the height positive. Lowest y -2000 gives 2000 + 764 = 2764. If no panel
        // is below 1835, the height is 1835 + 764 = 2599. A positive lowest y of 100 gives 864.
        ScrollContent.sizeDelta = new Vector2(ScrollContent.sizeDelta.x, Mathf.Abs(lowestY) + 764);

    }

    /// <summary>
    /// Works like ArrangeSongPanels with other child indices. Both scroller lists take texts[1],
    /// publisher is texts[7], artist is texts[8] and the background is images[1]. It starts from
    /// 1867 and adds 1110.
    /// </summary>
    public void ArrangeSongPanelsAlt()
    {
        List<SongSelectPanel> panels = new List<SongSelectPanel>(PanelContainer.transform.childCount);
        List<TextMeshProUGUI> buttonTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> titleTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> artistTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> publisherTexts = new List<TextMeshProUGUI>(panels.Count);
        List<ScrollingText> titleScrollers = new List<ScrollingText>(panels.Count);
        List<ScrollingText> artistScrollers = new List<ScrollingText>(panels.Count);
        List<Image> backgrounds = new List<Image>(panels.Count);
        List<Image> artImages = new List<Image>(panels.Count);
        Single lowestY = 1867; 
        foreach (Transform t in PanelContainer.transform)
        {
            if (t.gameObject.activeSelf)
            {
                TextMeshProUGUI[] texts = t.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                Image[] images = t.gameObject.GetComponentsInChildren<Image>();
                panels.Add(t.gameObject.GetComponentInChildren<SongSelectPanel>());


                buttonTexts.Add(texts[0]);

                titleScrollers.Add(texts[1].GetComponent<ScrollingText>());
                titleTexts.Add(texts[1]);

                artistScrollers.Add(texts[1].GetComponent<ScrollingText>());
                publisherTexts.Add(texts[7]);

                artistTexts.Add(texts[8]);

                backgrounds.Add(images[1]);
                artImages.Add(images[5]);

                if ((t as RectTransform).anchoredPosition.y < lowestY)
                {
                    lowestY = (t as RectTransform).anchoredPosition.y;
                }
            }
        }
        SelectScreen.ˀʷʺʿʻʶʶʴʶʽʶ = panels.ToArray();
        SelectScreen.ʵʶʿˁʵʽʻʶˁʷˁ(titleTexts.ToArray(), artistTexts.ToArray(), titleScrollers.ToArray(), artistScrollers.ToArray(), artImages.ToArray(), publisherTexts.ToArray());
        SelectScreen.ʻʲʻʽʴʲˀˁʹˀʲ(buttonTexts.ToArray());
        SelectScreen.ʷʺʳʲʷʸʻʺʾˀʲ = backgrounds.ToArray();
        // A lowest panel at -500 gives 500 + 1110 = 1610.
        ScrollContent.sizeDelta = new Vector2(ScrollContent.sizeDelta.x, Mathf.Abs(lowestY) + 1110);
    }

    /// <summary>
    /// Works like ArrangeSongPanels with other indices. The button text is texts[1] and the title
    /// is texts[0]. Both scrollers take texts[1], publisher is texts[6], artist is texts[8],
    /// background is images[1] and art is images[4].
    /// </summary>
    public void ArrangeSongPanelsFlat()
    {

        List<SongSelectPanel> panels = new List<SongSelectPanel>(PanelContainer.transform.childCount);
        List<TextMeshProUGUI> buttonTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> titleTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> artistTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> publisherTexts = new List<TextMeshProUGUI>(panels.Count);
        List<ScrollingText> titleScrollers = new List<ScrollingText>(panels.Count);
        List<ScrollingText> artistScrollers = new List<ScrollingText>(panels.Count);
        List<Image> backgrounds = new List<Image>(panels.Count);
        List<Image> artImages = new List<Image>(panels.Count);
        Single lowestY = 1354;
        foreach (Transform t in PanelContainer.transform)
        {
            if (t.gameObject.activeSelf)
            {
                TextMeshProUGUI[] texts = t.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                Image[] images = t.gameObject.GetComponentsInChildren<Image>();
                panels.Add(t.gameObject.GetComponentInChildren<SongSelectPanel>());


                buttonTexts.Add(texts[1]);

                titleScrollers.Add(texts[1].GetComponent<ScrollingText>());
                titleTexts.Add(texts[0]);

                artistScrollers.Add(texts[1].GetComponent<ScrollingText>());
                publisherTexts.Add(texts[6]);

                artistTexts.Add(texts[8]);

                backgrounds.Add(images[1]);
                artImages.Add(images[4]);

                if ((t as RectTransform).anchoredPosition.y < lowestY)
                {
                    lowestY = (t as RectTransform).anchoredPosition.y;
                }
            }
        }
        SelectScreen.ˀʷʺʿʻʶʶʴʶʽʶ = panels.ToArray();
        SelectScreen.ʵʶʿˁʵʽʻʶˁʷˁ(titleTexts.ToArray(), artistTexts.ToArray(), titleScrollers.ToArray(), artistScrollers.ToArray(), artImages.ToArray(), publisherTexts.ToArray());
        SelectScreen.ʻʲʻʽʴʲˀˁʹˀʲ(buttonTexts.ToArray());
        SelectScreen.ʷʺʳʲʷʸʻʺʾˀʲ = backgrounds.ToArray();
        // Starts from 1354 and adds 62. A lowest panel at -300 gives 362.
        ScrollContent.sizeDelta = new Vector2(ScrollContent.sizeDelta.x, Mathf.Abs(lowestY) + 62);

    }

    /// <summary>
    /// Builds with BuildListFromZero on the first call and returns false every time.
    /// </summary>
    public bool IsReadyDeferred()
    {
        if (!isInitialized) { //Add new list objects
            BuildListFromZero();
        }
        return false;
    }
    /// <summary>
    /// Builds with BuildListZeroStep on the first call and returns false every time.
    /// </summary>
    public bool IsReadyDeferredAlt()
    {
        if (!isInitialized) { //Add new list objects
            BuildListZeroStep();
        }
        return false;
    }

    /// <summary>
    /// Works like the other Arrange methods but reads only texts[0] to texts[3] and images[0] and
    /// images[4]. Each panel therefore needs at least 4 texts and 5 images. The button texts go to
    /// ˁʻʸʹˁʽʿʻʴʿʽ instead of ʻʲʻʽʴʲˀˁʹˀʲ.
    /// </summary>
    public void ArrangeSongPanelsNegative()
    {

        List<SongSelectPanel> panels = new List<SongSelectPanel>(PanelContainer.transform.childCount);
        List<TextMeshProUGUI> buttonTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> titleTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> artistTexts = new List<TextMeshProUGUI>(panels.Count);
        List<TextMeshProUGUI> publisherTexts = new List<TextMeshProUGUI>(panels.Count);
        List<ScrollingText> titleScrollers = new List<ScrollingText>(panels.Count);
        List<ScrollingText> artistScrollers = new List<ScrollingText>(panels.Count);
        List<Image> backgrounds = new List<Image>(panels.Count);
        List<Image> artImages = new List<Image>(panels.Count);
        // Starting at -789 means lowestY never rises above -789. If every panel is higher, the
        // height is 789 + 11 = 800; a panel at -1500 gives 1511.
        Single lowestY = -789;
        foreach (Transform t in PanelContainer.transform)
        {
            if (t.gameObject.activeSelf)
            {
                TextMeshProUGUI[] texts = t.gameObject.GetComponentsInChildren<TextMeshProUGUI>();
                Image[] images = t.gameObject.GetComponentsInChildren<Image>();
                panels.Add(t.gameObject.GetComponentInChildren<SongSelectPanel>());


                buttonTexts.Add(texts[0]);

                titleScrollers.Add(texts[0].GetComponent<ScrollingText>());
                titleTexts.Add(texts[1]);

                artistScrollers.Add(texts[1].GetComponent<ScrollingText>());
                publisherTexts.Add(texts[2]);

                artistTexts.Add(texts[3]);

                backgrounds.Add(images[0]);
                artImages.Add(images[4]);

                if ((t as RectTransform).anchoredPosition.y < lowestY)
                {
                    lowestY = (t as RectTransform).anchoredPosition.y;
                }
            }
        }
        SelectScreen.ˀʷʺʿʻʶʶʴʶʽʶ = panels.ToArray();
        SelectScreen.ʵʶʿˁʵʽʻʶˁʷˁ(titleTexts.ToArray(), artistTexts.ToArray(), titleScrollers.ToArray(), artistScrollers.ToArray(), artImages.ToArray(), publisherTexts.ToArray());
        SelectScreen.ˁʻʸʹˁʽʿʻʴʿʽ(buttonTexts.ToArray());
        SelectScreen.ʷʺʳʲʷʸʻʺʾˀʲ = backgrounds.ToArray();
        ScrollContent.sizeDelta = new Vector2(ScrollContent.sizeDelta.x, Mathf.Abs(lowestY) + 11);
    }

    /// <summary>
    /// Builds with BuildListFromOne on the first call and returns false every time.
    /// </summary>
    public bool CanProceedDeferred()
    {
        if (!isInitialized) { //Add new list objects
            BuildListFromOne();
        }
        return false;
    }

    /// <summary>
    /// Behaves the same as BuildListFromOne and makes InstanceCount - 1 copies.
    /// </summary>
    public void InitializeListOnce()
    {
        if (!isInitialized)
        {
            // GetComponent returns null when the component is missing, so this line throws before
            // anything is spawned or the flag is set.
            referenceResolution = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            panelHeight = PanelPrefab.GetComponent<LayoutElement>().minHeight;

            // Starting at 1 skips one copy. With InstanceCount at 1 or below the loop never runs,
            // yet the flag is still set afterwards.
            for (Int32 i = 1; i < InstanceCount; i++)
            {
                Instantiate(PanelPrefab, PanelContainer.transform);
            }

            isInitialized = true;
        }
    }

    /// <summary>
    /// Does nothing once any builder has run. Before that, it spawns InstanceCount copies like
    /// BuildListFromZero.
    /// </summary>
    public void ResetListFromZero()
    {
        if (!isInitialized)
        {
            referenceResolution = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            panelHeight = PanelPrefab.GetComponent<LayoutElement>().minHeight;

            for (Int32 i = 0; i < InstanceCount; i++)
            {
                Instantiate(PanelPrefab, PanelContainer.transform);
            }

            isInitialized = true;
        }
    }

    /// <summary>
    /// Spawns a full InstanceCount copies, e.g. 15 by default, and caches the canvas and prefab
    /// values first.
    /// </summary>
    public void BuildListFromZero()
    {
        if (!isInitialized)
        {
            referenceResolution = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            panelHeight = PanelPrefab.GetComponent<LayoutElement>().minHeight;

            for (Int32 i = 0; i < InstanceCount; i++)
            {
                Instantiate(PanelPrefab, PanelContainer.transform);
            }

            isInitialized = true;
        }
    }

    /// <summary>
    /// Same as IsReady: builds with BuildListFromOne once and always returns true.
    /// </summary>
    public bool CanProceed()
    {
        if (!isInitialized) { //Add new list objects
            BuildListFromOne();
        }
        return true;
    }

    /// <summary>
    /// Caches the canvas and prefab values, then spawns one copy fewer than InstanceCount.
    /// </summary>
    public void BuildListFromOne()
    {
        if (!isInitialized)
        {
            referenceResolution = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            panelHeight = PanelPrefab.GetComponent<LayoutElement>().minHeight;

            // For InstanceCount 15, i runs from 1 to 14, which gives 14 new children appended
            // after any existing ones.
            for (Int32 i = 1; i < InstanceCount; i++)
            {
                Instantiate(PanelPrefab, PanelContainer.transform);
            }

            // Set only after the loop finishes. If Instantiate throws partway, the copies already
            // made stay in place and the next call spawns a full batch again.
            isInitialized = true;
        }
    }

    /// <summary>
    /// Builds with BuildListFromZero once and returns false every time.
    /// </summary>
    public bool CanProceedPending()
    {
        if (!isInitialized)
        { //Add new list objects
            BuildListFromZero();
        }
        return false;
    }

    /// <summary>
    /// Builds with BuildListFromZero once and returns true every time.
    /// </summary>
    public bool CanProceedReady()
    {
        if (!isInitialized)
        { //Add new list objects
            BuildListFromZero();
        }
        return true;
    }

    /// <summary>
    /// Same body as BuildListFromZero: a guarded one-time spawn of InstanceCount copies.
    /// </summary>
    public void BuildListZeroStep()
    {
        if (!isInitialized)
        {
            referenceResolution = mainCanvas.GetComponent<CanvasScaler>().referenceResolution;
            canvasRect = mainCanvas.GetComponent<RectTransform>();
            panelHeight = PanelPrefab.GetComponent<LayoutElement>().minHeight;

            for (Int32 i = 0; i < InstanceCount; i++)
            {
                Instantiate(PanelPrefab, PanelContainer.transform);
            }

            isInitialized = true;
        }
    }
}
