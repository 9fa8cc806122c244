/*
 * Drives a song progress bar and marker each physics step from the GameManager's song time. The
 * bar's x scale stretches with progress, and the marker's x slides between fixed endpoints.
 * OnEnable finds the GameManager before FixedUpdate reads it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongProgress : MonoBehaviour
{
    void FixedUpdate()
    {
        // A negative song time skips the update and leaves the bar and marker where they are.
        if (gameManager.songTime < 0)
            return;

        float progress;

        // With this flag set, progress is measured from seekTime rather than from zero.
        if (GlobalVariables.Instance.ShowImageBackgrounds)
            progress = (float)((gameManager.songTime - gameManager.seekTime) / (gameManager.songEndTime - gameManager.seekTime));
        else
            progress = (float)(gameManager.songTime / gameManager.songEndTime);

        // The clamp keeps both the bar and the marker within their ends.
        progress = Mathf.Clamp(progress, 0f, 1f);

        // Marker x runs from markerStartX at 0 to markerEndX at 1, so 0.5 gives 1.3575.
        progressPos.x = markerStartX + (markerEndX - markerStartX) * progress;
        progressScale.x = barLength * progress;

        barTransform.localScale = progressScale;
        markerTransform.localPosition = progressPos;
    }

    void OnEnable()
    {
        GameObject gm = GameObject.Find("Game Manager");
        gameManager = gm.GetComponent<GameManager>();
    }

    void Start()
    {
        barTransform.localScale = progressScale;

        // Keeps the marker's y from the scene, so only its x follows progress.
        progressPos.y = markerTransform.localPosition.y;

        markerTransform.localPosition = progressPos;
    }

    private Vector3 progressPos = new Vector3(1.06f, -0.148f, 0f);
    private Vector3 progressScale = new Vector3(0.0f, 0.1f, 1.0f);
    private float barLength = 3.71f;
    private float markerStartX = 1.06f;
    private float markerEndX = 1.655f;
    private GameManager gameManager;
    public Transform barTransform;
    public Transform markerTransform;
    [SerializeField] public PracticeUI practiceUI;
}
