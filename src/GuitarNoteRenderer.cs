/*
 * Draws the guitar highway each frame from the player's note data, using pooled objects for note
 * heads, lane trails and open trails. Update resets four frame cursors and walks the note data
 * from ActiveNoteIndex: NoteIndice places heads and SustainNote places scrolling trails.
 * LoadNoteSlices then fills the trail slots left over with the notes listed in NoteIndices, and
 * every pool slot past its cursor is deactivated. The trail pools are rebuilt by CreateUVGridLines
 * wherever the base note objects are rebuilt. One MaterialPropertyBlock is shared as scratch space
 * for every per-renderer shader value.
 */
using UnityEngine;

public class GuitarNoteRenderer : BaseNoteRenderer
{
    public float NoteSpacing;
    /// <summary>
    /// The sustain arrays are parallel: slot i of a pool's object array owns body renderer i and
    /// cap renderer i, and one frame cursor indexes all of them together.
    /// </summary>
    protected GameObject[] SustainObjects;
    protected GameObject[] OpenSustainObjects;
    protected SpriteRenderer[] SustainBodyRenderers;
    protected SpriteRenderer[] SustainCapRenderers;
    protected SpriteRenderer[] OpenSustainBodyRenderers;
    protected SpriteRenderer[] OpenSustainCapRenderers;
    /// <summary>
    /// Slots used below: 0 lane trail, 1 tap trail, 2 forced-tap trail, 3 held lane trail and its
    /// cap UV, 4 open trail body and its UV, 5 the UV for held open caps.
    /// </summary>
    [SerializeField]
    protected Sprite[] Sustains;
    protected float SustainBorderRatio;
    protected float SustainUnitScale;
    /// <summary>
    /// Each UV vector packs the first and fourth entries of a sprite's uv array as (x0, y0, x3,
    /// y3), read once in Start.
    /// </summary>
    private Vector4 openSustainUV;
    private Vector4 uSustainUV;
    protected Vector4 SustainCapUV;
    protected MaterialPropertyBlock PropertyBlock;
    protected bool IsGamepadInput;
    /// <summary>
    /// Frame cursors are reset at the start of every Update: noteDataIndex walks the note data, and
    /// the other three count the slots used so far in the head, lane-trail and open-trail pools.
    /// </summary>
    private int noteIndiceIndex;
    private int sustainNoteIndex;
    private int opensustainNoteIndex;
    private int noteDataIndex;
    private int noteDataPoolCount;
    /// <summary>
    /// These counts size the trail arrays when the pools are built and cap the cursors each frame,
    /// so they must not change after CreateUVGridLines has run or a cursor can pass the array end.
    /// </summary>
    protected int MaxSustainCount = 250;
    protected int MaxOpenSustainCount = 50;
    /// <summary>
    /// Shader property IDs are looked up once here instead of by string on every property-block
    /// write.
    /// </summary>
    protected int SustainPropertiesId = Shader.PropertyToID("_uSustainProperties");
    protected int UVPropertiesId = Shader.PropertyToID("_uUVProperties");
    protected int TailLengthId = Shader.PropertyToID("_TailLength");

    protected override void Start()
    {
        // Read once; LoadNoteSlices uses it to take the absolute whammy value.
        this.IsGamepadInput = this.basePlayer.Profile.Settings.IsGamepadMode();

        // Half of border[3] (the top border) as a fraction of sprite height, and the reciprocal of
        // the sprite's height in world units; e.g. a 256 px sprite with a 32 px top border at 100
        // px per unit gives 16/256 = 0.0625 and 1/2.56 = 0.390625.
        this.SustainBorderRatio = (Sustains[0].border[3] / 2f) / Sustains[0].rect.height;
        this.SustainUnitScale = 1f / (Sustains[0].rect.height / Sustains[0].pixelsPerUnit);

        this.PropertyBlock = new MaterialPropertyBlock();

        // These UV rectangles are used later in property blocks.
        Vector2[] sustainUV = Sustains[5].uv;
        uSustainUV = new Vector4(sustainUV[0].x, sustainUV[0].y, sustainUV[3].x, sustainUV[3].y);
        Vector2[] opensustainUV = Sustains[4].uv;
        openSustainUV = new Vector4(opensustainUV[0].x, opensustainUV[0].y, opensustainUV[3].x, opensustainUV[3].y);
        Vector2[] handslapUV = Sustains[3].uv;
        SustainCapUV = new Vector4(handslapUV[0].x, handslapUV[0].y, handslapUV[3].x, handslapUV[3].y);

        // Sprite metrics and the property block are set before base.Start is called.
        base.Start();
    }

    /// <summary>
    /// Places the scrolling trail of a note that is not being held, one pooled object per lane in
    /// ButtonMask. A mask of exactly 64 takes the open pool centred at x = 0; any other mask takes
    /// the lane pool. Each call advances the matching cursor, which Update reset.
    /// </summary>
    protected void SustainNote(Note noteData, float currentZpos)
    {
        SpriteRenderer sustainImage;
        // Duration in time converted to distance; e.g. 0.5 at NoteSpeed 10 gives 5.
        float tailLength = noteData.Duration * this.NoteSpeed;
        BitOps.NoteIterator iterableIndices = BitOps.GetSetBits(noteData.ButtonMask).GetEnumerator();
        while (iterableIndices.MoveNext())
        {
            byte noteIndex = (byte)iterableIndices.Current;
            // Below the hit line the trail is shortened by how far the note has passed -0.7, while
            // both branches below pin its start at -0.7. For example, a tail of 5 at z = -1.2 gives 5
            // + (-0.5) = 4.5, drawn from -0.7.
            float visibleTailLength = tailLength + Mathf.Min(0f, currentZpos + 0.7f);

            // Only a mask of exactly 64 counts as open here, while LoadNoteSlices tests the 64 bit
            // alone.
            if (noteData.ButtonMask == 64)
            {
                // A full pool stops the remaining lanes of this note; the next note will check
                // again.
                if (this.NeedMoreOpenSustains())
                {
                    break;
                }
                GameObject openSustainNote = this.OpenSustainObjects[this.opensustainNoteIndex];
                sustainImage = this.OpenSustainBodyRenderers[this.opensustainNoteIndex];
                // Caps are shown only for held trails; LoadNoteSlices turns them back on.
                this.OpenSustainCapRenderers[this.opensustainNoteIndex].enabled = false;
                // With a mod chart the slot is still claimed and positioned but stays hidden.
                openSustainNote.SetActive(!this.UsesModChart);
                openSustainNote.transform.localPosition = new Vector3(0f, 0f, Mathf.Max(currentZpos, -0.7f));
                if (noteData.ForceTap)
                {
                    sustainImage.color = Color.gray;
                }
                else
                {
                    if (this.basePlayer.IsBot)
                    {
                        sustainImage.color = this.Appearance.BotColor;
                    }
                    else
                    {
                        sustainImage.color = this.Appearance.OpenSustainColor;
                    }
                }
                sustainImage.sprite = Sustains[4];
                // The block is shared, so it is first filled with this renderer's own values;
                // otherwise values written for the renderer handled before it would carry over.
                sustainImage.GetPropertyBlock(this.PropertyBlock);
                // w is the dispatcher's note scale over 1024; e.g. 512 + 512 gives 1.0. x is fixed
                // at 1 here, where held trails put a fret part index.
                this.PropertyBlock.SetVector(this.SustainPropertiesId, new Vector4(1f, visibleTailLength, this.ScrollOffset, (Clock.NoteDispatcher.BaseNoteScale + Clock.NoteDispatcher.NoteScaleFactor) / 1024f));
                this.PropertyBlock.SetVector(this.UVPropertiesId, openSustainUV);
                sustainImage.SetPropertyBlock(this.PropertyBlock);
                this.opensustainNoteIndex++;
                continue;
            }
            else
            {
                if (this.NeedMoreSustains())
                {
                    break;
                }
                GameObject sustainNote = this.SustainObjects[this.sustainNoteIndex];
                sustainImage = this.SustainBodyRenderers[this.sustainNoteIndex];
                sustainImage.enabled = true;
                this.SustainCapRenderers[this.sustainNoteIndex].enabled = false;
                sustainNote.SetActive(!this.UsesModChart);
                // Lane x = firstNoteXPos + LaneSpacing × lane; e.g. -2 + 1 × 3 = 1.
                sustainNote.transform.localPosition = new Vector3(this.firstNoteXPos + this.LaneSpacing * noteIndex, 0f, Mathf.Max(currentZpos, -0.7f));
                if (noteData.ForceTap)
                {
                    sustainImage.color = Color.white;
                    sustainImage.sprite = Sustains[2];
                }
                else
                {
                    if (this.basePlayer.IsBot)
                    {
                        sustainImage.color = this.Appearance.BotColor;
                    }
                    else
                    {
                        sustainImage.color = this.Appearance.LaneColors[(int)noteIndex];
                    }
                    // The sprite is chosen by note kind after the colour, so a tap and a plain
                    // note in one lane share the colour but differ in sprite.
                    sustainImage.sprite = (noteData.IsTap ? Sustains[1] : Sustains[0]);
                }
                sustainImage.GetPropertyBlock(this.PropertyBlock);
                // Lane bodies take the tail length as a single float, while open bodies get the
                // full sustain and UV vectors.
                this.PropertyBlock.SetFloat(this.TailLengthId, visibleTailLength);
                sustainImage.SetPropertyBlock(this.PropertyBlock);
                this.sustainNoteIndex++;
                continue;
            }
        }
    }

    /// <summary>
    /// The same three rebuild steps as CreateNoteObjects: the base objects first, then fresh trail
    /// pools, then the head style on the current NoteViews.
    /// </summary>
    protected override void OnMidiLagChanged()
    {
        base.CreateNoteObjects();
        this.CreateUVGridLines();
        this.SetFingerSpot();
    }

    /// <summary>
    /// Only single-bit masks get a fret colour; a chord such as 3 (green plus red) falls to white.
    /// </summary>
    protected override Color GetNoteColor(ushort buttonMask)
    {
        switch (buttonMask)
        {
            case 1:
                return this.Appearance.GreenColor;
            case 2:
                return this.Appearance.RedColor;
            case 4:
                return this.Appearance.YellowColor;
            case 8:
                return this.Appearance.BlueColor;
            case 16:
                return this.Appearance.OrangeColor;
            case 64:
                return this.Appearance.OpenColor;
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// The second test keeps the data cursor inside the pool even when the slot pool has room.
    /// </summary>
    private bool NeedMoreSustains()
    {
        return this.sustainNoteIndex >= this.MaxSustainCount || noteDataIndex >= noteDataPoolCount;
    }

    /// <summary>
    /// Maps a single fret bit to a lane: 1→0, 2→1, 4→2, 8→3, 16→4, 64→6; 32 and any combination of
    /// bits give -1.
    /// </summary>
    protected override int GetLaneIndex(ushort noteVal)
    {
        switch (noteVal)
        {
            case 1:
                return 0;
            case 2:
                return 1;
            case 4:
                return 2;
            case 8:
                return 3;
            case 16:
                return 4;
            case 64:
                return 6;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Both Update's loop and NoteIndice stop on this, so the head pool size also limits how many
    /// notes are examined per frame.
    /// </summary>
    private bool NeedMoreIndiNotes()
    {
        return this.noteIndiceIndex >= this.MaxNoteCount || noteDataIndex >= noteDataPoolCount;
    }

    protected override void CreateNoteObjects()
    {
        base.CreateNoteObjects();
        this.CreateUVGridLines();
        this.SetFingerSpot();
    }

    /// <summary>
    /// Skipped for GHL controllers; otherwise it runs after the base rebuild so it reaches the
    /// NoteViews present at that point.
    /// </summary>
    private void SetFingerSpot()
    {
        if (this.basePlayer.Profile.Settings.IsGHLController)
        {
            return;
        }
        // Each view is cast to NoteContainer, so any other view type throws InvalidCastException.
        for (int i = 0; i < this.NoteViews.Length; i++)
        {
            ((NoteContainer)this.NoteViews[i]).UseAltHead = (bool)this.basePlayer.Profile.Settings.altTaps;
        }
    }

    /// <summary>
    /// Builds the lane and open trail pools at full size, inactive and parented to this renderer,
    /// with sizes scaled by the gem-size setting.
    /// </summary>
    private void CreateUVGridLines()
    {
        // Only widths scale; e.g. at 1.2 the lane body is 0.13 × 1.2 = 0.156 wide, and the
        // near-100 heights stay fixed.
        float gemScale = GlobalVariables.Instance.GemSize.GetFloatPercent;
        Vector2 bodySize = new Vector2(0.13f * gemScale, 100.2f);
        Vector2 capSize = new Vector2(0.3f * gemScale, 101.2f);
        Vector2 openBodySize = new Vector2(0.9f * gemScale, 100.2f);
        Vector2 openCapSize = new Vector2(0.85f * gemScale, 100.2f);
        // Every call builds a fresh set of pooled objects from the prefab, and the new arrays
        // replace the earlier ones, whose objects are destroyed.
        if (this.SustainObjects != null)
        {
            System.Array.ForEach(this.SustainObjects, Destroy);
            System.Array.ForEach(this.OpenSustainObjects, Destroy);
        }
        this.SustainObjects = new GameObject[this.MaxSustainCount];
        GameObject sustainPrefab = (Resources.Load("Prefabs/Gameplay/Notes/Sustain") as GameObject);
        this.SustainBodyRenderers = new SpriteRenderer[this.MaxSustainCount];
        this.SustainCapRenderers = new SpriteRenderer[this.MaxSustainCount];
        for (int i = 0; i < this.SustainObjects.Length; i++)
        {
            // Resources.Load yields null if the prefab is missing, and Instantiate then throws.
            this.SustainObjects[i] = UnityEngine.Object.Instantiate(sustainPrefab, Vector3.zero, sustainPrefab.transform.rotation);
            this.SustainObjects[i].SetActive(false);
            this.SustainObjects[i].transform.parent = base.transform;
            // The prefab needs at least two SpriteRenderers in hierarchy order: the first becomes
            // the body and the second the cap.
            SpriteRenderer[] componentsInChildren = this.SustainObjects[i].GetComponentsInChildren<SpriteRenderer>();
            this.SustainBodyRenderers[i] = componentsInChildren[0];
            // The cap is drawn one sorting step above its body, and both sit far behind
            // default-ordered sprites.
            this.SustainBodyRenderers[i].sortingOrder = -1000;
            this.SustainBodyRenderers[i].size = bodySize;
            this.SustainCapRenderers[i] = componentsInChildren[1];
            this.SustainCapRenderers[i].sortingOrder = -999;
            this.SustainCapRenderers[i].size = capSize;
        }
        this.OpenSustainObjects = new GameObject[this.MaxOpenSustainCount];
        GameObject openSustainPrefab = (Resources.Load("Prefabs/Gameplay/Notes/Open_Sustain") as GameObject);
        this.OpenSustainBodyRenderers = new SpriteRenderer[this.MaxOpenSustainCount];
        this.OpenSustainCapRenderers = new SpriteRenderer[this.MaxOpenSustainCount];
        for (int j = 0; j < this.OpenSustainObjects.Length; j++)
        {
            this.OpenSustainObjects[j] = UnityEngine.Object.Instantiate(openSustainPrefab, Vector3.zero, openSustainPrefab.transform.rotation);
            this.OpenSustainObjects[j].SetActive(false);
            this.OpenSustainObjects[j].transform.parent = base.transform;
            SpriteRenderer[] componentsInChildren = this.OpenSustainObjects[j].GetComponentsInChildren<SpriteRenderer>();
            this.OpenSustainBodyRenderers[j] = componentsInChildren[0];
            this.OpenSustainBodyRenderers[j].sortingOrder = -1000;
            this.OpenSustainBodyRenderers[j].size = openBodySize;
            this.OpenSustainCapRenderers[j] = componentsInChildren[1];
            this.OpenSustainCapRenderers[j].sortingOrder = -999;
            this.OpenSustainCapRenderers[j].size = openCapSize;
        }
    }

    /// <summary>
    /// Does nothing until the player has a note data pool.
    /// </summary>
    protected override void Update()
    {
        if (this.basePlayer.noteDataPool == null)
        {
            return;
        }
        // Each of the six offsets moves toward 1 at 20 per second; e.g. 0.5 with a 0.016 s frame
        // gains 0.32 and becomes 0.82.
        for (int i = 0; i < 6; i++)
        {
            Clock.NoteDispatcher.NoteOffset[i] = Mathf.Min(1f, Mathf.MoveTowards(Clock.NoteDispatcher.NoteOffset[i], 1f, Time.deltaTime * 20f));
        }
        // Scroll advances by frame time × the note-speed setting and holds still while the clock
        // is paused.
        this.ScrollOffset += Time.deltaTime * this.basePlayer.Profile.Settings.noteSpeed.CurrentValue * ((!Clock.IsPaused) ? 1f : 0f);
        this.UpdateVisibleRange();
        // The data walk starts at ActiveNoteIndex, and every slot cursor starts at zero, so the
        // pools are filled afresh each frame.
        this.noteDataIndex = this.ActiveNoteIndex;
        this.noteIndiceIndex = 0;
        this.sustainNoteIndex = 0;
        this.opensustainNoteIndex = 0;
        this.noteDataPoolCount = this.basePlayer.noteDataPool.Count;
        while (!this.NeedMoreIndiNotes())
        {
            Note basicNoteData = this.basePlayer.noteDataPool[this.noteDataIndex];
            // PixelsPerUnit acts as a time look-ahead here: a note starting 1.5 later than now
            // stops the walk when it is 1.5 or less. Notes after it are not examined this frame.
            if (basicNoteData.Start - Clock.CurrentTime >= this.PixelsPerUnit)
            {
                break;
            }
            // Only the note at ActiveNoteIndex can retire, and only when it is forced and ends
            // before VisibleStart; this moves the start point for later frames.
            if (this.noteDataIndex == this.ActiveNoteIndex && basicNoteData.IsForced && basicNoteData.Start + basicNoteData.Duration < this.VisibleStart)
            {
                this.ActiveNoteIndex++;
                this.noteDataIndex = this.ActiveNoteIndex;
            }
            else if (basicNoteData.ForceHopo && !basicNoteData.ForceTap)
            {
                this.noteDataIndex++;
            }
            else
            {
                // Held notes get nothing in this pass; the NoteIndices loop draws their trails.
                if (!basicNoteData.IsHeld)
                {
                    float currentZpos = BitOps.CalculateZPosition(basicNoteData.Start, Clock.CurrentTime, this.TimeOffset, this.NoteSpeed);
                    // Forced notes get no head but keep their trail when they have a duration.
                    if (!basicNoteData.IsForced)
                    {
                        this.NoteIndice(basicNoteData, currentZpos);
                    }
                    if (basicNoteData.Duration > 0f)
                    {
                        this.SustainNote(basicNoteData, currentZpos);
                    }
                }
                this.noteDataIndex++;
            }
        }
        // Held trails come after the scrolling pass, so they use whatever trail slots are left, at
        // a fixed z just past TimeOffset.
        foreach (var note in ((BaseGuitarPlayer)this.basePlayer).NoteIndices)
        {
            this.LoadNoteSlices(note, new Vector3(0f, 0f, this.TimeOffset + 0.09f));
        }
        // Each pool gets the count of slots used this frame, so slots from that point on are
        // deactivated.
        BaseNoteRenderer.DeactivateFrom(this.NoteObjects, this.noteIndiceIndex);
        BaseNoteRenderer.DeactivateFrom(this.SustainObjects, this.sustainNoteIndex);
        BaseNoteRenderer.DeactivateFrom(this.OpenSustainObjects, this.opensustainNoteIndex);
    }

    /// <summary>
    /// Values up to 8 go through the switch and larger ones are matched against 117 and 38;
    /// anything else, such as 16, gives -1, and 1 and 4 both give 1.
    /// </summary>
    protected override int GetTappy(ushort fretNoteVal)
    {
        if (fretNoteVal <= 8u)
        {
            switch (fretNoteVal)
            {
                case 1:
                    return 1;
                case 2:
                    return 0;
                case 4:
                    return 1;
                case 8:
                    return 4;
            }
        }
        else
        {
            if (fretNoteVal == 117)
            {
                return 3;
            }
            if (fretNoteVal == 38)
            {
                return 5;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same rule as NeedMoreSustains, applied to the open pool.
    /// </summary>
    private bool NeedMoreOpenSustains()
    {
        return this.opensustainNoteIndex >= this.MaxOpenSustainCount || noteDataIndex >= noteDataPoolCount;
    }

    /// <summary>
    /// The same rebuild steps as CreateNoteObjects.
    /// </summary>
    protected override void LoadNoteContainerPool()
    {
        base.CreateNoteObjects();
        this.CreateUVGridLines();
        this.SetFingerSpot();
    }

    protected override void RemoveSequins()
    {
        base.CreateNoteObjects();
        this.CreateUVGridLines();
        this.SetFingerSpot();
    }

    /// <summary>
    /// Places one head per lane in ButtonMask, taking NoteObjects and NoteViews slots at the same
    /// index; open heads sit at x = 0.
    /// </summary>
    protected void NoteIndice(Note noteData, float currentZpos)
    {
        BitOps.NoteIterator iterableIndices = BitOps.GetSetBits(noteData.ButtonMask).GetEnumerator();
        while (iterableIndices.MoveNext())
        {
            byte noteIndex = (byte)iterableIndices.Current;
            if (this.NeedMoreIndiNotes())
            {
                break;
            }
            bool isOpen = noteData.ButtonMask == 64;
            this.NoteObjects[this.noteIndiceIndex].SetActive(!this.UsesModChart);
            Vector3 localPosition;
            // Random.Range(0, 33) yields 0 to 32, so the scatter hits one frame in 33 per head: a
            // random lane from 0 to 4 and a random z within the window.
            if (BaseMenu.ChaosMode && UnityEngine.Random.Range(0, 33) == 23)
            {
                localPosition.x = (this.firstNoteXPos + this.LaneSpacing * UnityEngine.Random.Range(0, 5));
                localPosition.y = 0f;
                localPosition.z = UnityEngine.Random.Range(this.WindowStart, this.WindowEnd);
            }
            else
            {
                localPosition.x = (isOpen ? 0f : (this.firstNoteXPos + this.LaneSpacing * noteIndex));
                localPosition.y = 0f;
                localPosition.z = currentZpos;
            }
            this.NoteViews[this.noteIndiceIndex].Initialize(localPosition, noteIndex, noteData, this.basePlayer.IsBot, false);
            this.noteIndiceIndex++;
        }
    }

    protected void LoadNoteSlices(Note noteData, Vector3 slicePosition)
    {
        // The trail shows the time left until EndTime, scaled by NoteSpeed, so it shortens while
        // the note is held.
        float heldTailLength = ((noteData.EndTime - (float)Clock.CurrentTime) * this.NoteSpeed);
        BitOps.NoteIterator iterableIndices = BitOps.GetSetBits(noteData.ButtonMask).GetEnumerator();
        while (iterableIndices.MoveNext())
        {
            byte noteIndex = (byte)iterableIndices.Current;
            // Held trails take the sustain and open slots the scrolling pass left over; once a pool
            // is used up, the note's remaining lanes get no trail this frame.
            bool isOpen = (noteData.ButtonMask & 64) != 0;
            if (isOpen ? this.opensustainNoteIndex >= this.MaxOpenSustainCount : this.sustainNoteIndex >= this.MaxSustainCount)
            {
                break;
            }
            SpriteRenderer sustainImage2;
            SpriteRenderer hitoverlayspriterenderer;
            Color color;
            SpriteRenderer sustainImage;
            SpriteRenderer hitoverlayspriterenderer2;
            if (isOpen)
            {
                GameObject openSustainNote = this.OpenSustainObjects[this.opensustainNoteIndex];
                openSustainNote.SetActive(!this.UsesModChart);
                sustainImage2 = this.OpenSustainBodyRenderers[this.opensustainNoteIndex];
                hitoverlayspriterenderer = this.OpenSustainCapRenderers[this.opensustainNoteIndex];
                hitoverlayspriterenderer.enabled = true;
                slicePosition.x = 0f;
                openSustainNote.transform.localPosition = slicePosition;
                sustainImage2.sprite = Sustains[4];
                if (this.basePlayer.IsBot)
                {
                    hitoverlayspriterenderer.color = this.Appearance.BotColor;
                    sustainImage2.color = this.Appearance.BotColor;
                }
                else if (noteData.HasStarPower && (this.basePlayer as BaseGuitarPlayer).StarPowerAmount > 0f)
                {
                    color = (this.basePlayer.IsBot ? this.Appearance.BotStarPowerColor : this.Appearance.StarPowerColor);
                    hitoverlayspriterenderer.color = color;
                    sustainImage2.color = color;
                }
                else
                {
                    hitoverlayspriterenderer.color = this.Appearance.OpenSustainColor;
                    sustainImage2.color = this.Appearance.OpenSustainColor;
                }
                this.opensustainNoteIndex++;
            }
            else
            {
                GameObject sustainNote = this.SustainObjects[this.sustainNoteIndex];
                sustainNote.SetActive(!this.UsesModChart);
                sustainImage = this.SustainBodyRenderers[this.sustainNoteIndex];
                hitoverlayspriterenderer2 = this.SustainCapRenderers[this.sustainNoteIndex];
                hitoverlayspriterenderer2.enabled = true;
                slicePosition.x = this.firstNoteXPos + this.LaneSpacing * noteIndex;
                sustainNote.transform.localPosition = slicePosition;
                sustainImage.sprite = Sustains[3];
                if (this.basePlayer.IsBot)
                {
                    sustainImage.color = this.Appearance.BotColor;
                }
                else if (noteData.HasStarPower && (this.basePlayer as BaseGuitarPlayer).StarPowerAmount > 0f)
                {
                    sustainImage.color = (this.basePlayer.IsBot ? this.Appearance.BotStarPowerColor : this.Appearance.StarPowerColor);
                }
                else
                {
                    sustainImage.color = this.Appearance.LaneColors[(int)noteIndex];
                }
                // The cap takes the body's final colour, whichever branch set it.
                hitoverlayspriterenderer2.color = sustainImage.color;
                this.sustainNoteIndex++;
            }
            // Open notes use fret 5; lanes use their own index, which FretMapper turns into a part
            // index for the player's instrument.
            int fretIndex = (isOpen ? 5 : ((int)noteIndex));
            int initialHitPartIndex = FretMapper.GetFretPartIndex(fretIndex, this.basePlayer.Profile.Instrument);
            float whammy = ((this.basePlayer as BaseGuitarPlayer).WhammyValue);
            // In gamepad mode the whammy sign is dropped; e.g. -0.4 becomes 0.4.
            if (this.IsGamepadInput)
            {
                whammy = UnityEngine.Mathf.Abs(whammy);
            }
            Clock.NoteDispatcher.SetValueForFret(initialHitPartIndex, whammy);
            SpriteRenderer sustainImage3;
            Vector4 fretUVProperties;
            if (isOpen)
            {
                // The cursor was already advanced above, so the slot just filled is at cursor
                // minus one.
                sustainImage3 = this.OpenSustainCapRenderers[this.opensustainNoteIndex - 1];
                fretUVProperties = this.uSustainUV;
            }
            else
            {
                sustainImage3 = this.SustainCapRenderers[this.sustainNoteIndex - 1];
                fretUVProperties = this.SustainCapUV;
            }
            // Same layout as in SustainNote, but x carries the fret part index and y the remaining
            // held length.
            Vector4 sustainProps = new Vector4((float)initialHitPartIndex, heldTailLength, this.ScrollOffset, (Clock.NoteDispatcher.BaseNoteScale + Clock.NoteDispatcher.NoteScaleFactor) / 1024f);
            sustainImage3.GetPropertyBlock(this.PropertyBlock);
            this.PropertyBlock.SetVector(this.SustainPropertiesId, sustainProps);
            this.PropertyBlock.SetVector(this.UVPropertiesId, fretUVProperties);
            sustainImage3.SetPropertyBlock(this.PropertyBlock);
            // Open bodies get the full vector with the open UV; lane bodies get only the tail
            // length, as in SustainNote.
            if (isOpen)
            {
                sustainImage3 = this.OpenSustainBodyRenderers[this.opensustainNoteIndex - 1];
                sustainImage3.GetPropertyBlock(this.PropertyBlock);
                this.PropertyBlock.SetVector(this.SustainPropertiesId, sustainProps);
                this.PropertyBlock.SetVector(this.UVPropertiesId, openSustainUV);
            }
            else
            {
                sustainImage3 = this.SustainBodyRenderers[this.sustainNoteIndex - 1];
                sustainImage3.GetPropertyBlock(this.PropertyBlock);
                this.PropertyBlock.SetFloat(this.TailLengthId, heldTailLength);
            }
            sustainImage3.SetPropertyBlock(this.PropertyBlock);
        }
    }

}
