/*
 * Maps a level from 0 to 55 onto one of four fade amounts and sets TrackFader's near distance from
 * it. StepUp and DecrementLevel move Level and recompute Index as Level divided by 14, so levels
 * 0–13 pick 0.9 and levels 42–55 pick 0.3. ApplyDefault jumps to level 49 and pushes the value at
 * once. While enabled, Update eases current toward the chosen preset by up to deltaTime per frame
 * and pushes each step.
 */
using UnityEngine;

public class BrutalFader : MonoBehaviour
{
    public const int IndexDivisor = 14;

    public const int MaxCounter = 55;

    public const int BaseValue = 1;

    public const int DefaultStep = 3;

    [Range(0, MaxCounter)]
    public int Level = 49;

    public int Index = 3;

    public TrackFadeManager TrackFader;

    public BasePlayer Player;

    public bool IsDirty;

    private readonly float[] presets = {0.9f, 0.7f, 0.5f, 0.3f};

    private float current;

    public void DecrementLevel()
    {
        Level--;
        // Clamped at 0, so Index never drops below 0 (preset 0.9).
        if (Level < 0)
        {
            Level = 0;
        }

        Index = Level / IndexDivisor;
    }

    private void Start()
    {
        if (IsDirty)
        {
            ApplyDefault();
        }

        // Runs the default only if the component was marked dirty before Start.
        enabled = false;
    }

    public void RequestRefresh()
    {
        IsDirty = true;
    }

    private void Update()
    {
        if (!enabled)
        {
            return;
        }

        var t = presets[Index];

        if (Mathf.Abs(current - t) > float.Epsilon)
        {
            current = Mathf.MoveTowards(current, t, Time.deltaTime);
            TrackFader.near = Mathf.Lerp(0f, TrackFader.far, current);
            TrackFader.CurrentTarget = FadeTarget.Notes;
            TrackFader.CacheAndNotify();
        }
    }

    public void MarkDirty()
    {
        IsDirty = true;
    }

    public void StepUp()
    {
        Level += DefaultStep;
        // Clamped at 55; 55 / 14 = 3, so Index stays within the four presets.
        if (Level > MaxCounter)
        {
            Level = MaxCounter;
        }

        Index = Level / IndexDivisor;
    }

    public void ApplyDefault()
    {
        Level = 49;
        Index = Level / IndexDivisor;
        current = presets[Index];
        TrackFader.CurrentTarget = FadeTarget.Notes;
        // near = far × current, so with current 0.3 near is 30% of far.
        TrackFader.near = Mathf.Lerp(0f, TrackFader.far, current);
        TrackFader.CacheAndNotify();
    }
}
