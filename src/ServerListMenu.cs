/*
 * Lists the servers found by a browser object, and lets the player sort them, scroll a fixed pool
 * of row objects, and join or spectate one. Each enable builds a new browser, and Reset starts a
 * coroutine that clears the browser's list and calls its ʿʻʸʹʵʸʼʷʲʵʲ a set number of times with a
 * wait between calls. Update calls the browser every frame; when its list count changes,
 * UpdateItemCount recomputes the counts shared with BaseMenu and RefreshItems redraws the rows.
 * The sort methods reorder the browser's list and then redraw, while choosing an item hides this
 * menu and passes the entry on.
 */
using System.Collections;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class ServerListMenu : BaseMenu {
    /// <summary>
    /// Number of passes SearchForServers makes; with the defaults, 3 passes of 2 seconds keep the
    /// load icon up for about 6 seconds.
    /// </summary>
    [SerializeField] private int maxBroadcastTries = 3;

    [SerializeField] private float broadcastRetryTime = 2f;

    private ʷʸʴʳʻˁʾˀʾʳʽ serverBrowser;

    private Coroutine searchRoutine;

    private bool isSearching;
    /// <summary>
    /// Pool of row objects reused while scrolling; RefreshItems expects each row to have at least
    /// six children in a fixed order (name, mode, players, spectators, two flag icons).
    /// </summary>
    [SerializeField] private GameObject[] itemObjects;

    private string versusText;

    private string quickplayText;

    /// <summary>
    /// List count as of the last UpdateItemCount; Update compares it with the live count to decide
    /// when to redraw, and the item handlers treat zero as nothing to choose.
    /// </summary>
    private int serverCount;
    [SerializeField] private Transform thisSelection;
    [SerializeField] private GameObject loadIcon;
    [SerializeField] private OnlineMenu onlineMenu;
    [SerializeField] private ServerDetails serverDetails;
    public TextMeshProUGUI statusText;

    private SortKey currentSortKey;

    protected override void Awake() {
        versusText = LocalizationManager.Instance.LookupText("Type the profile name");
        quickplayText = LocalizationManager.Instance.GetTextOrKey("2x Kick");
        base.Awake();
    }

    [SortOption]
    public void SortPlayers() {
        SortKey sortKey = SortKey.Players;
        // Choosing the active key again only reverses the current order, so a second press flips
        // ascending to descending without sorting again.
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʺʵʾˁʺʶʲʴʸʳʳ.CompareTo(itemB.ʺʵʾˁʺʶʲʴʸʳʳ));
        }

        RefreshItems();
    }

    public void SortDefaultOrder() {
        SortKey sortKey = SortKey.None;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʾʴʸʻʻʻʾʼʺʾʽ.CompareTo(itemB.ʾʴʸʻʻʻʾʼʺʾʽ));
        }

        RefreshItems();
    }

    public override void JoinSelectedServer() {
        base.JoinSelectedServer();
        serverDetails.StartJoin();
        gameObject.SetActive(false);
    }

    public void ToggleNameSort() {
        SortKey sortKey = SortKey.Name;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʾʴʸʻʻʻʾʼʺʾʽ.CompareTo(itemB.ʾʴʸʻʻʻʾʼʺʾʽ));
        }

        RefreshItems();
    }
    [SortOption]
    public void SortGameMode() {
        SortKey sortKey = SortKey.GameMode;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʲʺʸʼʴʾʺʴʵʻʶ.CompareTo(itemB.ʲʺʸʼʴʾʺʴʵʻʶ));
        }

        RefreshItems();
    }
    [SortOption]
    public void SortSpectators() {
        SortKey sortKey = SortKey.Spectators;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʻʶʷʲʻʻʶʵʽʴˀ.CompareTo(itemB.ʻʶʷʲʻʻʶʵʽʴˀ));
        }

        RefreshItems();
    }

    public void ResetSortOrder() {
        SortKey sortKey = SortKey.None;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʾʴʸʻʻʻʾʼʺʾʽ.CompareTo(itemB.ʾʴʸʻʻʻʾʼʺʾʽ));
        }

        RefreshItems();
    }
    [SortOption]
    public void SortName() {
        SortKey sortKey = SortKey.Name;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʾʴʸʻʻʻʾʼʺʾʽ.CompareTo(itemB.ʾʴʸʻʻʻʾʼʺʾʽ));
        }

        RefreshItems();
    }

    /// <summary>
    /// Does nothing while no servers are listed, so the indexer below is never reached on an empty
    /// list.
    /// </summary>
    public override void OnItemClicked() {
        if (serverCount == 0) {
            return;
        }

        base.OnItemClicked();
        // Reads the entry at the inherited ʿʶʵʿʽʿʴʳʸʾʼ index, which comes from BaseMenu's
        // selection state.
        ServerEntry entry = serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ()[ʿʶʵʿʽʿʴʳʸʾʼ];
        gameObject.SetActive(false);
        // Entries with ˁʻʻʵʳʺʼʾʼʸʼ set go through serverDetails first; all others are handed
        // straight to onlineMenu with only the entry's ʶʾʿʶʻʶʼʻʽʿʿ filled in.
        if (entry.ˁʻʻʵʳʺʼʾʼʸʼ) {
            serverDetails.StartJoin(entry);
            return;
        }

        onlineMenu.ʳʵʹʿʸʷʻʼʿʸʻ(new ConnectionSettings {
            ʿʽʻʿʴʼʸʽʺʹʺ = entry.ʶʾʿʶʻʶʼʻʽʿʿ
        });
    }

    [SortOption]
    public void SortPassword() {
        SortKey sortKey = SortKey.Password;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ˁʻʻʵʳʺʼʾʼʸʼ.CompareTo(itemB.ˁʻʻʵʳʺʼʾʼʸʼ));
        }

        RefreshItems();
    }

    protected override void OnEnable() {
        // A fresh browser is made on every enable, so results from an earlier visit are never
        // kept. The known addresses are loaded and the version hash is passed in before
        // the search starts.
        serverBrowser = new ʷʸʴʳʻˁʾˀʾʳʽ();
        serverBrowser.ʻʹʹʶʺʴʽʵʶʽʹ(GlobalVariables.Instance.CachedNames);
        serverBrowser.ʻʹʹʶʺʴʽʵʶʽʹ(GlobalVariables.Instance.ServerAddresses.CurrentValue);
        serverBrowser.ʺʷʻʲʴʺʷʺʺʶʴ(CHNetManager.Instance.VersionHash);
        // The selection marker stays hidden until UpdateItemCount sees the first change in list
        // count.
        thisSelection.gameObject.SetActive(false);
        base.OnEnable();
        Reset();
    }

    protected override void RefreshItems() {
        // With no servers, both inherited fields are zeroed, so the marker rests on the top row
        // and the loop hides every row.
        if (serverCount == 0) {
            ʻʳˀʼʿʽʹʲʼʾʷ = (ʳʿʻʻʵʷʸʾʷʳʳ = 0);
        }

        // Each row is 50 units below the one above it: row 0 puts the marker at y 250, and row 3
        // puts it at y 100.
        thisSelection.localPosition = new Vector3(0f, 250 - 50 * ʳʿʻʻʵʷʸʾʷʳʳ);
        for (int i = 0; i < itemObjects.Length; i++) {
            // The inherited ʻʳˀʼʿʽʹʲʼʾʷ offset maps pool rows to list entries; with offset 4 and
            // five servers, row 0 shows entry 4 and row 1 gets index 5, so it and every later row
            // are hidden.
            int entryIndex = ʻʳˀʼʿʽʹʲʼʾʷ + i;
            if (entryIndex >= serverCount) {
                itemObjects[i].SetActive(false);
                continue;
            }

            itemObjects[i].SetActive(true);
            ServerEntry entry = serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ()[entryIndex];
            Transform child = itemObjects[i].transform;
            // The row matching ʳʿʻʻʵʷʸʾʷʳʳ is drawn in black and every other row in white; the
            // same colour is applied to all six children below.
            Color color = ((i == ʳʿʻʻʵʷʸʾʷʳʳ) ? Color.black : Color.white);
            child.GetChild(0).GetComponent<ScrollingText>()
                .ʷʾʷʲʹˁʺʽʶʷʶ(entry.ʾʴʸʻʻʻʾʼʺʾʽ, color, i == ʳʿʻʻʵʷʸʾʷʳʳ);
            // Only GameMode.Quickplay gets the quickplay label; every other mode shows the versus
            // label.
            child.GetChild(1).GetComponent<TextMeshProUGUI>().text = ((entry.ʲʺʸʼʴʾʺʴʵʻʶ == GameMode.Quickplay)
                ? quickplayText
                : versusText);
            // Shows the two values as a fraction, so values 3 and 8 display as "3/8".
            child.GetChild(2).GetComponent<TextMeshProUGUI>().text = string.Format("{0}/{1}", entry.ʺʵʾˁʺʶʲʴʸʳʳ,
                entry.ʺʲˀʺʳʹˀʶʾʻʽ);
            child.GetChild(3).GetComponent<TextMeshProUGUI>().text = string.Format("{0}/{1}", entry.ʻʶʷʲʻʻʶʵʽʴˀ,
                entry.ʽʹʹʷʴˁˀˀʳʻˀ);
            // Children 4 and 5 are icons shown only when their flag is set, matching the Password
            // and Joinable sort keys.
            child.GetChild(4).gameObject.SetActive(entry.ˁʻʻʵʳʺʼʾʼʸʼ);
            child.GetChild(5).gameObject.SetActive(entry.ʼʹʶʺʸʸʹʻʵʴʺ);
            child.GetChild(1).GetComponent<TextMeshProUGUI>().color = color;
            child.GetChild(2).GetComponent<TextMeshProUGUI>().color = color;
            child.GetChild(3).GetComponent<TextMeshProUGUI>().color = color;
            child.GetChild(4).GetComponent<Image>().color = color;
            child.GetChild(5).GetComponent<Image>().color = color;
        }
    }

    public void Show2() {
        gameObject.SetActive(true);
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public override void OnActivate() {
        base.OnActivate();
        gameObject.SetActive(true);
    }

    public override void OnDeactivate() {
        base.OnDeactivate();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps ˀʸʳʷʳʺʻʴʴʿʵ within the row pool and puts the overflow in ʶʹʶʴʿʴˁʿʼʸʶ; for example, 12
    /// servers with 8 rows give 8 and 4, and 3 servers give 3 and 0.
    /// </summary>
    private void UpdateItemCount() {
        serverCount = serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Count;
        ˀʸʳʷʳʺʻʴʴʿʵ = Mathf.Clamp(serverCount, 0, itemObjects.Length);
        ʶʹʶʴʿʴˁʿʼʸʶ = Mathf.Clamp(serverCount - ˀʸʳʷʳʺʻʴʴʿʵ, 0, int.MaxValue);
        thisSelection.gameObject.SetActive(true);
        RefreshItems();
    }
    [SortOption]
    public void SortJoinable() {
        SortKey sortKey = SortKey.Joinable;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʼʹʶʺʸʸʹʻʵʴʺ.CompareTo(itemB.ʼʹʶʺʸʸʹʻʵʴʺ));
        }

        RefreshItems();
    }

    protected override void Start() {
        // These localized labels are read by RefreshItems for the mode column.
        versusText = LocalizationManager.Instance.GetLanguageText("Versus");
        quickplayText = LocalizationManager.Instance.GetLanguageText("Quickplay");
        base.Start();
    }

    public void SortSpectatorsByPassword() {
        SortKey sortKey = SortKey.Spectators;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʻʶʷʲʻʻʶʵʽʴˀ.CompareTo(itemB.ʻʶʷʲʻʻʶʵʽʴˀ));
        }

        RefreshItems();
    }

    /// <summary>
    /// Behaves like OnItemClicked and also runs BaseMenu's click handling.
    /// </summary>
    public override void OnItemSubmitted() {
        if (serverCount == 0) {
            return;
        }

        base.OnItemClicked();
        ServerEntry entry = serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ()[ʿʶʵʿʽʿʴʳʸʾʼ];
        gameObject.SetActive(false);
        if (entry.ˁʻʻʵʳʺʼʾʼʸʼ) {
            serverDetails.StartJoin(entry);
            return;
        }

        onlineMenu.ʳʵʹʿʸʷʻʼʿʸʻ(new ConnectionSettings {
            ʿʽʻʿʴʼʸʽʺʹʺ = entry.ʶʾʿʶʻʶʼʻʽʿʿ
        });
    }

    /// <summary>
    /// Only the direct onlineMenu route sets Spectating; entries with ˁʻʻʵʳʺʼʾʼʸʼ set are passed to
    /// serverDetails exactly as in a normal join.
    /// </summary>
    public override void OnItemSpectated() {
        if (serverCount == 0) {
            return;
        }

        base.OnItemClicked();
        ServerEntry entry = serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ()[ʿʶʵʿʽʿʴʳʸʾʼ];
        gameObject.SetActive(false);
        if (entry.ˁʻʻʵʳʺʼʾʼʸʼ) {
            serverDetails.StartJoin(entry);
            return;
        }

        onlineMenu.ʳʵʹʿʸʷʻʼʿʸʻ(new ConnectionSettings {
            ʿʽʻʿʴʼʸʽʺʹʺ = entry.ʶʾʿʶʻʶʼʻʽʿʿ,
            Spectating = true
        });
    }

    public void SortNameBySpectators() {
        SortKey sortKey = SortKey.Name;
        if (currentSortKey == sortKey) {
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Reverse();
        } else {
            currentSortKey = sortKey;
            serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Sort((itemA, itemB) => itemA.ʾʴʸʻʻʻʾʼʺʾʽ.CompareTo(itemB.ʾʴʸʻʻʻʾʼʺʾʽ));
        }

        RefreshItems();
    }

    protected override void Update() {
        serverBrowser.ʴʵʾˀʾʺˀˁʽʵʹ();
        // The rows are rebuilt only when the number of entries changes, not on every frame.
        if (serverCount != serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Count) {
            UpdateItemCount();
        }

        base.Update();
    }

    public override void OnMenuFocus() {
        // A refocus during a search leaves the running search alone instead of restarting it.
        if (!isSearching) {
            Reset();
        }
    }

    /// <summary>
    /// Zeroes the counts and inherited row fields, redraws the empty pool, then replaces any
    /// running search with a new one so that only one search coroutine runs at a time.
    /// </summary>
    private void Reset() {
        serverCount = 0;
        ʳʿʻʻʵʷʸʾʷʳʳ = 0;
        ˀʸʳʷʳʺʻʴʴʿʵ = 0;
        ʶʹʶʴʿʴˁʿʼʸʶ = 0;
        ʻʳˀʼʿʽʹʲʼʾʷ = 0;
        RefreshItems();
        if (isSearching) {
            StopCoroutine(searchRoutine);
        }

        searchRoutine = StartCoroutine(SearchForServers());
    }

    protected override void OnDisable() {
        base.OnDisable();
        serverBrowser.ʸʳʽʵʼʶʸˁˀʼʷ();
        ʿˁʲˁʴʸʿˁˁʹʸ = false;
        // isSearching is left as it is, so if the menu is disabled mid-search, the next Reset
        // calls StopCoroutine on the old handle before starting a new search.
        if (isSearching) {
            StopCoroutine(searchRoutine);
        }
    }

    private IEnumerator SearchForServers() {
        isSearching = true;
        int tries = 0;
        // Clearing the list first makes Update see the count drop to zero and redraw before any
        // new entries arrive.
        serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Clear();
        loadIcon.SetActive(true);
        statusText.text = "";
        while (tries < maxBroadcastTries) {
            serverBrowser.ʿʻʸʹʵʸʼʷʲʵʲ();
            yield return new WaitForSeconds(broadcastRetryTime);
            tries++;
        }

        loadIcon.SetActive(false);
        isSearching = false;
        // The "no servers" text is set only after all passes finish with an empty list; it is
        // cleared at the start of the next search.
        if (serverBrowser.ʳʼʴʼʸʳʼʾʲʴʵ().Count == 0) {
            statusText.text = LocalizationManager.Instance.GetLanguageText("noserversfound");
        }
    }
}
