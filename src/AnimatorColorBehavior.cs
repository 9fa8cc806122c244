/*
 * Tints a sprite every frame, in edit mode too, by multiplying two colors and lifting each channel
 * toward white by the brightness amount, while keeping the base color's alpha.
 */
using UnityEngine;

[ExecuteAlways]
public class AnimatorColorBehavior : MonoBehaviour
{
    public Color color;

    [Range(0f, 1f)]
    public float brightness;

    public Color colorizeColor;

    public bool ApplyColorization;

    public SpriteRenderer spriteRenderer;

    private void Update()
    {
        if (ApplyColorization)
        {
            var color = this.color * colorizeColor;

            // Moves each channel toward 1 by the brightness fraction: r 0.4 at brightness 0.5
            // gives 0.7.
            color.r = Mathf.Clamp01((1 - color.r) * brightness + color.r);
            color.g = Mathf.Clamp01((1 - color.g) * brightness + color.g);
            color.b = Mathf.Clamp01((1 - color.b) * brightness + color.b);
            color.a = this.color.a;

            spriteRenderer.color = color;
        }
    }
}
