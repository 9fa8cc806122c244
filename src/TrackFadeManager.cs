/*
 * Keeps near, far, fade and close-fade distances in step with a list of FadeListener objects.
 * Start scales far once and pushes the first values. After that, Update compares each field
 * against a cached copy every frame, and on any difference CacheAndNotify refreshes the cache and
 * sends the values through NotifyFadeChanged. The threshold setters only write fadeCloseDistance,
 * so their effect reaches listeners on the next Update. Listeners join through several add
 * methods, and only SubscribeListener replays the cached values to a late joiner.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackFadeManager : MonoBehaviour
{
	
    [HideInInspector]
    public PlayerSlot Road;

    [SerializeField]
    public float near;
    /// <summary>
    /// The last* fields hold the values most recently sent to listeners, and Update detects edits
    /// by exact float inequality against them.
    /// </summary>
    private float lastNear;
    [SerializeField]
    public float far;
    private float lastFar;
    [SerializeField]
    private float fadeDistance;
    private float lastFadeDistance;
    [SerializeField]
    private float fadeCloseDistance;
    private float lastFadeCloseDistance;

    public FadeTarget CurrentTarget;
    /// <summary>
    /// Sends the four distances to each listener whose FadeTarget equals target, and a target equal
    /// to default(FadeTarget) matches every listener. A listener added more than once gets SetFade
    /// once per entry.
    /// </summary>
    public void ApplyToTarget(FadeTarget target, float nearDistance, float farDistance, float distance, float closeDistance)
    {
        using (List<FadeListener>.Enumerator enumerator = this.listeners.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FadeListener trackFade = enumerator.Current;
                if (target == default(FadeTarget) || trackFade.FadeTarget == target)
                {
                    trackFade.SetFade(nearDistance, farDistance, distance, closeDistance);
                }
            }
        }
    }
    /// <summary>
    /// Accepts only values of 1062 or more, and smaller values are dropped so fadeCloseDistance
    /// keeps its old value.
    /// </summary>
    public void SetCloseDistanceAbove1062(float value)
    {
        if (value >= 1062f)
        {
            this.fadeCloseDistance = value;
        }
    }
    /// <summary>
    /// Same matching as ApplyToTarget, and this is the one CacheAndNotify calls, so it carries
    /// every automatic push.
    /// </summary>
    public void NotifyFadeChanged(FadeTarget target, float nearDistance, float farDistance, float distance, float closeDistance)
    {
        using (List<FadeListener>.Enumerator enumerator = this.listeners.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FadeListener trackFade = enumerator.Current;
                if (target == default(FadeTarget) || trackFade.FadeTarget == target)
                {
                    trackFade.SetFade(nearDistance, farDistance, distance, closeDistance);
                }
            }
        }
    }
    private List<FadeListener> listeners = new List<FadeListener>();
    
    /// <summary>
    /// Same matching and SetFade call as NotifyFadeChanged, but it leaves the last* cache
    /// untouched, so Update still compares against the previous automatic push.
    /// </summary>
    public void PropagateFade(FadeTarget target, float nearDistance, float farDistance, float distance, float closeDistance)
    {
        using (List<FadeListener>.Enumerator enumerator = this.listeners.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FadeListener trackFade = enumerator.Current;
                if (target == default(FadeTarget) || trackFade.FadeTarget == target)
                {
                    trackFade.SetFade(nearDistance, farDistance, distance, closeDistance);
                }
            }
        }
    }
    /// <summary>
    /// Adds without replaying cached values, unlike SubscribeListener, so a listener added after
    /// the first push waits for the next change.
    /// </summary>
    public void AddListener(FadeListener listener)
    {
        this.listeners.Add(listener);
    }
    public void RegisterListener(FadeListener listener)
    {
        this.listeners.Add(listener);
    }
    /// <summary>
    /// Accepts only values of 1937 or more, and smaller values leave fadeCloseDistance unchanged.
    /// </summary>
    public void SetCloseDistanceAbove1937(float value)
    {
        if (value >= 1937f)
        {
            this.fadeCloseDistance = value;
        }
    }
    /// <summary>
    /// Pushes directly to matching listeners without touching the cache.
    /// </summary>
    public void BroadcastFade(FadeTarget target, float nearDistance, float farDistance, float distance, float closeDistance)
    {
        using (List<FadeListener>.Enumerator enumerator = this.listeners.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FadeListener trackFade = enumerator.Current;
                if (target == default(FadeTarget) || trackFade.FadeTarget == target)
                {
                    trackFade.SetFade(nearDistance, farDistance, distance, closeDistance);
                }
            }
        }
    }
    private void Start()
    {
        // far is scaled only here, so values written to far later are sent unscaled. For example,
        // far 200 with a factor of 0.25 becomes 50, which CacheAndNotify then sends.
        far = far * Road.Entity.highwayLength.GetFloatPercent;
        // CurrentTarget is set before the first push, so this push and every later automatic push
        // go to this target unless it is reassigned.
        this.CurrentTarget = FadeTarget.All;
        this.CacheAndNotify();
    }
    private void Update()
    {
        // Any one field differing from its cached copy is enough. For example, fadeDistance moving
        // from 10 to 12 resends all four current values in one call.
        bool changed = false;
        if (fadeDistance != lastFadeDistance)
        {
            changed = true;
        }
        if (fadeCloseDistance != this.lastFadeCloseDistance)
        {
            changed = true;
        }
        if (far != this.lastFar)
        {
            changed = true;
        }
        if (near != this.lastNear)
        {
            changed = true;
        }
        if (changed)
        {
            this.CacheAndNotify();
        }
    }
    /// <summary>
    /// Rejects only negative values, and zero is accepted.
    /// </summary>
    public void SetCloseDistanceAboveZero(float value)
    {
        if (value >= 0f)
        {
            this.fadeCloseDistance = value;
        }
    }
    /// <summary>
    /// Pushes directly to matching listeners, leaving the cache as it was.
    /// </summary>
    public void PushFadeSettings(FadeTarget target, float nearDistance, float farDistance, float distance, float closeDistance)
    {
        using (List<FadeListener>.Enumerator enumerator = this.listeners.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FadeListener trackFade = enumerator.Current;
                if (target == default(FadeTarget) || trackFade.FadeTarget == target)
                {
                    trackFade.SetFade(nearDistance, farDistance, distance, closeDistance);
                }
            }
        }
    }
    public void DispatchFade(FadeTarget target, float nearDistance, float farDistance, float distance, float closeDistance)
    {
        using (List<FadeListener>.Enumerator enumerator = this.listeners.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FadeListener trackFade = enumerator.Current;
                if (target == default(FadeTarget) || trackFade.FadeTarget == target)
                {
                    trackFade.SetFade(nearDistance, farDistance, distance, closeDistance);
                }
            }
        }
    }
    public void SubscribeListener(FadeListener listener)
    {
        this.listeners.Add(listener);
        // A listener that subscribes after the first push (e.g. from its own Start) gets the
        // current values at once.
        if (this.notified)
        {
            listener.SetFade(this.lastNear, this.lastFar, this.lastFadeDistance, this.lastFadeCloseDistance);
        }
    }
    private bool notified;
    /// <summary>
    /// Accepts only values of 1292 or more.
    /// </summary>
    public void SetCloseDistanceAbove1292(float value)
    {
        if (value >= 1292f)
        {
            this.fadeCloseDistance = value;
        }
    }
    public void AttachListener(FadeListener listener)
    {
        this.listeners.Add(listener);
    }
	
    public void CacheAndNotify()
    {
        this.lastNear = this.near;
        this.lastFar = this.far;
        this.lastFadeDistance = this.fadeDistance;
        this.lastFadeCloseDistance = this.fadeCloseDistance;
        // The cache is written before the push so the next Update finds no difference and does not
        // resend, and notified lets SubscribeListener replay these values to later joiners.
        this.notified = true;
        this.NotifyFadeChanged(this.CurrentTarget, this.near, this.far, this.fadeDistance, this.fadeCloseDistance);
    }
}
