/*
 * Animates a three-fret neck's light frames and flame effects. RunNeckRoutine passes a single
 * moving bit to SetNeckAngle, which turns pattern bits into per-fret cutout frames and caches the
 * last pattern it applied. SetNeckState rewinds flame and sprite animators for each fret named in
 * a note's button mask. ResetState reverses the animator order and turns on lift mode, so later
 * calls address the frets mirrored.
 */
using UnityEngine;
using System.Collections;
using System;

public class GHLNeckController : BaseNeckController
{
    private bool liftModeEnabled = false;

    /// <summary>
    /// Seconds of unscaled real time that RunNeckRoutine holds each step.
    /// </summary>
    private float lightAnimSkipTime = 0.1f;

    protected override IEnumerator RunNeckRoutine()
    {
        float _time = Time.realtimeSinceStartup;
        byte _state = 1;
        // The state doubles each step, so it shows 1, 2, 4, 8, 16, 32 and 64 in turn; reaching 128
        // ends the loop.
        while (_state < 128)
        {
            SetNeckAngle(_state);

            if (_time + lightAnimSkipTime < Time.realtimeSinceStartup)
            {
                _state <<= 1;
                _time = Time.realtimeSinceStartup;
            }

            yield return null;
        }
        yield break;
    }

    public override void SetHeadAngle(ushort lightPattern)
    {
    }

    public override void UpdateNeckVisuals()
    {
    }

    /// <summary>
    /// what to light
    /// </summary>
    public override void SetNeckAngle(ushort lightPattern)
    {
        // Skips the work when the pattern equals the one last applied, since LastLightPattern is set
        // to it at the end.
        if (lightPattern == LastLightPattern)
        {
            return;
        }

        // now parse patterns

        ushort fret0Frame = 0;
        ushort fret1Frame = 0;
        ushort fret2Frame = 0;

        // Lift mode adds frame bit 4 to every fret, whatever the pattern.
        if (liftModeEnabled)
        {
            fret0Frame |= 4;
            fret1Frame |= 4;
            fret2Frame |= 4;
        }
        // Bits 1, 2 and 4 set frame bit 1, and bits 8, 16 and 32 set frame bit 2, on frets 0, 1
        // and 2 in that order. For example, pattern 9 gives fret 0 frame 3 and the other frets
        // frame 0, or 7, 4 and 4 in lift mode.
        if ((lightPattern & 1) != 0) fret0Frame |= 1;
        if ((lightPattern & 2) != 0) fret1Frame |= 1;
        if ((lightPattern & 4) != 0) fret2Frame |= 1;

        if ((lightPattern & 8) != 0) fret0Frame |= 2;
        if ((lightPattern & 16) != 0) fret1Frame |= 2;
        if ((lightPattern & 32) != 0) fret2Frame |= 2;

        (fretAnimators[0] as GHLFret_Animator).ApplyCutoutFrame(NeckData, 0, fret0Frame);
        (fretAnimators[1] as GHLFret_Animator).ApplyCutoutFrame(NeckData, 1, fret1Frame);
        (fretAnimators[2] as GHLFret_Animator).ApplyCutoutFrame(NeckData, 2, fret2Frame);

        LastLightPattern = lightPattern;
    }

    public override void SetVisible(bool toggle)
    {
    }

    public override void SetNeckState(Note note, bool hopo_mode, bool hasTaps)
    {
        if (!GlobalVariables.Instance.Flames)
        {
            return;
        }
        // Mask bits 1 and 8 both map to fret 0, the same pairing SetNeckAngle uses.
        if ((note.ButtonMask & (1 | 8)) != 0)
        {
            secondaryAnimators[0].ApplyColorAndRewind(hasTaps);
            if (hopo_mode)
            {
                spriteAnimators[0].Rewind();
            }
        }
        if ((note.ButtonMask & (2 | 16)) != 0)
        {
            secondaryAnimators[1].ApplyColorAndRewind(hasTaps);
            if (hopo_mode)
            {
                spriteAnimators[1].Rewind();
            }
        }
        if ((note.ButtonMask & (4 | 32)) != 0)
        {
            secondaryAnimators[2].ApplyColorAndRewind(hasTaps);
            if (hopo_mode)
            {
                spriteAnimators[2].Rewind();
            }
        }
        // Bit 64 drives both extra secondary animators and rewinds the middle sprite animator.
        if ((note.ButtonMask & 64) != 0)
        {
            secondaryAnimators[3].ApplyColorAndRewind(hasTaps);
            secondaryAnimators[4].ApplyColorAndRewind(hasTaps);
            if (hopo_mode)
            {
                spriteAnimators[1].Rewind();
            }
        }
    }

    public override void ResetState()
    {
        Array.Reverse(fretAnimators);
        Array.Reverse(spriteAnimators);
        // Only secondary slots 0 and 2 swap; slots 1, 3 and 4 keep their places.
        Animator first = secondaryAnimators[0];
        Animator third = secondaryAnimators[2];
        secondaryAnimators[0] = third;
        secondaryAnimators[2] = first;

        liftModeEnabled = true;
    }

    public override void ClearNeck()
    {
        // Secondary and sprite arrays must hold at least as many entries as fretAnimators.
        for (int i = 0; i < fretAnimators.Length; i++)
        {
            fretAnimators[i].gameObject.SetActive(false);
            secondaryAnimators[i].gameObject.SetActive(false);
            spriteAnimators[i].gameObject.SetActive(false);
        }
        secondaryAnimators[3].gameObject.SetActive(false);
        secondaryAnimators[4].gameObject.SetActive(false);
    }
}
