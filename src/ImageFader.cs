/*
 * Fades a UI Image's alpha from one value to another over time, using FadeColor's RGB with an
 * interpolated alpha. A fade is armed by StartFade or RestartFade, which set the endpoints and
 * reset elapsed. It then advances only when one of the Tick methods is called, once per frame,
 * because nothing ticks on its own. The Get and Read members return either FadeColor's alpha or
 * the image's current alpha, and SetFadeAlpha writes an alpha at once without touching the fade
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageFader : MonoBehaviour
{
    public Image TargetImage;
    public Color FadeColor;
    private bool fading = false;
    private float fromAlpha;
    private float toAlpha = 1f;
    private float duration = 1f;
    private float elapsed = 0f;

    /// <summary>
    /// Adds the frame time, clamps elapsed to duration and writes FadeColor with the interpolated
    /// alpha. For example, from 0 to 1 over a duration of 2 with elapsed 0.5 gives alpha 0.25.
    /// fading stays set after the end, so later calls keep rewriting the final alpha.
    /// </summary>
    public void TickFade()
    {
        if (fading)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                elapsed = duration;
                fading = true;
            }
            Color color = FadeColor;
            color.a = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
            TargetImage.color = color;
        }
    }

    public float GetFadeAlpha()
    {
        return FadeColor.a;
    }

    public float ImageAlpha => TargetImage.color.a;

    /// <summary>
    /// Duration must be positive, because the ticks divide elapsed by it; with zero, the first tick
    /// computes 0 / 0.
    /// </summary>
    public void StartFade(float from, float to, float duration)
    {
        fromAlpha = from;
        toAlpha = to;
        elapsed = 0f;
        this.duration = duration;
        fading = true;
    }

    public void SetFadeAlpha(float alpha)
    {
        Color color = FadeColor;
        color.a = alpha;
        TargetImage.color = color;
    }

    public float GetImageAlpha()
    {
        return TargetImage.color.a;
    }

    public float GetFadeColorAlpha()
    {
        return FadeColor.a;
    }

    public void TickFadeHold()
    {
        if (fading)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                elapsed = duration;
                fading = true;
            }
            Color color = FadeColor;
            color.a = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
            TargetImage.color = color;
        }
    }

    public void TickFadeLoop()
    {
        if (fading)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                elapsed = duration;
                fading = true;
            }
            Color color = FadeColor;
            color.a = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
            TargetImage.color = color;
        }
    }

    /// <summary>
    /// This is the only tick variant that clears fading when the end is reached, so after
    /// completing it stops writing to the image.
    /// </summary>
    public void TickFadeOut()
    {
        if (fading)
        {
            elapsed += Time.deltaTime;
            if (elapsed >= duration)
            {
                elapsed = duration;
                fading = false;
            }
            Color color = FadeColor;
            color.a = Mathf.Lerp(fromAlpha, toAlpha, elapsed / duration);
            TargetImage.color = color;
        }
    }

    public float ReadFadeAlpha()
    {
        return FadeColor.a;
    }

    public float FadeAlpha => FadeColor.a;

    public float ReadTintAlpha()
    {
        return FadeColor.a;
    }

    public void RestartFade(float from, float to, float duration)
    {
        fromAlpha = from;
        toAlpha = to;
        elapsed = 0f;
        this.duration = duration;
        fading = true;
    }

    public float ReadFadeColorAlpha()
    {
        return FadeColor.a;
    }
}
