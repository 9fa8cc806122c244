/*
 * Shortens a Text that is wider than its rect and adds an ellipsis. Mesh population measures the
 * text and stores the shortened string, and Update later assigns it, which starts a new layout
 * pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTruncExt : Text
{
    private string truncatedText = string.Empty;

    /// <summary>
    /// A new text drops a shortened string still waiting for Update, which was cut from the old
    /// text.
    /// </summary>
    public override string text
    {
        get { return base.text; }
        set
        {
            this.truncatedText = string.Empty;
            base.text = value;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        this.truncatedText = string.Empty;
        Vector2 size = base.rectTransform.rect.size;
        TextGenerationSettings settings = base.GetGenerationSettings(size);
        base.cachedTextGenerator.Populate(this.text, settings);
        // A ratio below 1 means the rect is narrower than the text's preferred width.
        if (size.x / this.preferredWidth < 1f)
        {
            // Drops four generated characters to make room for the ellipsis, e.g. 20 generated
            // gives 16 kept plus "...".
            this.truncatedText = this.text.Substring(0, Mathf.Clamp(base.cachedTextGenerator.characterCount - 4, 0, this.text.Length));
            this.truncatedText += "...";
        }
        base.OnPopulateMesh(vh);
    }

    private void Update()
    {
        // Comparing with the current text stops the same string being reassigned every frame.
        if (this.truncatedText != string.Empty && this.truncatedText != this.text)
        {
            this.text = this.truncatedText;
        }
    }
}
