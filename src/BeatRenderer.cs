/*
 * Draws beat lines along a highway by recycling a fixed pool of sprite objects. Start looks up the
 * game manager and highway, reads the note speed, works out the last beat worth drawing from the
 * player's notes, builds the pool and subscribes to the fade manager, whose SetFade calls set the
 * visible range. Each Update maps beat times, relative to the display time, onto positions along
 * the local z axis. Beats behind the near edge are dropped by advancing CurrentIndex, and slots
 * left unused are hidden.
 */
using UnityEngine;

[RequireComponent(typeof(BasePlayer))]
internal class BeatRenderer : MonoBehaviour, FadeListener
{
    private GameManager gameManager;
    private Highway highway;
    private int lastBeatIndex;
    private TrackFadeManager trackFadeManager;
    private BasePlayer basePlayer;
    /// <summary>
    /// Pool size; it is read only when CreateBeatlines builds the arrays, so changing it later does
    /// not resize the pool.
    /// </summary>
    protected int BeatlineCount = 200;
    public float BeatScale = 1f;
    public float LatencyOffset = 0.0125f;
    protected int CurrentIndex;

    protected Transform[] BeatlineTransforms;
    protected SpriteRenderer[] BeatlineSprites;
    protected GameObject[] BeatlineObjects;

    private float maxPosition;
    private float minPosition;
    public float PositionOffset;
    private float noteSpeed;

    private const float MeasureHeight = 2.2f;
    private const float StrongBeatHeight = 1.1f;
    private const float WeakBeatHeight = 0.55f;

    /// <summary>
    /// Heights scale with BeatScale; with BeatScale 2, a measure is 4.4, a strong beat 2.2 and a
    /// weak beat 1.1. Any other type gets 1, unscaled.
    /// </summary>
    private float GetBeatlineHeight(BeatType beatType)
    {
        if(beatType == BeatType.BEAT_STRONG)
        {
            return StrongBeatHeight * BeatScale;
        }

        if(beatType == BeatType.BEAT_WEAK)
        {
            return WeakBeatHeight * BeatScale;
        }

        if(beatType == BeatType.MEASURE)
        {
            return MeasureHeight * BeatScale;
        }

        return 1f;
    }

    /// <summary>
    /// Fills pooled slots in order with beats from CurrentIndex onward; each slot always shows beat
    /// CurrentIndex + slot, so the pool holds at most BeatlineCount visible lines.
    /// </summary>
    public void UpdateBeatlines()
    {
        int slot = 0;

        while(slot < this.BeatlineCount)
        {
            // With lastBeatIndex at -1 (no notes), this breaks at once and every line stays
            // hidden.
            if((this.CurrentIndex + slot) > this.lastBeatIndex)
            {
                break;
            }

            var beatOffset = this.highway.beatTimes[this.CurrentIndex + slot] - this.gameManager.displayTime;

            // A beat 0.5 s ahead with noteSpeed 8 and PositionOffset 0 lands at 0.5 × 8 + 0.0125 =
            // 4.0125.
            float position = (float)(this.PositionOffset + (beatOffset * this.noteSpeed)) + this.LatencyOffset;

            // Stops at the first beat past the far edge, treating every later beat as farther
            // still.
            if(position > this.maxPosition)
            {
                break;
            }

            // A beat at or behind the near edge is dropped for good by advancing CurrentIndex; slot
            // stays put so the next beat reuses this slot.
            if(position <= this.minPosition)
            {
                this.CurrentIndex++;

                continue;
            }

            this.BeatlineObjects[slot].SetActive(true);
            this.BeatlineTransforms[slot].localScale = new Vector3(this.BeatScale, GetBeatlineHeight(this.highway.beatTypes[this.CurrentIndex + slot]));
            this.BeatlineTransforms[slot].localPosition = new Vector3(0.0f, 0.0f, position);

            // Measures are fully opaque, strong beats have alpha 0.7 and weak beats 0.4; any other
            // type keeps the strong-beat colour.
            Color color = this.strongBeatColor;
            if(this.highway.beatTypes[this.CurrentIndex + slot] == BeatType.MEASURE)
            {
                color = this.measureColor;
            }
            else if(this.highway.beatTypes[this.CurrentIndex + slot] == BeatType.BEAT_WEAK)
            {
                color = this.weakBeatColor;
            }

            this.BeatlineSprites[slot].color = color;
            slot++;
        }

        // Active slots always form a run from slot 0, so hiding stops at the first inactive one.
        while(slot < this.BeatlineObjects.Length && this.BeatlineObjects[slot].activeSelf)
        {
            this.BeatlineObjects[slot].SetActive(false);
            slot++;
        }
    }

    public void ResetIndex()
    {
        this.CurrentIndex = 0;
        // The last beat index is recomputed from the player's current notes.
        this.UpdateLastBeatIndex();
    }

    /// <summary>
    /// Only the view bounds are kept; UpdateBeatlines hides lines at or before viewStart and stops
    /// past viewEnd.
    /// </summary>
    public void SetViewRange(float viewStart, float viewEnd, float fadeStart, float fadeEnd)
    {
        this.maxPosition = viewEnd;
        this.minPosition = viewStart;
    }

    public void SetWindow(float viewStart, float viewEnd, float fadeStart, float fadeEnd)
    {
        this.maxPosition = viewEnd;
        this.minPosition = viewStart;
    }

    private readonly Color measureColor = new Color(1f, 1f, 1f, 1f);

    private readonly Color strongBeatColor = new Color(1f, 1f, 1f, 0.7f);

    private readonly Color weakBeatColor = new Color(1f, 1f, 1f, 0.4f);

    /// <summary>
    /// Finds the latest note end, walks back to the last beat before it, then steps one beat
    /// forward. With beats at 0, 1, 2, 3 and 4 and a last note ending at 2.5, the walk stops at
    /// index 2 and the result is 3.
    /// </summary>
    private void UpdateLastBeatIndex()
    {
        this.basePlayer = base.GetComponent<BasePlayer>();

        if(this.basePlayer.notes == null || this.basePlayer.notes.Count == 0)
        {
            this.lastBeatIndex = -1;
            return;
        }

        // Starting at 0 means note end times at or below zero never raise it.
        var lastNoteEnd = 0f;

        foreach(Note note in this.basePlayer.notes)
        {
            if(note.EndTime > lastNoteEnd)
            {
                lastNoteEnd = note.EndTime;
            }
        }

        this.lastBeatIndex = this.highway.beatCount - 1;

        while(this.lastBeatIndex > 0)
        {
            if(lastNoteEnd > this.highway.beatTimes[this.lastBeatIndex])
            {
                break;
            }

            this.lastBeatIndex--;
        }

        if(this.lastBeatIndex < this.highway.beatCount - 1)
        {
            this.lastBeatIndex++;
        }
    }

    public void Update()
    {
        this.UpdateBeatlines();
    }

    
    public void Start()
    {
        this.trackFadeManager = base.GetComponent<TrackFadeManager>();
        this.basePlayer = base.gameObject.GetComponent<BasePlayer>();

        if(this.basePlayer.player.playerProfile.HasModChartModifier == true)
        {
            base.enabled = false;
        }
        

        this.gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();

        // The int setting value becomes the world units per second used in UpdateBeatlines.
        noteSpeed = ((StrikeCore.NumericGameSetting<int>)this.basePlayer.player.playerProfile.noteSpeed).CurrentValue;
        this.highway = this.gameManager.Highway;

        // Must run after highway is set, because it reads beatCount and beatTimes.
        this.UpdateLastBeatIndex();
        this.CreateBeatlines();

        this.trackFadeManager.SubscribeListener(this);
    }

    private void CreateBeatlines()
    {
        this.BeatlineObjects = new GameObject[this.BeatlineCount];

        this.BeatlineTransforms = new Transform[this.BeatlineCount];
        this.BeatlineSprites = new SpriteRenderer[this.BeatlineCount];

        GameObject beatlinePrefab = (Resources.Load("Prefabs/Gameplay/Notes/Beatline") as GameObject);

        for (int i = 0; i < this.BeatlineCount; i++)
    {
            this.BeatlineObjects[i] = Instantiate<GameObject>(beatlinePrefab, Vector3.zero, beatlinePrefab.transform.rotation);

            this.BeatlineObjects[i].SetActive(false);

            // Parenting makes the z positions set in UpdateBeatlines relative to this renderer.
            this.BeatlineObjects[i].transform.parent = base.transform;
            this.BeatlineObjects[i].transform.localScale = new Vector3(this.BeatScale, 1f);

            this.BeatlineTransforms[i] = this.BeatlineObjects[i].transform;
            this.BeatlineSprites[i] = this.BeatlineObjects[i].GetComponent<SpriteRenderer>();
        }
    }

    public FadeTarget Layer => FadeTarget.Highway;

    FadeTarget FadeListener.FadeTarget => Layer;
    /// <summary>
    /// The fade manager's near and far distances become minPosition and maxPosition.
    /// </summary>
    void FadeListener.SetFade(float near, float far, float fadeDistance, float fadeCloseDistance) => SetViewRange(near, far, fadeDistance, fadeCloseDistance);

    public void TickBeatlines()
    {
        this.UpdateBeatlines();
    }

    public void OnDisable()
    {
        // OnDisable can run before Start has built the pool, so it returns early when the pool
        // does not exist yet.
        if(this.BeatlineObjects == null)
        {
            return;
        }
        for (int i = 0; i < this.BeatlineObjects.Length; i++)
        {
                this.BeatlineObjects[i].SetActive(false);
        }
    }
}
