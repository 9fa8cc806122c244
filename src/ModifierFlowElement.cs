using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModifierFlowElement : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textbox;

    [SerializeField]
    private LayoutElement layoutElement;

    [SerializeField]
    private Image background;

    [HideInInspector]
    public Modifier CurrentModifier;

    /// <summary>
    /// Any set bit inside this mask turns the label background dark red instead of near-black grey.
    /// </summary>
    private const int HighlightedModifiersMask = 0x6000;

    /// <summary>
    /// Activates the element, localizes the modifier name for the given instrument, and sizes the
    /// label to fit that text.
    /// </summary>
    public void ShowModifierLabel(int modifiers, Instrument instrument)
    {
        CurrentModifier = (Modifier)modifiers;
        gameObject.SetActive(true);
        textbox.text = LocalizationManager.Instance.GetLanguageText(PlayerSelectionMenu.GetModifierName(CurrentModifier, instrument));
        // Adds 10 units of padding to the text's measured width.
        layoutElement.preferredWidth = textbox.GetPreferredValues().x + 10f;
        // For example, 0x2000 & 0x6000 gives 0x2000, so it is red, while 0x0001 gives 0, so it is
        // grey.
        background.color = ((modifiers & HighlightedModifiersMask) > 0) ? new Color(0.643f, 0f, 0f) : new Color(0.105f, 0.105f, 0.105f);
    }
}
