/*
 * Pushes fade limits from the TrackFadeManager on the same GameObject into the material property
 * blocks of child sprite renderers. Awake registers this component with the manager and caches the
 * shader property ids. When the manager calls SetFade, the four values are stored and written to
 * every cached renderer. The cache is filled on the first apply that finds it empty. It keeps only
 * sprites whose shared material is in supportedMaterials and that are not tagged
 * "NoteLayerFadeable".
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TrackFadeManager))]
public class TrackFadeMaterials : MonoBehaviour, FadeListener
{
    /// <summary>
    /// Filled by CollectFadeableRenderers and written by ApplyFadeableProperties; entries may
    /// become null after their objects are destroyed.
    /// </summary>
    protected List<SpriteRenderer> renderers;
    [SerializeField]
    protected Material[] supportedMaterials;
    protected float closeLimit;
    protected float farLimit;
    protected float fadeDistance;
    protected float fadeDistanceClose;
    protected TrackFadeManager trackFadeManager;
    protected int farLimitId;
    protected int closeLimitId;
    protected int fadeDistanceId;
    protected int fadeDistanceCloseId;
    /// <summary>
    /// A single block is reused for every renderer, which avoids an allocation per renderer on each
    /// fade update.
    /// </summary>
    protected MaterialPropertyBlock propertyBlock;

    public virtual FadeTarget Layout
    {
        get
        {
            return FadeTarget.Highway;
        }
    }

    /// <summary>
    /// Routes the interface's target through the virtual Layout, so a subclass that overrides
    /// Layout changes which fade target it reports.
    /// </summary>
    FadeTarget FadeListener.FadeTarget => Layout;
    /// <summary>
    /// The interface's near and far values arrive as closeLimit and farLimit, in that order.
    /// </summary>
    void FadeListener.SetFade(float near, float far, float fadeDistance, float fadeCloseDistance) => SetFadeableValues(near, far, fadeDistance, fadeCloseDistance);

    protected void Awake()
    {
        trackFadeManager = GetComponent<TrackFadeManager>();
        trackFadeManager.SubscribeListener(this);
        renderers = new List<SpriteRenderer>();
        propertyBlock = new MaterialPropertyBlock();
        farLimitId = Shader.PropertyToID("_FarLimit");
        closeLimitId = Shader.PropertyToID("_CloseLimit");
        fadeDistanceId = Shader.PropertyToID("_FadeDistance");
        fadeDistanceCloseId = Shader.PropertyToID("_FadeDistanceClose");
        renderers = new List<SpriteRenderer>(1000);
    }

    public TrackFadeMaterials()
    {
    }

    protected virtual void ApplyFadeableProperties()
    {
        // Collection runs lazily; if no child qualifies, the scan repeats on every later apply.
        if (renderers.Count == 0)
        {
            CollectFadeableRenderers();
        }
        foreach (SpriteRenderer spriteRenderer in renderers)
        {
            if (spriteRenderer != null)
            {
                // Reading the renderer's current block first keeps any other properties already
                // set on it, and only the four fade values are overwritten.
                spriteRenderer.GetPropertyBlock(propertyBlock);
                propertyBlock.SetFloat(closeLimitId, closeLimit);
                propertyBlock.SetFloat(farLimitId, farLimit);
                propertyBlock.SetFloat(fadeDistanceId, fadeDistance);
                propertyBlock.SetFloat(fadeDistanceCloseId, fadeDistanceClose);
                spriteRenderer.SetPropertyBlock(propertyBlock);
            }
        }
    }

    /// <summary>
    /// All four values are stored before applying, so every renderer receives a consistent set.
    /// </summary>
    public void SetFadeableValues(float closeLimit, float farLimit, float fadeDistance, float fadeDistanceClose)
    {
        this.fadeDistance = fadeDistance;
        this.fadeDistanceClose = fadeDistanceClose;
        this.farLimit = farLimit;
        this.closeLimit = closeLimit;
        ApplyFadeableProperties();
    }

    protected virtual void CollectFadeableRenderers()
    {
        renderers.Clear();
        // Passing true includes inactive children, so sprites that are hidden now are still faded
        // when they are enabled later.
        GetComponentsInChildren<SpriteRenderer>(true, renderers);
        for (int i = 0; i < renderers.Count; i++)
        {
            SpriteRenderer spriteRenderer = renderers[i];
            Material sharedMaterial = spriteRenderer.sharedMaterial;
            bool isSupported = false;
            if (!spriteRenderer.CompareTag("NoteLayerFadeable"))
            {
                foreach (Material material in supportedMaterials)
                {
                    if (sharedMaterial == material)
                    {
                        isSupported = true;
                        break;
                    }
                }
            }
            if (!isSupported)
            {
                // Decrementing i after removal re-checks the element that shifted into slot i;
                // removing index 2 from five entries moves the old index 3 to 2, which is tested
                // next.
                renderers.RemoveAt(i);
                i--;
            }
        }
    }

    // Layer queries and renderer collectors that fade materials may refine.
    public virtual FadeTarget GetDefaultLayers() => Layout;
    public virtual FadeTarget GetAllHighlightLayers() => Layout;
    public virtual FadeTarget GetNoteLayers() => Layout;
    public virtual FadeTarget GetAllTargetLayers() => Layout;
    public virtual FadeTarget GetFadeableLayers() => Layout;
    public virtual FadeTarget GetNoteOnlyLayers() => Layout;
    public virtual FadeTarget GetSetlistLayers() => Layout;
    public virtual FadeTarget GetNotesLayer() => Layout;
    public virtual FadeTarget GetAllSetLayers() => Layout;
    /// <summary>
    /// No-op hooks that subclasses may override.
    /// </summary>
    protected virtual void RefreshFailedLoadSprites() { }
    protected virtual void RefreshUnlabelledSprites() { }
    protected virtual void RefreshControllerPollRateSprites() { }
    protected virtual void RefreshSaveSetlistSprites() { }
    protected virtual void RefreshKeysSprites() { }
    protected virtual void RefreshSetlistSongCountSprites() { }
    protected virtual void PruneUnsupportedRenderers() { }
    protected virtual void PruneInstrumentRenderers() { }
    protected virtual void RefreshAllOpensSprites() { }
    protected virtual void RefreshOffsetSprites() { }
}
