/*
 * Holds the animators, colour behaviours and sprite renderers that make up the star-power neck and
 * body effect, plus one stored palette. At Start it tints the colour behaviours and glow sprites
 * with two colours read from Palette. PlayStarPowerEnabled fires the same trigger on both
 * animators. Every numbered palette setter and getter, and the Palette property, reads or writes
 * the same palette field, so the last write wins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarPowerController : MonoBehaviour, IColorSelector
{
    public UnityEngine.Animator NeckAnimator;
    public UnityEngine.Animator BodyAnimator;
    public AnimatorColorBehavior[] NeckColorBehaviors;
    public AnimatorColorBehavior[] BodyColorBehaviors;
    public SpriteRenderer GlowRenderer;
    public SpriteRenderer[] GlowRenderers;
    /// <summary>
    /// SpNeckRenderer's fade routine rewrites the alpha of these renderers frame by frame.
    /// </summary>
    public SpriteRenderer[] FadeRenderers;

    private ColorPalette2 palette;

    public void SetPaletteOne(ColorPalette2 value)
    {
        palette = value;
    }

    public void SetPaletteTwo(ColorPalette2 value)
    {
        palette = value;
    }

    public ColorPalette2 GetPaletteOne()
    {
        return palette;
    }

    public ColorPalette2 GetPaletteTwo()
    {
        return palette;
    }

    public void SetPaletteThree(ColorPalette2 value)
    {
        palette = value;
    }

    public void TriggerRandomAnimation()
    {
        NeckAnimator.SetTrigger("Random");
        BodyAnimator.SetTrigger("Queue {0} {1}");
    }

    public void SetPaletteFour(ColorPalette2 value)
    {
        palette = value;
    }

    private void Start()
    {
        var color1 = Palette.ʸʿʶʴʷʻʸʶʹʻʴ;
        // The neck behaviours all receive this copy with its alpha set to zero.
        color1.a = 0f;

        foreach (var behavior in NeckColorBehaviors)
            behavior.colorizeColor = color1;

        var color2 = Palette.ʼʶʿʺʶʷˀʾʺʿʵ;
        color2.a = 0f;

        foreach (var behavior in BodyColorBehaviors)
            behavior.colorizeColor = color2;

        GlowRenderer.color = color2;

        foreach (var sprite in GlowRenderers)
            sprite.color = color2 * 0.5f;
    }

    public void SetPaletteFive(ColorPalette2 value)
    {
        palette = value;
    }

    public ColorPalette2 GetPaletteThree()
    {
        return palette;
    }

    public void SetPaletteSix(ColorPalette2 value)
    {
        palette = value;
    }

    public void SetPaletteSeven(ColorPalette2 value)
    {
        palette = value;
    }

    public void PlayStarPowerEnabled()
    {
        NeckAnimator.SetTrigger("StarPowerEnabled");
        BodyAnimator.SetTrigger("StarPowerEnabled");
    }

    public ColorPalette2 Palette
    {
        get { return palette; }
        set { palette = value; }
    }
}
