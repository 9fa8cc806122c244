/*
 * Shows a capped integer as a row of digit sprites, one renderer per decimal place with index 0 as
 * the ones place. The sprite ID last applied to each renderer is cached, so only changed slots are
 * reassigned: -1 marks a cleared slot and -2 marks the Sprites[10] slot. Awake sizes that cache
 * before Start draws zero.
 */
using System.Text;
using System.Linq;
using UnityEngine;

public class SpriteFont : MonoBehaviour
{
    public SpriteRenderer[] Renderers;
    public Sprite[] Sprites;
    public int MaxValue;
    public bool UseSpecialSprites;
    
    private int[] currentSpriteIDApplied;
    private int currentValue = -1;
    private bool VFXMode;
    private StringBuilder tempString;

    // ========== METHODS ==========
    private void Awake()
    {
        // Every slot starts at 9, so the first draw of 0 sets slot 0 and clears the rest.
        this.currentSpriteIDApplied = Enumerable.Repeat(9, this.Renderers.Length).ToArray();
    }

    private void Start()
    {
        this.tempString = new StringBuilder(0, 20);
        this.UpdateToValue(0);
        this.VFXMode = GlobalVariables.Instance.ShowAudioStatus;
    }

    public void UpdateToValue(int value)
    {
        if (!this.isActiveAndEnabled)
        {
            return;
        }
        if (value > this.MaxValue)
        {
            value = this.MaxValue;
        }
        // currentValue starts at -1, so the first call always draws.
        if (value == this.currentValue)
        {
            return;
        }
        this.currentValue = value;
        int remaining = value;
        for (int i = 0; i < this.Renderers.Length; i++)
        {
            // Places above the number are blanked, but slot 0 always shows a digit. With four
            // renderers, 42 fills slots 0 and 1 and clears slots 2 and 3.
            if (remaining == 0 && i != 0)
            {
                if (this.currentSpriteIDApplied[i] != -1)
                {
                    this.Renderers[i].sprite = null;
                    this.currentSpriteIDApplied[i] = -1;
                }
            }
            else
            {
                if (this.UseSpecialSprites)
                {
                    // Slots 3 and 7 show Sprites[10] and take no digit. For 1234, slots 0 to 2
                    // show 4, 3 and 2, and slot 4 shows 1.
                    if (i == 3 || i == 7)
                    {
                        if (this.currentSpriteIDApplied[i] == -2)
                        {
                            continue;
                        }
                        this.Renderers[i].sprite = this.Sprites[10];
                        this.currentSpriteIDApplied[i] = -2;
                        continue;
                    }
                }
                // In VFX mode each drawn slot shows a random digit, but remaining is still divided so
                // the count of shown places still follows the value.
                int digit = this.VFXMode ? UnityEngine.Random.Range(0, 10) : (remaining % 10);
                remaining /= 10;
                if (this.currentSpriteIDApplied[i] != digit)
                {
                    this.Renderers[i].sprite = this.Sprites[digit];
                    this.currentSpriteIDApplied[i] = digit;
                }
            }
        }
    }
}
