/*
 * Sets a float shader property on the attached SpriteRenderer through a MaterialPropertyBlock, so
 * the shared material is not modified. Awake binds the property to _OutputSaturation and fetches
 * the renderer. Each Init method re-fetches the renderer, starts a new block and rebinds the
 * property ID to a different name. Every Set method writes through whichever ID was bound last, so
 * calling an Init method changes what all later Set calls affect.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DesaturateSprite : MonoBehaviour
{
    private SpriteRenderer sr;
    private MaterialPropertyBlock pb;
    private int _OutputSaturation;
 /// <summary>
 /// The six Set methods in this class have identical bodies. Each needs Awake or an Init method to
 /// have run first so that sr and pb are set.
 /// </summary>
 public void SetOutputSaturation(float newValue) {

        // Reading the current block before writing keeps other per-renderer overrides already on
        // the SpriteRenderer. Only the one float is replaced.
        sr.GetPropertyBlock(pb);
        pb.SetFloat(_OutputSaturation, newValue);
        sr.SetPropertyBlock(pb);
    }
    /// <summary>
    /// Caches the property ID once, so the Set methods avoid a string lookup on every call.
    /// </summary>
    public void Awake()
    {
        pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("_OutputSaturation");
    }
    public void SetSaturationLevel( float newSaturation)
    {
        sr.GetPropertyBlock(pb);
        pb.SetFloat(_OutputSaturation, newSaturation);
        sr.SetPropertyBlock(pb);
    }
    public void SetSaturationAmount(float newSaturation)
    {
        sr.GetPropertyBlock(pb);
        pb.SetFloat(_OutputSaturation, newSaturation);
        sr.SetPropertyBlock(pb);
    }
    /// <summary>
    /// The Init methods differ only in the property name passed to Shader.PropertyToID.
    /// </summary>
    public void InitEmptyProperty() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("");
    }
    public void InitGenreProperty() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("genre");
    }
        public void InitDrumSectionTipProperty() {
                pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("drumsectiontip");
    }
    public void InitSkipSongProperty() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("Skip Song");
    }
    public void InitElectricityEffectProperty() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("_uElectricityEffect");
    }
 public void SetSaturationValue(float newSaturation)
        {
        sr.GetPropertyBlock(pb);
        pb.SetFloat(_OutputSaturation, newSaturation);
        sr.SetPropertyBlock(pb);
    }
    public void InitBandProperty() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("Band");
    }
    public void InitNoteJudgements() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID(")");
    }
        public void SetSaturationStrength(float newSaturation)
        {
        sr.GetPropertyBlock(pb);
        pb.SetFloat(_OutputSaturation, newSaturation);
        sr.SetPropertyBlock(pb);
    }
        public void InitAllTapsProperty() {
            pb = new MaterialPropertyBlock();
        sr = GetComponent<SpriteRenderer>();
        _OutputSaturation = Shader.PropertyToID("All Taps");
    }
    public void SetSaturationFactor(float newSaturation)
    {
        sr.GetPropertyBlock(pb);
        pb.SetFloat(_OutputSaturation, newSaturation);
        sr.SetPropertyBlock(pb);
    }
}
