/*
 * Base component that draws chart notes as a fixed pool of reused GameObjects placed across evenly
 * spaced lanes. Start reads the player's gameplay settings, computes lane spacing, builds the
 * pool, optionally mirrors the layout and subscribes to the fade manager, whose callbacks reset
 * the visible time window. The per-frame helpers are meant to run in order: UpdateVisibleRange
 * sets the chart-time bounds, FindVisibleRange turns them into an index range, RenderNotes fills
 * pool objects for that range, and its returned count is where DeactivateFrom starts hiding
 * leftovers. Subclasses supply lane mapping, colours and Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BasePlayer))]
public abstract class BaseNoteRenderer : MonoBehaviour, FadeListener, IColorSelector
{

    public FadeTarget NoteSet => FadeTarget.Notes;

    [SerializeField]
    protected BasePlayer basePlayer = null;

    protected GameManager GameController;
    protected int ActiveNoteIndex;

    [HideInInspector]
    public float NoteSpeed;
    public float WindowEnd;
    public float WindowStart;
    public float TimeOffset;
    public float HorizontalScale;
    public float VerticalScale;
    protected bool UsesModChart;

    public GameObject NotePrefab;
    /// <summary>
    /// Parallel to NoteViews: NoteViews[i] is the INoteVisual component of NoteObjects[i].
    /// </summary>
    protected GameObject[] NoteObjects = null;
    protected INoteVisual[] NoteViews = null;

    protected int PendingNoteCount = 0;
    protected int MaxNoteCount = 500;
    protected float DefaultNoteWidth = 0.25f;

    [Header("Note Positions")]
    [SerializeField]
    protected float laneCount;
    [SerializeField]
    protected float firstNoteXPos;
    protected float LaneSpacing;

    protected float PixelsPerUnit = 0f;
    protected float ScrollOffset = 0f;

    protected float VisibleStart;
    protected float VisibleEnd;

    protected TrackFadeManager FadeManager;

    private ColorPalette2 appearance;
    public ColorPalette2 Appearance { get => appearance; set => appearance = value; }
    ColorPalette2 IColorSelector.Palette { get => Appearance; set => Appearance = value; }

    FadeTarget FadeListener.FadeTarget => NoteSet;
    /// <summary>
    /// SetTimeWindow stores only the first two values, the near and far bounds.
    /// </summary>
    void FadeListener.SetFade(float near, float far, float fadeDistance, float fadeCloseDistance) => SetTimeWindow(near, far, fadeDistance, fadeCloseDistance);

    protected abstract int GetLaneIndex(ushort lane);

    protected abstract Color GetNoteColor(ushort lane);

    // Update is called once per frame
    protected abstract void Update();

    protected virtual void Start()
    {
        GameController = GameObject.Find("Game Manager").GetComponent<GameManager>();
        FadeManager = GetComponent<TrackFadeManager>();

        // Spreads lanes symmetrically around zero and needs laneCount above one. For example,
        // firstNoteXPos -1 and laneCount 5 give spacing 0.5, so lanes sit at -1, -0.5, 0, 0.5 and
        // 1.
        LaneSpacing = -firstNoteXPos * 2f / (laneCount - 1);
        NoteSpeed = basePlayer.gameSettings.gameplayConfiguration.noteSpeed.CurrentValue;

        CreateNoteObjects();
        // Runs after the pool is built but before any note is positioned, so every later
        // GetNotePosition call uses the mirrored values.
        if (basePlayer.gameSettings.gameplayConfiguration.leftyFlip)
            MirrorLayout();

        PixelsPerUnit = (WindowEnd - TimeOffset) / NoteSpeed;
        ScrollOffset = 0;

        // Enabled only when the mod chart modifier is present and Special_AceNoAutoFail is not.
        UsesModChart = gameObject.GetComponent<BasePlayer>().gameSettings.gameplayConfiguration.HasModChartModifier && !gameObject.GetComponent<BasePlayer>().gameSettings.gameplayConfiguration.HasModifier(StrikeCore.Modifier.Special_AceNoAutoFail);
        FadeManager.SubscribeListener(this);
    }

    public void SetTimeWindow(float newAppear, float newDisappear, float newBpm, float newOffset)
    {
        WindowStart = newAppear;
        WindowEnd = newDisappear;
        // Recomputed here because it depends on WindowEnd, which has just changed.
        PixelsPerUnit = (WindowEnd - TimeOffset) / NoteSpeed;
    }

    protected virtual void MirrorLayout()
    {
        // Negating both values mirrors the lanes: with the 5-lane example, lane 0 moves from -1 to
        // 1 and each later lane steps 0.5 to the left.
        firstNoteXPos *= -1;
        LaneSpacing *= -1;
    }

    /// <summary>
    /// The pool is fixed at MaxNoteCount objects, all created inactive, so nothing is instantiated
    /// during play. A rebuild destroys the objects of the pool it replaces.
    /// </summary>
    protected virtual void CreateNoteObjects()
    {
        if (NoteObjects != null)
            Array.ForEach(NoteObjects, Destroy);
        NoteObjects = new GameObject[MaxNoteCount];
        // Gem size percentage scales both axes, so each prefab instance gets this scale instead of
        // its own.
        float xLaneSpecificScaling = GlobalVariables.Instance.GemSize.GetFloatPercent * HorizontalScale;
        float yLaneSpecificScaling = GlobalVariables.Instance.GemSize.GetFloatPercent * VerticalScale;

        Vector2 xyScale = new Vector2(xLaneSpecificScaling, yLaneSpecificScaling);
        NoteViews = new INoteVisual[MaxNoteCount];
        for (int i = 0; i < MaxNoteCount; i++)
        {
            NoteObjects[i] = Instantiate(NotePrefab, Vector3.zero, NotePrefab.transform.rotation);
            NoteObjects[i].SetActive(false);
            NoteObjects[i].transform.parent = this.transform;
            NoteObjects[i].transform.localScale = xyScale;

            NoteViews[i] = NoteObjects[i].GetComponent<INoteVisual>();
            // The palette is copied when the pool is built, so assigning Appearance later does not
            // reach existing views unless the pool is rebuilt.
            NoteViews[i].Appearance = Appearance;

            if (BaseMenu.RandomNoteFlip)
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                    NoteObjects[i].transform.localScale = new Vector2(xLaneSpecificScaling, -yLaneSpecificScaling);
            }

            // Read after the optional flip, so the view keeps the negative y scale of a flipped
            // note.
            NoteViews[i].scale = NoteObjects[i].transform.localScale;

        }
    }

    protected virtual void OnMidiLagChanged()
    {
    }

    protected virtual void LoadNoteContainerPool()
    {
    }

    protected virtual void RemoveSequins()
    {
    }

    protected virtual int GetTappy(ushort fretNoteVal)
    {
        return GetLaneIndex(fretNoteVal);
    }

    public virtual void Reset()
    {
        ActiveNoteIndex = 0;
        PendingNoteCount = 0;
    }

    
    /// <summary>
    /// Walks the list from oldestActive, which assumes the notes are sorted by timing, and returns
    /// the first and last indices whose span overlaps VisibleStart..VisibleEnd, or (-1, -1) for a
    /// null list or when nothing overlaps.
    /// </summary>
    protected (int bottom, int top) FindVisibleRange<T>(List<T> chartList, ref int oldestActive) where T : ChartItem
    {
        if (chartList == null)
            return (-1, -1);

        int bottom = -1;
        int top = -1;

        for (int i = oldestActive; i < chartList.Count; i++)
        {
            var note = chartList[i];
            if (note.timing > VisibleEnd)
                break;

            if (note.timing + note.length < VisibleStart)
            {
                // Notes that end before the window advance oldestActive only while no visible note
                // has been found, so later calls skip them. A finished note after a visible one is
                // kept because an earlier long note may still be on screen. Example with window
                // 10..20 and notes at 2 (length 0), 5 (length 8), 15 and 25: oldestActive moves
                // past the first note and the call returns (1, 2).
                if (bottom == -1)
                    oldestActive++;
            }
            else 
            {
                if (bottom == -1)
                    bottom = i;
                top = i;
            }
        }

        return (bottom, top);
    }

    /// <summary>
    /// Returns the number of pool objects it filled, which is never more than the pool length. One
    /// chart item can fill several objects.
    /// </summary>
    protected int RenderNotes<T>(List<T> chartList, GameObject[] poolObjects, SpriteRenderer[] poolRenderers , int oldestActive, int newestActive) where T : ChartItem
    {
        if (chartList == null)
            return 0;

        int maxWaitingVisuals = poolObjects.Length;
        int visiblesCount = 0;


        for (int i = oldestActive; i <= newestActive; i++)
        {
            if (visiblesCount >= maxWaitingVisuals)
                break;

            var note = chartList[i];
            // Each set bit of Lane is a separate lane, so a chord of three lanes takes three pool
            // slots.
            foreach (ushort key in note.Lane.ExtractByBits())
            {
                if (visiblesCount >= maxWaitingVisuals)
                    break;

                int sprIdx = GetLaneIndex(key);

                poolObjects[visiblesCount].SetActive(true);
                var visualRenderer = poolRenderers[visiblesCount];

                Vector2 tmpSize = visualRenderer.size;
                tmpSize.x = GetNoteWidth(sprIdx);
                // Height grows with the note length, and the extra 0.25 keeps a zero-length note
                // visible.
                tmpSize.y = (note.length * NoteSpeed) + 0.25f;
                visualRenderer.size = tmpSize;
            
                Color tmpColor = GetNoteColor(key);
                tmpColor.a = .75f;
                visualRenderer.color = tmpColor;

                // Scroll position of the note's start relative to the current display time. It is
                // passed to GetNotePosition as its third component.
                float NoteFinalYPos = BitOps.GimmeMyNumericYPos(note.timing, GameController.displayTime, TimeOffset, NoteSpeed);
                poolObjects[visiblesCount].transform.localPosition = GetNotePosition(sprIdx, NoteFinalYPos);
                visiblesCount++;
            }
        }

        return visiblesCount;
    }

    protected virtual Vector3 GetNotePosition(int currentLaneIndex, float currentChartTimeInMinutes) // for the notes
    {
        // X comes from the lane index and spacing, y stays at 0, and z carries the scroll
        // position.
        return new Vector3(
     firstNoteXPos + LaneSpacing * currentLaneIndex,
     0,
     currentChartTimeInMinutes);
    }

    protected virtual float GetNoteWidth(int noteXIndex)
    {
        return DefaultNoteWidth;
    }

    protected void UpdateVisibleRange()
    {
        // Converts both window bounds into chart time at the current display time.
        // FindVisibleRange reads only these two fields, so this must run first each frame.
        VisibleStart = BitOps.GimmeMyBoundary(WindowStart, GameController.displayTime, TimeOffset, NoteSpeed);
        VisibleEnd = BitOps.GimmeMyBoundary(WindowEnd, GameController.displayTime, TimeOffset, NoteSpeed);
    }

    /// <summary>
    /// Hides pool objects from firstInactive onward, normally the count returned by RenderNotes.
    /// </summary>
    public static void DeactivateFrom(GameObject[] noteGameObjects, int firstInactive)
    {
        for (int i = firstInactive; i < noteGameObjects.Length; i++)
        {
            var gameObject = noteGameObjects[i];
            // Stops at the first object that is already inactive. This relies on active objects
            // being contiguous from index 0, which RenderNotes keeps by filling slots in order.
            if (!gameObject.activeSelf)
                break;

            gameObject.SetActive(false);
        }
    }
}
