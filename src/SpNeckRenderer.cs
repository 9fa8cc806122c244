/*
 * Drives a pulsing, then fading, highlight on the neck sprites during star power and raises an
 * audio cue on each state change. The hold, deploy and overstrum methods set or clear the shared
 * spActive flag. OnOverStrum and StartDeployedGlow also start NeckFadeRoutine when the global
 * HighwaySp setting is on. That coroutine switches on the child StarPowerController and pulses the
 * alpha of its FadeRenderers while spActive stays true. It then fades them to zero and deactivates
 * the controller object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpNeckRenderer : MonoBehaviour
{
    public Vector2 PulseRange = new Vector2(0.35f, 1.0f);
    public float PulseSpeed = 1f;
    /// <summary>
    /// NeckFadeRoutine checks this every frame, and clearing it ends the pulse phase and starts the
    /// fade-out.
    /// </summary>
    private bool spActive;

    [SerializeField] private StarPowerController spController;

    public void BeginHold()
    {
        spActive = true;
        ChannelController.Raise(AudioCue.StarPowerRelease);
    }

    public void EndHold()
    {
        spActive = false;
        ChannelController.Raise(AudioCue.StarPowerRelease);
    }

    public void BeginDeploy()
    {
        spActive = true;
        ChannelController.Raise(AudioCue.StarPowerDeployed);
    }

    public void EndDeploy()
    {
        spActive = false;
        ChannelController.Raise(AudioCue.StarPowerDeployed);
    }

    public void OnOverStrum()
    {
        // Because the flag is cleared before the routine starts, its pulse loop is skipped and an
        // overstrum only fades the neck out from full opacity.
        spActive = false;
        ChannelController.Raise(AudioCue.OverStrum1);
        if (GlobalVariables.Instance.HighwaySp)
            StartCoroutine(NeckFadeRoutine());
    }

    private void Awake()
    {
        // GetComponentInChildren with no arguments skips inactive objects, so the controller must
        // be active when Awake runs.
        spController = GetComponentInChildren<StarPowerController>();
    }

    private IEnumerator NeckFadeRoutine()
    {
        float
            opacity = 1f,
            t = 0f;

        spController.gameObject.SetActive(true);
        spController.PlayStarPowerEnabled();

        while (spActive)
        {
            // The cosine is mapped to 0..1 to sweep between PulseRange.x and .y, so with the
            // defaults t = 0 gives 1.0 and half a cycle later gives 0.35.
            opacity = Mathf.Lerp(PulseRange.x, PulseRange.y, Mathf.Cos(t * PulseSpeed) * .5f + .5f);

            foreach (SpriteRenderer sp in spController.FadeRenderers)
                sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, opacity);
            
            // Adding 2π per second of frame time gives one full pulse per second when PulseSpeed
            // is 1.
            t += Time.deltaTime * 2 * 3.1415926f;
            yield return new WaitForEndOfFrame();
        }
        
        while (opacity > float.Epsilon)
        {
            // Alpha drops by 3 per second, so from 1.0 the fade takes about a third of a second
            // and MoveTowards lands exactly on zero, which ends the loop.
            opacity = Mathf.MoveTowards(opacity, 0f, Time.deltaTime * 3f);

            foreach (SpriteRenderer sp in spController.FadeRenderers)
                sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, opacity);
            
            yield return new WaitForEndOfFrame();
        }

        foreach (SpriteRenderer sp in spController.FadeRenderers)
            sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 0f);
        spController.gameObject.SetActive(false);
    }

    public void StartDeployedGlow()
    {
        spActive = true;
        ChannelController.Raise(AudioCue.StarPowerDeployed);
        if (GlobalVariables.Instance.HighwaySp)
            StartCoroutine(NeckFadeRoutine());
    }
}
