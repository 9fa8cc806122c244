/*
 * Shows practice-mode progress: hits out of total notes, hit percent, best percent, the speed
 * setting and a notes-per-second rate. FixedUpdate polls the primary player's pointsForIndictor,
 * applies speed 100 once a player first exists, and refreshes the counts whenever that counter
 * rises. The two-argument SetProgress moves the last percent into best before resetting the
 * counts. The sections overload instead clears best and reloads sections from the start. The
 * object destroys itself at Start when image backgrounds are off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeUI : MonoBehaviour
{
    private int highScorePercent = 0;
    private int hitCount;
    private int hitPercent;
    private int noteCount;
    private float secondsDuration;
    private bool wasInitialized = false;
    public Text ThresholdText;
    public Text PercentText;
    public Text BestPercentText;
    public Text CountText;
    public Text TotalText;
    public Text BestScoreText;
    public Text RateText;

    public void SetProgress(int gameNoteCount, float durationSeconds)
    {
        hitCount = 0;
        noteCount = gameNoteCount;
        // Best only changes when the last run scored strictly higher, so this must run before
        // hitPercent is zeroed.
        if (hitPercent > highScorePercent)
        {
            highScorePercent = hitPercent;
            BestPercentText.text = highScorePercent.ToString() + "%";
        }
        hitPercent = 0;
        PercentText.text = "0%";
        CountText.text = "0";
        TotalText.text = "/" + gameNoteCount.ToString();
        secondsDuration = durationSeconds;
        UpdateNPS();
        sectionDisplay.ShowNextSectionSolid();
    }

    [SerializeField]
    private GameManager gameManager;

    int speedPercent = 100;

    public void SetSpeed(int speed)
    {
        speedPercent = speed;
        ThresholdText.text = "<" + speedPercent.ToString() + "%>";
        ResetProgress();
        // The player's counter and hitCount are both zeroed so the comparison in FixedUpdate
        // starts fresh.
        gameManager.primaryPlayer.pointsForIndictor = 0;
        CountText.text = "0";
        hitCount = 0;
        UpdateNPS();
    }

    public void ResetProgress()
    {
        highScorePercent = 0;
        hitPercent = 0;
        BestPercentText.text = "0%";
        PercentText.text = "0%";
    }

    [SerializeField]
    private PracticeSectionDisplay sectionDisplay;

    private void Start()
    {
        if (!GlobalVariables.Instance.ShowImageBackgrounds)
        {
            Destroy(gameObject);
            return;
        }
        BestScoreText.text = LocalizationManager.Instance.GetLanguageText("Best");
    }

    private void UpdateNPS()
    {
        int notes = noteCount - 1;

        // With one note or fewer, or no positive duration, the rate shows 0.
        if (notes <= 0 || secondsDuration <= 0f)
        {
            RateText.text = "0 nps";
            return;
        }

        // Speed stretches playback time, e.g. 30 seconds at 50% gives 60 seconds; with 31 notes
        // that gives 30 / 60 = 0.5 nps.
        float seconds = secondsDuration / (speedPercent/100f);

        float nps = notes / seconds;

        // Truncates to two decimals, so 2.349 shows as 2.34.
        RateText.text = string.Format("{0} nps", (int)(nps * 100f) / 100f);
    }
    public void SetProgress(List<Section> sections, int gameNoteCount, float durationSeconds)
    {
        hitCount = 0;
        noteCount = gameNoteCount;

        ResetProgress();

        CountText.text = "0";
        TotalText.text = "/" + gameNoteCount.ToString();
        secondsDuration = durationSeconds;

        UpdateNPS();
        sectionDisplay.LoadSectionsFromStart(sections);
    }

    private void FixedUpdate()
    {
        if (gameManager.primaryPlayer != null)
        {
            if (!wasInitialized)
            {
                SetSpeed(100);
                wasInitialized = true;
            }
            // Only increases are applied, e.g. 45 hits of 60 notes gives 75%.
            if (hitCount < gameManager.primaryPlayer.pointsForIndictor)
            {
                hitCount = gameManager.primaryPlayer.pointsForIndictor;
                hitPercent = (int)((float)hitCount / ((float)noteCount) * 100f);
                PercentText.text = hitPercent.ToString() + "%";
                CountText.text = hitCount.ToString();
            }
        }
    }
}
