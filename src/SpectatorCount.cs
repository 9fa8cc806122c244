/*
 * Shows the lobby's LobbyStatus value as text, and hides itself at start when not connected or
 * when that value is zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpectatorCount : MonoBehaviour
{
    void Start()
    {
        if (!CHNetManager.Instance.IsConnected || OnlineLobby.Instance.LobbyStatus == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        SpecText = GetComponent<TextMeshProUGUI>();
    }

    void FixedUpdate()
    {
        // The text is rewritten only when the value changes.
        if (OnlineLobby.Instance.LobbyStatus == specCount)
            return;

        specCount = OnlineLobby.Instance.LobbyStatus;
        SpecText.text = specCount.ToString();
    }

    private int specCount;
    private TextMeshProUGUI SpecText;
}
