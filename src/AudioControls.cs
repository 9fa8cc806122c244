/*
 * Shows one song's name on a label and, when its button is clicked, passes itself to the assigned
 * SongPlayerUI to play.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AudioControls : MonoBehaviour
{
    [SerializeField] private Button playButton;
    [SerializeField] private TextMeshProUGUI songNameText;
    private SongEntry song; // Specify for which song this controls are for
    public SongPlayerUI Player;

    void Start() 
    {
        playButton.onClick.AddListener(PressPlay);
        // Song must be assigned before Start runs, since its name is read here.
        songNameText.text = Song.Name.Value;
    }

    void PressPlay()
    {
        Debug.Log("Played");
        Player.PlaySong(this);
    }

    public SongEntry Song
    {
        get { return song; }
        set { song = value; }
    }
}
