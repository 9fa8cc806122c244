/*
 * Drives the per-lane visuals of a five-lane note neck: fret animators, sustain, glow and flash
 * animators, note and sustain particle systems, and one animator for open-note hits. Awake turns
 * off particle emission when the global Particles setting is off, and Start copies colors from
 * NeckData into the animators and builds the two particle start-color gradients. SetNeckState
 * reacts to a hit note by its button mask, where bits 0–4 select lanes and the value 64 is the
 * open note. ReleaseNotes and SetHeadAngle stop sustain effects for the lanes in a mask.
 * ResetState mirrors the lanes left to right, and ClearNeck deactivates them and sets neckCleared.
 */
using System.Collections;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class NeckController : BaseNeckController
{
    /// <summary>
    /// Per-lane arrays indexed 0–4; every lane loop here reads index 4, so each array needs at
    /// least five entries.
    /// </summary>
    public Animator[] sustainAnimators;
    public Animator[] GlowAnimators;
    public Animator[] FlashAnimators;

    [SerializeField] private OpenHitAnimator openHitAnimator;
    [SerializeField] private ParticleSystem[] noteParticles;
    [SerializeField] private ParticleSystem[] sustainParticles;

    /// <summary>
    /// Mask last applied by SetNeckAngle; it starts at 0, so a first call with mask 0 returns
    /// without doing anything.
    /// </summary>
    private ushort lastPressMask;
    /// <summary>
    /// Set by ClearNeck; once true, SetNeckState no longer plays the open-note hit animation.
    /// </summary>
    private bool neckCleared = false;
    private ParticleSystem.MinMaxGradient opaqueGradient;
    private ParticleSystem.MinMaxGradient fadedGradient;


    /// <summary>
    /// Returns all five lanes to idle: each is deselected, its sustain particles stop and its
    /// sustain and glow animators stop, and the open-hit animator is paused.
    /// </summary>
    public override void UpdateNeckVisuals()
    {
        openHitAnimator.Pause();
        for (int i = 0; i < 5; i++)
        {
            fretAnimators[i].IsSelected = false;
            sustainParticles[i].Stop();
            sustainAnimators[i].StopOnDisable();
            GlowAnimators[i].StopOnDisable();
        }
    }

    public override void SetNeckAngle(ushort pressMask)
    {
        // Skips identical repeated masks. For example, mask 0b00101 resets frets 0 and 2 and
        // refreshes any other fret that is still highlighted.
        if (pressMask == lastPressMask)
        {
            return;
        }

        for (int i = 0; i < 5; i++)
        {
            int fretBit = 1 << i;
            if ((pressMask & fretBit) != 0) // if marked
            {
                fretAnimators[i].ResetState();
            }
            else if (fretAnimators[i].IsHighlighted)
            {
                fretAnimators[i].RefreshVisuals();
            }
        }

        lastPressMask = pressMask;
    }

    /// <summary>
    /// Picks between the two gradients built in Start. The MainModule arrives by value, but Unity's
    /// module setters write through to the particle system.
    /// </summary>
    private void SetStartColor(ParticleSystem.MainModule main, bool opaque)
    {
        if (opaque)
        {
            main.startColor = opaqueGradient;
            return;
        }
        else
        {
            main.startColor = fadedGradient;
            return;
        }
    }

    private void Start()
    {
        openHitAnimator.ActiveColor = NeckData.HitColor;
        openHitAnimator.DefaultColor = NeckData.OpenDefaultColor;
        foreach (var item in secondaryAnimators)
        {
            item.OffColor = NeckData.SecondaryOffColor;
            item.OnColor = NeckData.HitColor;
        }
        foreach (var item in sustainAnimators)
        {
            item.OffColor = NeckData.SustainOffColor;
            item.OnColor = NeckData.SustainOnColor;
        }
        foreach (var item in FlashAnimators)
        {
            item.OffColor = NeckData.FlashOffColor;
        }

        // Both gradients are built once here. Every particle system begins with the faded color
        // until SetStartColor switches it.
        opaqueGradient = new ParticleSystem.MinMaxGradient(NeckData.ParticleOpaqueColor);
        fadedGradient = new ParticleSystem.MinMaxGradient(NeckData.ParticleFadeColor);
        foreach (ParticleSystem c in noteParticles)
        {
            var main = c.main;
            main.startColor = fadedGradient;
        }
        foreach (ParticleSystem s in sustainParticles)
        {
            var main = s.main;
            main.startColor = fadedGradient;
        }
    }

    private void Awake()
    {
        // Without the global settings object the particle emission switches are left as they are.
        if (GlobalVariables.Instance == null) return;

        if (!GlobalVariables.Instance.Particles)
        {
            foreach (ParticleSystem c in noteParticles)
            {
                var emission = c.emission;
                emission.enabled = false;
            }
            foreach (var s in sustainParticles)
            {
                var emission = s.emission;
                emission.enabled = false;
            }
        }
    }

    public override void SetNeckState(Note note, bool flash, bool highlighted)
    {
        bool isSustain = note.Duration > 0f;
        // Mask 64 (bit 6) marks an open note. It is handled whole here and returns before the lane
        // loop, flashing only the middle lane (index 2) and setting every fret that is neither
        // highlighted nor selected to SetPlaybackState(false, true).
        if (note.ButtonMask == 64)
        {
            if (GlobalVariables.Instance.Flames && !neckCleared)
            {
                openHitAnimator.Play(isSustain);
            }
            if (flash)
            {
                spriteAnimators[2].Rewind();
                FlashAnimators[2].Rewind();
            }
            for (int i = 0; i < 5; i++)
            {
                if (!fretAnimators[i].IsHighlighted && !fretAnimators[i].IsSelected)
                {
                    fretAnimators[i].SetPlaybackState(false, true);
                }
            }
            return;
        }

        for (int i = 0; i < 5; i++)
        {
            int fretBit = 1 << i;
            // For example, ButtonMask 0b10010 plays lanes 1 and 4; bits above 4 are ignored by
            // this loop.
            if ((note.ButtonMask & fretBit) != 0) // if marked
            {
                fretAnimators[i].SetPlaybackState(isSustain, false);
                if (GlobalVariables.Instance.Flames)
                {
                    secondaryAnimators[i].ApplyColorAndRewind(highlighted);
                    if (isSustain)
                    {
                        SetStartColor(sustainParticles[i].main, highlighted);
                        // Cycling the object's active state before Play makes the sustain
                        // particles begin again for this note.
                        sustainParticles[i].gameObject.SetActive(false);
                        sustainParticles[i].gameObject.SetActive(true);
                        sustainParticles[i].Play();
                        sustainAnimators[i].ApplyColorAndRewind(highlighted);
                        GlowAnimators[i].Rewind();
                    }
                    else
                    {
                        SetStartColor(noteParticles[i].main, highlighted);
                        noteParticles[i].Play();
                    }
                }
                if (flash)
                {
                    spriteAnimators[i].Rewind();
                    FlashAnimators[i].Rewind();
                    // On a flash both particle systems take the highlight color, even when Flames
                    // is off and neither system is played.
                    SetStartColor(sustainParticles[i].main, highlighted);
                    SetStartColor(noteParticles[i].main, highlighted);
                }
            }
        }
    }

    /// <summary>
    /// Sets each fret's playback state in turn, 0.1 seconds apart, so five frets take about half a
    /// second.
    /// </summary>
    protected override IEnumerator RunNeckRoutine()
    {
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].SetPlaybackState(false, false);
            yield return new WaitForSeconds(0.1f);
        }
    }

    public override void ReleaseNotes(ushort releasedMask)
    {
        // A zero mask is treated as the open note being released, which shows its flames instead
        // of touching any lane.
        if (releasedMask == 0)
        {
            openHitAnimator.ShowFlames();
            return;
        }

        var e = BitOps.FromMask(releasedMask).Iterate();
        int index;
        while (e.HasNext())
        {
            index = e.Next();
            // Same teardown as SetHeadAngle except that the sustain animator stops only if playing
            // and the glow is blanked rather than stopped.
            fretAnimators[index].IsSelected = false;
            sustainParticles[index].Stop();
            sustainAnimators[index].StopIfPlaying();
            GlowAnimators[index].BlankOnDisable();
        }
    }

    /// <summary>
    /// Switches the particle start color and sustain animator color of all five lanes between
    /// opaque and faded.
    /// </summary>
    public override void SetVisible(bool opaque)
    {
        for (int i = 0; i < 5; i++)
        {
            SetStartColor(sustainParticles[i].main, opaque);
            SetStartColor(noteParticles[i].main, opaque);
            sustainAnimators[i].ApplyColor(opaque);
        }
    }

    public override void SetHeadAngle(ushort missedMask)
    {
        // The open-note value 64 only pauses the open-hit animator; any other mask stops the
        // sustain effects of each lane index the enumerator yields.
        if (missedMask == 64)
        {
            openHitAnimator.Pause();
        }
        else
        {
            int index;
            var e = BitOps.FromMask(missedMask).Enumerate();
            while (e.MoveNext())
            {
                index = e.Current;
                fretAnimators[index].IsSelected = false;
                sustainParticles[index].Stop();
                sustainAnimators[index].StopOnDisable();
                GlowAnimators[index].StopOnDisable();
            }
        }
    }

    public override void ClearNeck()
    {
        // The bound is fretAnimators.Length, so every other per-lane array must be at least that
        // long.
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(false);
            sustainAnimators[i].gameObject.SetActive(false);
            GlowAnimators[i].gameObject.SetActive(false);
            FlashAnimators[i].gameObject.SetActive(false);
            noteParticles[i].gameObject.SetActive(false);
            sustainParticles[i].gameObject.SetActive(false);
            neckCleared = true;
            secondaryAnimators[i].gameObject.SetActive(false);
            spriteAnimators[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors the neck. Reversing the arrays makes index 0 address what was lane 4, and only the
    /// first five note particles are reversed. fretAnimators itself keeps its order; instead frets
    /// 0↔4 and 1↔3 swap positions and scales, with x scale negated and z forced to 1. For example,
    /// fret 0 at x=-2 with scale (1,1,1) takes fret 4's position x=2 and scale (-1,1,1). Fret 2
    /// stays in place, and a second call restores the original layout except for z scale.
    /// </summary>
    public override void ResetState()
    {
        Array.Reverse(sustainAnimators);
        Array.Reverse(GlowAnimators);
        Array.Reverse(spriteAnimators);
        Array.Reverse(FlashAnimators);
        Array.Reverse(secondaryAnimators);
        Array.Reverse(noteParticles, 0, 5);
        Array.Reverse(sustainParticles);
        for (int i = 0; i < 2; i++)
        {
            Vector3 leftPosition = fretAnimators[i].transform.localPosition;
            Vector3 rightPosition = fretAnimators[4 - i].transform.localPosition;
            Vector3 leftScale = fretAnimators[i].transform.localScale;
            Vector3 rightScale = fretAnimators[4 - i].transform.localScale;
            fretAnimators[i].transform.localPosition = rightPosition;
            fretAnimators[i].transform.localScale = new Vector3(-rightScale.x, rightScale.y, 1);
            fretAnimators[4 - i].transform.localPosition = leftPosition;
            fretAnimators[4 - i].transform.localScale = new Vector3(-leftScale.x, leftScale.y, 1);
        }
    }
}
