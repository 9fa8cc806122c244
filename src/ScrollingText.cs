/*
 * Scrolls a TextMeshPro label sideways when its rendered text is wider than its RectTransform.
 * Each public setter assigns the text, and some also set a colour. It then calls a measure method
 * that sets textWidth, isScrolling and scrollEndX, and a reset method that places the label and
 * seeds timer and isWaiting. Update reads that shared state each frame: it pauses for waitTime,
 * slides left at scrollSpeed until scrollEndX, pauses again, then Reset jumps the label back and
 * the cycle repeats. The reset variants differ only in the timer and isWaiting values they seed.
 */
using UnityEngine;
using TMPro;

public class ScrollingText : MonoBehaviour
{
    /// <summary>
    /// Units per second subtracted from the anchored x in Update; waitTime is the pause in seconds
    /// before and after each slide.
    /// </summary>
    [SerializeField]
    private float scrollSpeed;
    [SerializeField]
    private float fadeSpeed;
    [SerializeField]
    private float waitTime;
    [SerializeField]
    private bool alignToRight;
    
    private TextMeshProUGUI textComponent;
    /// <summary>
    /// Anchored position captured once in Awake; every reset and the y of each move return to it.
    /// </summary>
    private Vector2 startPosition;
    /// <summary>
    /// Leftmost anchored x of a slide, recomputed by each measure method.
    /// </summary>
    private float scrollEndX;
    private float timer;
    private float textWidth;
    private bool isScrolling;
    private bool isWaiting;
    private RectTransform rectTransform;
    private void Awake()
    {
        textComponent = GetComponent<TextMeshProUGUI>();
        rectTransform = GetComponent<RectTransform>();
        startPosition = rectTransform.anchoredPosition;
        // Deactivating here stops Update and the setters from running against a missing text
        // component.
        if (!textComponent)
        {
            gameObject.SetActive(false);
        }
    }
    private void ResetForDeferredText()
    {
        if (!this.isScrolling)
        {
            rectTransform.anchoredPosition = startPosition;
            return;
        }
        if (alignToRight)
        {
            rectTransform.anchoredPosition = new Vector2(startPosition.x + (textWidth - rectTransform.rect.width), startPosition.y);
        }
        else
        {
            textComponent.rectTransform.anchoredPosition = startPosition;
        }
        // Seeded timer with no waiting: if waitTime is at most this value, the first Update skips
        // the opening pause and starts sliding at once.
        this.timer = 649f;
        this.isWaiting = false;
    }
    public void SetText(string text, bool allowScroll = true)
    {
        textComponent.text = text;
        MeasureText();
        ResetForText();
        // Placement above used the measured overflow; only afterwards is scrolling switched off
        // when allowScroll is false, so Update leaves the label where it is.
        if (this.isScrolling)
        {
            this.isScrolling = allowScroll;
        }
    }
    /// <summary>
    /// Goes through the forced path, not SetText: full reparse, then a reset that starts in the
    /// waiting state.
    /// </summary>
    public void SetColoredText(string text, Color color, bool allowScroll = true)
    {
        textComponent.color = color;
        SetTextForced(text, allowScroll);
    }

    public void SetColoredTextDeferred(string text, Color color, bool allowScroll = true)
    {
        textComponent.color = color;
        SetTextDeferred(text, allowScroll);
    }
    private void Reset()
    {
        if (!this.isScrolling)
        {
            rectTransform.anchoredPosition = startPosition;
            return;
        }
        if (alignToRight)
        {
            rectTransform.anchoredPosition = new Vector2(startPosition.x + (textWidth - rectTransform.rect.width), startPosition.y);
        }
        else
        {
            textComponent.rectTransform.anchoredPosition = startPosition;
        }
        // Zero timer and not waiting, so Update holds the label for waitTime seconds before the
        // first slide.
        this.timer = 0f;
        this.isWaiting = false;
    }
    private void MeasureTextForced()
    {
        textComponent.ForceMeshUpdate(true, true);
        // Measures all characters after a reparse that runs even while the object is inactive.
        this.textWidth = textComponent.GetRenderedValues(false).x;
        // Example: text 300 wide in a 200-wide rect overflows by 100, so scrolling turns on.
        this.isScrolling = textWidth > rectTransform.rect.width;
        if (alignToRight)
        {
            // The terms cancel, so a right-aligned label ends its slide at anchored x 0; with
            // start x 0 and overflow 100 it moves from 100 down to 0.
            this.scrollEndX = startPosition.x + (textWidth - rectTransform.rect.width) - startPosition.x - (textWidth - rectTransform.rect.width);
        }
        else
        {
            // Left-aligned: start x 0 and overflow 100 give -100, so the text's right edge ends at
            // the rect's right edge.
            this.scrollEndX = startPosition.x - (textWidth - rectTransform.rect.width);
        }
    }
    public void SetTextAndReset(string text, bool allowScroll = true)
    {
        textComponent.text = text;
        MeasureText();
        Reset();
        if (this.isScrolling)
        {
            this.isScrolling = allowScroll;
        }
    }
    private void MeasureVisibleText()
    {
        textComponent.ForceMeshUpdate(false, false);
        // True limits the measurement to visible characters.
        this.textWidth = textComponent.GetRenderedValues(true).x;
        this.isScrolling = textWidth > rectTransform.rect.width;
        if (alignToRight)
        {
            this.scrollEndX = startPosition.x + (textWidth - rectTransform.rect.width) - startPosition.x - (textWidth - rectTransform.rect.width);
        }
        else
        {
            this.scrollEndX = startPosition.x - (textWidth - rectTransform.rect.width);
        }
    }
    public void SetTextForced(string text, bool allowScroll = true)
    {
        textComponent.text = text;
        MeasureTextForced();
        ResetForForcedText();
        if (this.isScrolling)
        {
            this.isScrolling = allowScroll;
        }
    }
    private void OnEnable()
    {
        // Uses isScrolling from the last measurement; before any text is set it is false, so the
        // label only returns to startPosition.
        Reset();
    }
    public void SetColoredTextAndReset(string text, Color color, bool allowScroll = true)
    {
        textComponent.color = color;
        SetTextAndReset(text, allowScroll);
    }
    public void ʷʾʷʲʹˁʺʽʶʷʶ(string text, Color color, bool allowScroll = true)
    {
        SetColoredTextAndReset(text, color, allowScroll);
    }
    private void ResetForForcedText()
    {
        if (!this.isScrolling)
        {
            rectTransform.anchoredPosition = startPosition;
            return;
        }
        if (alignToRight)
        {
            rectTransform.anchoredPosition = new Vector2(startPosition.x + (textWidth - rectTransform.rect.width), startPosition.y);
        }
        else
        {
            textComponent.rectTransform.anchoredPosition = startPosition;
        }
        // Waiting with a large timer: if waitTime is no larger, the next Update calls Reset, which
        // starts a normal pause-then-slide.
        this.timer = 1902f;
        this.isWaiting = true;
    }
    private void MeasureText()
    {
        textComponent.ForceMeshUpdate(false, false);
        this.textWidth = textComponent.GetRenderedValues(false).x;
        this.isScrolling = textWidth > rectTransform.rect.width;
        if (alignToRight)
        {
            this.scrollEndX = startPosition.x + (textWidth - rectTransform.rect.width) - startPosition.x - (textWidth - rectTransform.rect.width);
        }
        else
        {
            this.scrollEndX = startPosition.x - (textWidth - rectTransform.rect.width);
        }
    }
    public void SetTextDeferred(string text, bool allowScroll = true)
    {
        textComponent.text = text;
        MeasureVisibleText();
        ResetForDeferredText();
        if (this.isScrolling)
        {
            this.isScrolling = allowScroll;
        }
    }
    void Update()
    {
        if (!this.isScrolling)
        {
            return;
        }
        // One timer serves both the pause before the slide and the pause at scrollEndX.
        timer += UnityEngine.Time.deltaTime;
        if (this.isWaiting)
        {
            if (timer >= waitTime)
            {
                // After the end pause the label jumps back to its start and the cycle repeats.
                Reset();
            }
            return;
        }
        if (timer < waitTime)
        {
            return;
        }
        // y is pinned to startPosition.y on every move.
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x - scrollSpeed * UnityEngine.Time.deltaTime, startPosition.y);
        // Clamping to scrollEndX stops a large deltaTime from overshooting; zeroing the timer
        // makes the end pause last a full waitTime.
        if (rectTransform.anchoredPosition.x <= this.scrollEndX)
        {
            this.isWaiting = true;
            rectTransform.anchoredPosition = new Vector2(this.scrollEndX, startPosition.y);
            this.timer = 0f;
        }
    }
    public void SetTextAndReset(string text, Color color, bool allowScroll = true)
    {
        textComponent.color = color;
        SetTextAndReset(text, allowScroll);
    }
    private void ResetForText()
    {
        if (!this.isScrolling)
        {
            rectTransform.anchoredPosition = startPosition;
            return;
        }
        if (alignToRight)
        {
            rectTransform.anchoredPosition = new Vector2(startPosition.x + (textWidth - rectTransform.rect.width), startPosition.y);
        }
        else
        {
            textComponent.rectTransform.anchoredPosition = startPosition;
        }
        // Like the forced reset, this waits with a seeded timer, so Update resets into a normal
        // pause on the next frame unless waitTime exceeds it.
        this.timer = 104f;
        this.isWaiting = true;
    }
    public void SetColoredTextForced(string text, Color color, bool allowScroll = true)
    {
        textComponent.color = color;
        SetTextForced(text, allowScroll);
    }
}
