/*
 * Turns lane masks and note hits into per-lane drum neck animation. Each lane-mask method may
 * first pass the mask through a lookup table when mirroring is on, and it drops a mask equal to
 * the last one stored. Otherwise it changes fret animator playback, resets the lanes whose bits
 * are set, and starts FretOff to refresh each of those frets after a short delay. The note methods
 * rewind glow and sprite animators for chord members, then set fret, accent, ghost or secondary
 * animators and particles for the note's lanes. Start copies NeckData colors into the animators
 * before notes arrive.
 */
using System.Collections;
using UnityEngine;

public class DrumsNeckController : BaseNeckController
{
    /// <summary>
    /// Indexed by the same lane index as fretAnimators, so it must hold at least
    /// fretAnimators.Length entries.
    /// </summary>
    public Animator[] glowAnimators;

    [SerializeField] private OpenHitAnimator openHitAnimator;

    /// <summary>
    /// One particle system per fret lane. Awake may turn off their emission, and the note methods
    /// recolor and play them per hit.
    /// </summary>
    [SerializeField] private ParticleSystem[] noteParticles;
    public Animator[] ghostAnimators;
    public Animator[] accentAnimators;
    /// <summary>
    /// Holds the mask after any remapping. All lane-mask methods share it, so a mask equal to
    /// whatever any of them applied last is ignored. It starts at 0, so an incoming 0 is skipped
    /// until some other mask has been stored.
    /// </summary>
    private ushort lastLaneMask;
    /// <summary>
    /// ClearNeck and ShowAllLanes set this. Only the open-hit animation reads it.
    /// </summary>
    private bool lanesHidden;
    /// <summary>
    /// When true, masks go through ReverseLaneBits, RemapLegacyMask or RemapLaneBits before use.
    /// Which table applies depends on the calling method.
    /// </summary>
    private bool mirrorLanes;
    private ParticleSystem.MinMaxGradient highlightParticleGradient;
    private ParticleSystem.MinMaxGradient defaultParticleGradient;
    /// <summary>
    /// A single WaitForSeconds of about 33 ms, yielded by every FretOff coroutine instead of
    /// allocating a new one per fret.
    /// </summary>
    private readonly YieldInstruction fretResetDelay = new WaitForSeconds(0.033f);

    public override void EnableMirrorLanes()
    {
        mirrorLanes = true;
    }

    public override void DisableMirrorLanes()
    {
        mirrorLanes = false;
    }

    public override void ResetState()
    {
        mirrorLanes = true;
    }

    /// <summary>
    /// Stops the frets one at a time in index order, waiting 0.1 s after each. With five frets the
    /// last stop comes 0.4 s after the first, and the coroutine ends 0.1 s later.
    /// </summary>
    protected override IEnumerator RunNeckRoutine()
    {
        for (var i = 0x0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].SetPlaybackState(false, false);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public override void ApplyPrimaryLaneMask(ushort laneMask)
    {
        if (mirrorLanes)
        {
            laneMask = RemapLegacyMask(laneMask);
        }

        // The comparison uses the remapped value, matching what is stored at the end.
        if (laneMask == lastLaneMask)
        {
            return;
        }

        // If any of bits 1, 3, 5 or 6 is set, playback is switched on for frets 1 and up. Fret 0
        // is never touched here.
        if ((laneMask & 0x6a) != 0x0)
        {
            for (var i = 1; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(true, false);
            }
        }

        for (var i = 1; i < fretAnimators.Length; i++)
        {
            // & binds tighter than |, and >> tighter than &. Bits 1, 3 and 5 are cleared, then
            // bits 0–2 and 4 are shifted down three and ORed in. Example: 0x10 gives 0x10 | 0x2 =
            // 0x12.
            var laneBits = laneMask & ~0x2a | (laneMask & 0x17) >> 0x3;
            // Subtraction binds before the shift, so fret i tests bit i−1. With laneBits 0x12,
            // frets 2 and 5 (if present) are reset.
            var laneBit = 0x1 << i - 0x0 - 0x1;
            if ((laneBits & laneBit) != 0x0)
            {
                fretAnimators[i].ResetState();
                // Each matching fret gets its own coroutine. A fret hit again before the delay
                // ends gets a second refresh.
                StartCoroutine(FretOff(fretAnimators[i]));
            }
        }

        lastLaneMask = laneMask;
    }

    public override void UpdateNeckVisuals()
    {
    }

    public override void SetHeadAngle(ushort angle)
    {
    }

    public override void SetVisible(bool visible)
    {
    }

    public override void SetNeckAngle(ushort laneMask)
    {
        if (mirrorLanes)
        {
            laneMask = ReverseLaneBits(laneMask);
        }

        if (laneMask == lastLaneMask)
        {
            return;
        }

        // Bit 7 alone (0x80) is enough to call SetPlaybackState(false, true) on every fret before
        // the per-lane pass.
        if ((laneMask & 0x1 << 0x7) != 0x0)
        {
            for (var i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(false, true);
            }
        }

        for (var i = 0; i < fretAnimators.Length; i++)
        {
            // Keeps the low four bits and folds bits 4–6 down onto bits 1–3. Example: 0x20 becomes
            // 0x4, so only fret 2 is reset.
            var laneBits = laneMask & 0xf | (laneMask & (0x1 << 0x6 | 0x1 << 0x5 | 0x1 << 0x4)) >> 0x3;
            var laneBit = 0x1 << i;
            if ((laneBits & laneBit) != 0x0)
            {
                fretAnimators[i].ResetState();
                StartCoroutine(FretOff(fretAnimators[i]));
            }
        }

        lastLaneMask = laneMask;
    }

    public override void SetNeckState(Note note, bool showChord, bool highlighted)
    {
        if (showChord)
        {
            var chordEnumerator = note.Chord.Enumerate();
            while (chordEnumerator.MoveNext())
            {
                var chordNote = chordEnumerator.Current;
                // Lane starts at 4. A chord note whose mask is exactly 0x80 skips the search, so
                // sprite animator 4 is rewound for it.
                var lane = 0x4;
                var chordMask = chordNote.ButtonMask;
                if (mirrorLanes)
                {
                    chordMask = ReverseLaneBits(chordMask);
                }

                if (chordMask != (0x1 << 0x7))
                {
                    for (lane = 0x0; lane < fretAnimators.Length; lane++)
                    {
                        // If any of bits 4–6 is set, the whole mask is shifted down three, which
                        // drops bits 0–2. Example: 0x10 becomes 0x2, so lane 1's glow is rewound,
                        // and its sprite is rewound after the break.
                        var shiftedMask = (chordMask & 0x70) != 0x0 ? chordMask >> 0x3 : chordMask;
                        var laneBit = 0x1 << lane;
                        if ((shiftedMask & laneBit) != 0x0)
                        {
                            glowAnimators[lane].Rewind();
                            break;
                        }
                    }
                }

                spriteAnimators[lane].Rewind();
            }
        }

        var buttonMask = note.ButtonMask;
        if (mirrorLanes)
        {
            buttonMask = ReverseLaneBits(buttonMask);
        }

        // The raw note mask is tested, not the mirrored one. ReverseLaneBits maps 0x80 to itself,
        // so the outcome is the same either way.
        if (note.ButtonMask == 0x1 << 0x7)
        {
            // The open-hit animation needs Flames on and the lanes not cleared. The fret stop
            // below runs regardless.
            if (GlobalVariables.Instance.Flames && !lanesHidden)
            {
                openHitAnimator.Play(false);
            }

            for (var i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(false, true);
            }
        }
        else
        {
            for (var i = 0; i < fretAnimators.Length; i++)
            {
                // Same folding as SetNeckAngle, so mirrored bits 4–6 light frets 1–3.
                var laneBits = buttonMask & 0xf | (buttonMask & 0x70) >> 0x3;
                var laneBit = 0x1 << i;
                if ((laneBits & laneBit) != 0x0)
                {
                    fretAnimators[i].SetPlaybackState(false, false);
                    if (GlobalVariables.Instance.Flames)
                    {
                        // Accent and ghost animators are chosen only for open notes. Every other
                        // hit goes to the secondary animator of that lane.
                        if (note.IsOpenNote && note.IsDrumAccent)
                        {
                            accentAnimators[i].ApplyColorAndRewind(highlighted);
                        }
                        else if (note.IsOpenNote && note.IsDrumGhost)
                        {
                            ghostAnimators[i].ApplyColorAndRewind(highlighted);
                        }
                        else
                        {
                            secondaryAnimators[i].ApplyColorAndRewind(highlighted);
                        }

                        // main is Unity's module accessor, so assigning startColor on this local
                        // changes the particle system itself.
                        var main = noteParticles[i].main;
                        if (highlighted)
                        {
                            main.startColor = highlightParticleGradient;
                        }
                        else
                        {
                            main.startColor = defaultParticleGradient;
                        }

                        noteParticles[i].Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fret, glow, particle and secondary objects are shown, while sprite, ghost and accent objects
    /// are left inactive. lanesHidden is cleared inside the loop, so with no frets it keeps its old
    /// value.
    /// </summary>
    public override void ShowAllLanes()
    {
        for (var i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(true);
            glowAnimators[i].gameObject.SetActive(true);
            noteParticles[i].gameObject.SetActive(true);
            lanesHidden = false;
            secondaryAnimators[i].gameObject.SetActive(true);
            spriteAnimators[i].gameObject.SetActive(false);
            ghostAnimators[i].gameObject.SetActive(false);
            accentAnimators[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every per-lane object. As in ShowAllLanes, lanesHidden changes only if at least one
    /// fret exists.
    /// </summary>
    public override void ClearNeck()
    {
        for (var i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(false);
            glowAnimators[i].gameObject.SetActive(false);
            noteParticles[i].gameObject.SetActive(false);
            lanesHidden = true;
            secondaryAnimators[i].gameObject.SetActive(false);
            spriteAnimators[i].gameObject.SetActive(false);
            ghostAnimators[i].gameObject.SetActive(false);
            accentAnimators[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles single-bit values only. 0x1↔0x8, 0x2↔0x4, 0x10↔0x20, 0x80 stays put and 0x40 becomes
    /// 0x1. Zero and every multi-bit mask fall to 0.
    /// </summary>
    protected ushort ReverseLaneBits(ushort value)
    {
        switch (value)
        {
            case 0x1:
            {
                return 0x8;
            }
            case 0x2:
            {
                return 0x4;
            }
            case 0x4:
            {
                return 0x2;
            }
            case 0x8:
            {
                return 0x1;
            }
            case 0x1 << 0x7:
            {
                return 0x1 << 0x7;
            }
            case 0x1 << 0x4:
            {
                return 0x1 << 0x5;
            }
            case 0x1 << 0x5:
            {
                return 0x1 << 0x4;
            }
            case 0x1 << 0x6:
            {
                return 0x1;
            }
            default:
            {
                return 0x0;
            }
        }
    }

    /// <summary>
    /// A fixed lookup in which any value not listed, including every other combined mask, returns
    /// 0.
    /// </summary>
    protected ushort RemapLegacyMask(ushort value)
    {
        switch (value)
        {
            case 0x1:
            {
                return 0x5;
            }
            case 0x2:
            {
                return 0x0;
            }
            case 0x4:
            {
                return 0x2;
            }
            case 0x6:
            {
                return 0x0;
            }
            case 0x1 << 0x7:
            {
                return 0x0;
            }
            case 0x35:
            {
                return 0x94;
            }
            default:
            {
                return 0x0;
            }
        }
    }

    /// <summary>
    /// Values not listed return 1, so an empty mask of 0 becomes 1 after remapping.
    /// </summary>
    protected ushort RemapLaneBits(ushort value)
    {
        switch (value)
        {
            case 0x1:
            {
                return 0x7;
            }
            case 0x2:
            {
                return 0x5;
            }
            case 0x4:
            {
                return 0x3;
            }
            case 0x6:
            {
                return 0x0;
            }
            case 0x7b:
            {
                return 0x0;
            }
            default:
            {
                return 0x1;
            }
        }
    }

    public override void ApplySecondaryLaneMask(ushort laneMask)
    {
        if (mirrorLanes)
        {
            laneMask = RemapLaneBits(laneMask);
        }

        if (laneMask == lastLaneMask)
        {
            return;
        }

        // Stops playback on all frets when bit 1 or bit 5 is set.
        if ((laneMask & (0x1 << 0x5 | 0x1 << 0x1)) != 0x0)
        {
            for (var i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(false, true);
            }
        }

        for (var i = 0; i < fretAnimators.Length; i++)
        {
            // (laneMask & 0x30) is at most 0x30, so shifting it by 8 gives 0. laneBits is
            // therefore laneMask with bits 2, 3, 4 and 6 cleared. Example: 0x23 stays 0x23 and
            // tests frets 0, 1 and 5.
            var laneBits = laneMask & ~0x5c | (laneMask & 0x30) >> 0x8;
            var laneBit = 0x1 << i - 0x0;
            if ((laneBits & laneBit) != 0x0)
            {
                fretAnimators[i].ResetState();
                StartCoroutine(FretOff(fretAnimators[i]));
            }
        }

        lastLaneMask = laneMask;
    }

    public override void ApplyHighLaneMask(ushort laneMask)
    {
        if (mirrorLanes)
        {
            laneMask = RemapLaneBits(laneMask);
        }

        if (laneMask == lastLaneMask)
        {
            return;
        }

        // Any set bit other than bit 5 switches every fret to SetPlaybackState(true, true).
        if ((laneMask & ~0x20) != 0x0)
        {
            for (var i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(true, true);
            }
        }

        for (var i = 0; i < fretAnimators.Length; i++)
        {
            // Clears bits 2, 5 and 6, then ORs in the mask without bits 1, 3, 4 and 5, shifted
            // down five. Example: 0x41 gives 0x01 | 0x2 = 0x3.
            var laneBits = laneMask & ~0x64 | (laneMask & ~0x3a) >> 0x5;
            // Only the fret index's low two bits pick the bit. With laneBits 0x3, frets 0, 1, 4
            // and 5 (if present) all match.
            var laneBit = 0x1 << (i & 0x3);
            if ((laneBits & laneBit) != 0x0)
            {
                fretAnimators[i].ResetState();
                StartCoroutine(FretOff(fretAnimators[i]));
            }
        }

        lastLaneMask = laneMask;
    }

    public override void ApplyLegacyNoteChart(Note note, bool showChord, bool highlighted)
    {
        if (showChord)
        {
            var chordEnumerator = note.Chord.GetEnumerator();
            while (chordEnumerator.Rewind())
            {
                var chordNote = chordEnumerator.GetCurrentNote();
                var lane = 0x4;
                var chordMask = chordNote.ButtonMask;
                if (mirrorLanes)
                {
                    chordMask = RemapLaneBits(chordMask);
                }

                // The constant evaluates to 0x1d (0x1 & 0x5 is 0x1). A chord note with that
                // remapped mask skips the search and rewinds sprite 4.
                if (chordMask != (0x1 & 0x5 | 0x1 << 0x4 | 0x1 << 0x3 | 0x1 << 0x2))
                {
                    for (lane = 0x1; lane < fretAnimators.Length; lane++)
                    {
                        // Shifting by zero leaves the value unchanged, so both branches yield
                        // chordMask. Lane L tests bit L−1, starting from lane 1.
                        var shiftedMask = (chordMask & 0x1 << 0x5) != 0x0 ? chordMask << 0x0 : chordMask;
                        var laneBit = 0x1 << lane - 0x0 - 0x1;
                        if ((shiftedMask & laneBit) != 0x0)
                        {
                            glowAnimators[lane].RestartPlayback();
                            break;
                        }
                    }
                }

                spriteAnimators[lane].Rewind();
            }
        }

        var buttonMask = note.ButtonMask;
        if (mirrorLanes)
        {
            buttonMask = RemapLaneBits(buttonMask);
        }

        // Compares the unremapped note mask with 0x41. Frets from index 1 are then stopped.
        if (note.ButtonMask == (0x1 | 0x1 << 0x6))
        {
            if (GlobalVariables.Instance.Flames && !lanesHidden)
            {
                openHitAnimator.PrepareAnimation(true);
            }

            for (var i = 0x1; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(false, false);
            }
        }
        else
        {
            for (var i = 0x1; i < fretAnimators.Length; i++)
            {
                // (buttonMask & 0xc) >> 4 is always 0, so laneBits is buttonMask & 0x65. Fret i
                // tests bit i from i = 1, so bit 0 never lights a fret. Example: remapped 0x5
                // gives 0x5, so fret 2 fires.
                var laneBits = buttonMask & 0x65 | (buttonMask & 0xc) >> 0x4;
                var laneBit = 0x1 << i - 0x0;
                if ((laneBits & laneBit) != 0x0)
                {
                    fretAnimators[i].SetPlaybackState(false, false);
                    if (GlobalVariables.Instance.Flames)
                    {
                        if (note.IsOpenNote && note.IsDrumAccent)
                        {
                            accentAnimators[i].ApplyColorAndRewind(highlighted);
                        }
                        else if (note.IsOpenNote && note.IsDrumGhost)
                        {
                            ghostAnimators[i].ApplyColorAndRestart(highlighted);
                        }
                        else
                        {
                            secondaryAnimators[i].ApplyColorAndRewind(highlighted);
                        }

                        var main = noteParticles[i].main;
                        if (highlighted)
                        {
                            main.startColor = highlightParticleGradient;
                        }
                        else
                        {
                            main.startColor = defaultParticleGradient;
                        }

                        noteParticles[i].Play();
                    }
                }
            }
        }
    }

    public override void ApplyTertiaryNoteChart(Note note, bool showChord, bool highlighted)
    {
        if (showChord)
        {
            var chordEnumerator = note.GetEnumerator().AsEnumerator();
            while (chordEnumerator.Advance())
            {
                var chordNote = chordEnumerator.GetCurrent();
                var lane = 0x5;
                var chordMask = chordNote.ButtonMask;
                if (mirrorLanes)
                {
                    chordMask = RemapLaneBits(chordMask);
                }

                // The constant evaluates to 0x3d. Only a chord mask equal to it skips the lane
                // search and rewinds sprite 5.
                if (chordMask != (0xd | 0x1 << 0x2 | 0x1 << 0x4 | 0x1 << 0x5))
                {
                    for (lane = 0x0; lane < fretAnimators.Length; lane++)
                    {
                        // If any bit outside bits 0, 4 and 6 is set, the mask is shifted right by
                        // eight, keeping only its high byte. Example: 0x7 becomes 0, so no lane
                        // matches, while 0x1 is kept and matches lane 0.
                        var shiftedMask = (chordMask & ~(0x1 | 0x1 << 0x4 | 0x1 << 0x6)) != 0x0
                            ? chordMask >> 0x8
                            : chordMask;
                        var laneBit = 0x1 << lane - 0x0;
                        if ((shiftedMask & laneBit) != 0x0)
                        {
                            glowAnimators[lane].Rewind();
                            break;
                        }
                    }
                }

                spriteAnimators[lane].Rewind();
            }
        }

        var buttonMask = note.ButtonMask;
        if (mirrorLanes)
        {
            // Unlike the chord loop above, which uses RemapLaneBits, the hit mask here is mirrored
            // with ReverseLaneBits.
            buttonMask = ReverseLaneBits(buttonMask);
        }

        // The char literal converts to its numeric code for the comparison with the unmirrored
        // mask.
        if (note.ButtonMask == 'z')
        {
            if (GlobalVariables.Instance.Flames && !lanesHidden)
            {
                openHitAnimator.PrepareAnimation(true);
            }

            for (var i = 0; i < fretAnimators.Length; i++)
            {
                fretAnimators[i].SetPlaybackState(false, true);
            }
        }
        else
        {
            for (var i = 0; i < fretAnimators.Length; i++)
            {
                // Example: mirrored 0x4 gives 0x4 & 0x5d = 0x4, and (0x4 & ~0x6b) >> 1 = 0x2.
                // laneBits is 0x6, so frets 1 and 2 fire.
                var laneBits = buttonMask & 0x5d | (buttonMask & ~0x6b) >> 0x1;
                var laneBit = 0x1 << i - 0x0;
                if ((laneBits & laneBit) != 0x0)
                {
                    fretAnimators[i].SetPlaybackState(false, false);
                    if (GlobalVariables.Instance.Flames)
                    {
                        if (note.IsOpenNote && note.IsDrumAccent)
                        {
                            accentAnimators[i].ApplyColorAndReplay(highlighted);
                        }
                        else if (note.IsOpenNote && note.IsDrumGhost)
                        {
                            ghostAnimators[i].SetColorStateAndRestart(highlighted);
                        }
                        else
                        {
                            secondaryAnimators[i].ApplyColorAndReplay(highlighted);
                        }

                        var main = noteParticles[i].main;
                        if (highlighted)
                        {
                            main.startColor = highlightParticleGradient;
                        }
                        else
                        {
                            main.startColor = defaultParticleGradient;
                        }

                        noteParticles[i].Play();
                    }
                }
            }
        }
    }

    private void Awake()
    {
        // Without a GlobalVariables instance the particles keep their configured emission.
        if (GlobalVariables.Instance == null)
        {
            return;
        }

        if (!GlobalVariables.Instance.Particles)
        {
            // Emission is switched off through each module accessor. The systems can still be told
            // to play, but they emit nothing.
            foreach (var noteParticle in noteParticles)
            {
                var emission = noteParticle.emission;
                emission.enabled = false;
            }
        }
    }

    /// <summary>
    /// Colors are applied in Start so that NeckData values set after Awake are picked up.
    /// </summary>
    private void Start()
    {
        // Open-hit and secondary animators use HitColor as their active color. Glow animators get
        // only an off color.
        openHitAnimator.ActiveColor = NeckData.HitColor;
        openHitAnimator.DefaultColor = NeckData.OpenColor;
        foreach (var animator in secondaryAnimators)
        {
            animator.OffColor = NeckData.DrumColor;
            animator.OnColor = NeckData.HitColor;
        }

        foreach (var animator in glowAnimators)
        {
            animator.OffColor = NeckData.GlowColor;
        }

        // Built once here and then reused by every note hit, which picks one of the two by the
        // highlighted flag.
        highlightParticleGradient = new ParticleSystem.MinMaxGradient(NeckData.HighlightParticleColor);
        defaultParticleGradient = new ParticleSystem.MinMaxGradient(NeckData.ParticleColor);
        // Every lane starts with the default gradient until a highlighted hit changes it.
        foreach (var noteParticle in noteParticles)
        {
            var main = noteParticle.main;
            main.startColor = defaultParticleGradient;
        }
    }

    /// <summary>
    /// Started once per reset fret. After the shared delay the fret redraws its current state
    /// through RefreshVisuals.
    /// </summary>
    private IEnumerator FretOff(BaseFretAnimator fret)
    {
        yield return fretResetDelay;
        fret.RefreshVisuals();
    }
}
