/*
 * Keeps a network chat log in one static StringBuilder shared by every instance, with a static
 * dirty flag that marks when the log has changed. The static append methods can be called from
 * anywhere. FixedUpdate then copies the builder into the text component, rebuilds the canvas and
 * scrolls to the newest line. Submitting from the input field strips tags and sends the message
 * through the online lobby, but only while connected.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using StrikeCore;

public class CHNetChatBox : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private TMP_InputField chatInput;
    [SerializeField]
    private ScrollRect scrollRect;

    private static bool sbChanged;

    private static StringBuilder consoleBuilder = new StringBuilder();

    public void SubmitChatMessage(string message)
    {
        // The field is cleared before the checks, so a message that is rejected is still
        // discarded.
        chatInput.text = "";
        if (!CHNetManager.Instance.IsConnected || message.Length <= 0)
        {
            return;
        }
        message = StringUtils.StripTags(message, false);
        OnlineLobby.Instance.SendChatMessage(message);
        chatInput.ActivateInputField();
    }

    public static void AppendChatMessage(string text, string color = "8EDC4F", bool isLocalizationKey = true)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        if (text[0] == '%')
        {
            // Text starting with '%' is treated as a song count: the first and last characters are
            // dropped, so "%42%" becomes "Songs: 42/" followed by the total.
            consoleBuilder.AppendLine("<font=LatoHeavy><color=#" + color + ">" + LocalizationManager.Instance.GetLanguageText("Songs") + ": " + text.Substring(1, text.Length - 2) + "/" + SongLibrary.TotalSongCount + "</color></font>");
        }
        else
        {
            // When isLocalizationKey is set, text is a localization key, not literal text.
            consoleBuilder.AppendLine("<font=LatoHeavy><color=#" + color + ">" + (isLocalizationKey ? LocalizationManager.Instance.GetLanguageText(text) : text) + "</color></font>");
        }
        sbChanged = true;
    }

    private void OnDisable()
    {
        PlayerSlot.SetKeyboardForFirstPlayer(true);
    }

    private void OnDestroy()
    {
        // Removes the submit listener that Awake added.
        chatInput.onSubmit.RemoveAllListeners();
        chatInput.DeactivateInputField(true);
    }

    private void OnEnable()
    {
        // The welcome line is added only when the log is empty, so reopening the box keeps the
        // earlier messages.
        if (consoleBuilder.Length == 0)
        {
            AppendChatMessage("netwelcome");
        }
        if (CHNetManager.Instance.IsConnected)
        {
            this.chatInput.interactable = true;
            this.chatInput.gameObject.SetActive(true);
        }
        sbChanged = true;
    }

    private void Awake()
    {
        chatInput.onSubmit.AddListener(SubmitChatMessage);
    }

    public static void ResetMessageLog()
    {
        // The flag is cleared here, so the displayed text keeps its old content until the next
        // append.
        consoleBuilder.Clear();
        sbChanged = false;
    }

    public static void ClearMessageLog()
    {
        consoleBuilder.Clear();
        sbChanged = false;
    }

    private void FixedUpdate()
    {
        // Turns input on once the player is connected and is not a spectator.
        if (!chatInput.interactable && CHNetManager.Instance.IsConnected && !OnlineLobby.Instance.IsSpectator)
        {
            chatInput.interactable = true;
            chatInput.gameObject.SetActive(true);
        }
        if (sbChanged)
        {
            sbChanged = false;
            text.text = consoleBuilder.ToString();
            // Forcing the layout pass makes the new text height count before scrolling; a position
            // of 0 is the bottom.
            Canvas.ForceUpdateCanvases();
            scrollRect.verticalNormalizedPosition = 0f;
        }
    }

    public static void AppendPlayerMessage(byte playerID, string text)
    {
        // Player ID 255 takes the system path, where the text is treated as a localization key in
        // the default color.
        if (playerID == 255)
        {
            AppendChatMessage(text);
            return;
        }
        consoleBuilder.AppendLine(StringUtils.StripTags(GlobalVariables.Instance.Players[playerID].Entity.playerName.CurrentValueNoTags, false) + ": " + StringUtils.StripTags(text, false));
        sbChanged = true;
    }

    public static void ClearLogAndShow()
    {
        consoleBuilder.Clear();
        // Unlike the other clear methods, this sets the flag, so the emptied log is shown on the
        // next FixedUpdate.
        sbChanged = true;
    }
}
