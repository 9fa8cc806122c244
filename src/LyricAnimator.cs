/*
 * Animates a TextMeshPro label's anchored position, uniform scale and alpha together over one
 * shared duration. Configure methods store the label, the endpoints and an enable flag for each
 * channel, and a Set...Time method stores the duration. A Tick method called each frame advances
 * elapsed, interpolates each enabled channel, snaps them to their end values once elapsed reaches
 * duration, and then calls a reset method. Position and scale both write to the RectTransform
 * stored by ConfigurePosition, while alpha writes to the stored text object. The tick variants
 * differ in the duration threshold that lets them run and in which reset they call.
 */
using UnityEngine;
using TMPro;

public class LyricAnimator : MonoBehaviour
{
    /// <summary>
    /// All three channels share elapsed and duration, and every interpolation uses elapsed /
    /// duration as its progress.
    /// </summary>
    private float elapsed = 0f;
    private float duration = 0f;
    private float alphaFrom = 0f;
    private float alphaTo = 0f;
    private TextMeshProUGUI text = null;
    private float scaleFrom = 0f;
    private float scaleTo = 0f;
    /// <summary>
    /// scaleDelay is a fraction of duration, not seconds: UpdateScale holds scaleFrom until elapsed
    /// / duration passes it.
    /// </summary>
    private float scaleDelay = 0f;
    private RectTransform target = null;
    private Vector2 positionFrom = Vector2.zero;
    private Vector2 positionTo = Vector2.zero;
    private bool animatePosition = false;
    private bool animateAlpha = false;
    private bool animateScale = false;

    private void UpdatePosition()
    {
        target.anchoredPosition = Vector2.Lerp(positionFrom, positionTo, elapsed / duration);
    }

    public void SetDuration(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Runs only while duration is positive, so once ResetState zeroes it the call does nothing.
    /// Channels are interpolated first and then, once elapsed reaches duration, snapped to their
    /// exact end values before the state is cleared.
    /// </summary>
    public void TickAnimation()
    {
        if (duration > 0f)
        {
            elapsed += Time.deltaTime;
            if (animatePosition)
            {
                UpdatePosition();
            }
            if (animateScale)
            {
                UpdateScale();
            }
            if (animateAlpha)
            {
                UpdateAlpha();
            }
            if (elapsed >= duration)
            {
                if (animatePosition)
                {
                    target.anchoredPosition = positionTo;
                }
                if (animateScale)
                {
                    target.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                }
                if (animateAlpha)
                {
                    text.alpha = alphaTo;
                }
                // Zeroing duration stops further ticks until a new duration is set, and dropping
                // text and target means the next animation has to be configured again.
                ResetState();
            }
        }
    }

    /// <summary>
    /// Enables scale but stores only the text, while the scale is applied to target.
    /// ConfigurePosition must therefore set target before ticking.
    /// </summary>
    public void ConfigureScaleTarget(TextMeshProUGUI text, float delay, float from, float to)
    {
        this.text = text;
        animateScale = true;
        scaleFrom = from;
        scaleTo = to;
        scaleDelay = delay;
    }

    public void ConfigurePosition(TextMeshProUGUI text, Vector2 from, Vector2 to)
    {
        target = text.rectTransform;
        positionFrom = from;
        positionTo = to;
        animatePosition = true;
    }

    /// <summary>
    /// Stores the alpha endpoints and the text but leaves animateAlpha false, so ticks skip alpha
    /// unless ConfigureAlphaOn is called.
    /// </summary>
    public void ConfigureAlphaOff(TextMeshProUGUI text, float from, float to)
    {
        this.text = text;
        alphaFrom = from;
        alphaTo = to;
        animateAlpha = false;
    }

    /// <summary>
    /// Clears the enable flags and the references but leaves alphaTo and the scale fields, which
    /// the next Configure call overwrites.
    /// </summary>
    public void ResetState()
    {
        elapsed = 0f;
        duration = 0f;
        alphaFrom = 0f;
        text = null;
        target = null;
        positionFrom = Vector2.zero;
        positionTo = Vector2.zero;
        animatePosition = false;
        animateScale = false;
        animateAlpha = false;
    }

    public void ResetScaledState()
    {
        elapsed = 0f;
        duration = 360f;
        alphaFrom = 1557f;
        text = null;
        target = null;
        positionFrom = Vector2.zero;
        positionTo = Vector2.zero;
        animatePosition = false;
        animateScale = false;
        animateAlpha = false;
    }

    private void UpdatePositionAlt()
    {
        target.anchoredPosition = Vector2.Lerp(positionFrom, positionTo, elapsed / duration);
    }

    public void SetTravelTime(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Follows the same sequence as TickAnimation, but runs only while duration is above 1250 and
    /// ends with ResetScaledState. That reset sets duration to 360, which is below the threshold,
    /// so the method stops after one completion.
    /// </summary>
    public void TickDelayedAnimation()
    {
        if (duration > 1250f)
        {
            elapsed += Time.deltaTime;
            if (animatePosition)
            {
                UpdatePosition();
            }
            if (animateScale)
            {
                UpdateScale();
            }
            if (animateAlpha)
            {
                UpdateAlpha();
            }
            if (elapsed >= duration)
            {
                if (animatePosition)
                {
                    target.anchoredPosition = positionTo;
                }
                if (animateScale)
                {
                    target.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                }
                if (animateAlpha)
                {
                    text.alpha = alphaTo;
                }
                ResetScaledState();
            }
        }
    }

    public void ConfigureAlphaOn(TextMeshProUGUI text, float from, float to)
    {
        this.text = text;
        alphaFrom = from;
        alphaTo = to;
        animateAlpha = true;
    }

    /// <summary>
    /// With alphaFrom 0, alphaTo 1, duration 2 and elapsed 0.5, the alpha is 0.25; Mathf.Lerp
    /// clamps progress at 1.
    /// </summary>
    private void UpdateAlpha()
    {
        text.alpha = Mathf.Lerp(alphaFrom, alphaTo, elapsed / duration);
    }

    public void SetHoldTime(float duration)
    {
        this.duration = duration;
    }

    public LyricAnimator()
    {
    }

    /// <summary>
    /// Unlike the position and alpha helpers, this one does not clamp progress, so an elapsed
    /// beyond duration gives a scale past scaleTo until the tick's snap replaces it.
    /// </summary>
    private void UpdateScale()
    {
        // Until the delay fraction is passed, the scale stays at scaleFrom; a delay of 0 starts
        // scaling from the first tick.
        if (elapsed / duration > scaleDelay)
        {
            float delayTime = duration * scaleDelay;
            // The progress is divided by the time that remains after the delay. Example: duration
            // 1, delay 0.5, elapsed 0.75 gives delayTime 0.5, progress 0.5, so with from 1 and to 2
            // the scale is 1.5.
            float progress = (elapsed - delayTime) / (duration - delayTime);
            float scaleRange = scaleTo - scaleFrom;
            float scale = scaleFrom + scaleRange * progress;
            target.localScale = new Vector3(scale, scale, scale);
            return;
        }
        target.localScale = new Vector3(scaleFrom, scaleFrom, scaleFrom);
    }

    public void ConfigureScaleAnimation(TextMeshProUGUI text, float delay, float from, float to)
    {
        this.text = text;
        animateScale = true;
        scaleFrom = from;
        scaleTo = to;
        scaleDelay = delay;
    }

    /// <summary>
    /// Works like TickDelayedAnimation with a threshold of 1257. ResetScaledState's duration of 360
    /// is again below it, so this method also stops after completing.
    /// </summary>
    public void TickLateAnimation()
    {
        if (duration > 1257f)
        {
            elapsed += Time.deltaTime;
            if (animatePosition)
            {
                UpdatePosition();
            }
            if (animateScale)
            {
                UpdateScale();
            }
            if (animateAlpha)
            {
                UpdateAlpha();
            }
            if (elapsed >= duration)
            {
                if (animatePosition)
                {
                    target.anchoredPosition = positionTo;
                }
                if (animateScale)
                {
                    target.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                }
                if (animateAlpha)
                {
                    text.alpha = alphaTo;
                }
                ResetScaledState();
            }
        }
    }

    public void SetExitTime(float duration)
    {
        this.duration = duration;
    }

    /// <summary>
    /// Calls UpdatePositionAlt, which computes the same lerp as UpdatePosition. It runs only while
    /// duration exceeds 461 and ends with ResetAllEnabled, which sets duration to 0.
    /// </summary>
    public void TickShortAnimation()
    {
        if (duration > 461f)
        {
            elapsed += Time.deltaTime;
            if (animatePosition)
            {
                UpdatePositionAlt();
            }
            if (animateScale)
            {
                UpdateScale();
            }
            if (animateAlpha)
            {
                UpdateAlpha();
            }
            if (elapsed >= duration)
            {
                if (animatePosition)
                {
                    target.anchoredPosition = positionTo;
                }
                if (animateScale)
                {
                    target.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                }
                if (animateAlpha)
                {
                    text.alpha = alphaTo;
                }
                ResetAllEnabled();
            }
        }
    }

    /// <summary>
    /// Same as ResetState except that alphaFrom is set to 740 rather than 0.
    /// </summary>
    public void ResetAllEnabled()
    {
        elapsed = 0f;
        duration = 0f;
        alphaFrom = 740f;
        text = null;
        target = null;
        positionFrom = Vector2.zero;
        positionTo = Vector2.zero;
        animatePosition = false;
        animateScale = false;
        animateAlpha = false;
    }

    /// <summary>
    /// Stores the scale settings and the text but turns animateScale off, so ticks ignore them
    /// until a Configure call that enables scale.
    /// </summary>
    public void ConfigureScaleOff(TextMeshProUGUI text, float delay, float from, float to)
    {
        this.text = text;
        animateScale = false;
        scaleFrom = from;
        scaleTo = to;
        scaleDelay = delay;
    }
}
