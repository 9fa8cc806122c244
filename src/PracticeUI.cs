using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeUI : MonoBehaviour
{
    private int highScorePercent = 0;
    private int delta_points;
    private int delta_percent;
    private int delta_old;
    private float secondsDuration;
    private bool wasInitialized = false;
    public Text ThresholdText;
    public Text PercentText;
    public Text BestPercentText;
    public Text CountText;
    public Text TotalText;
    public Text BestScoreText;
    public Text RateText;

    public void SetProgress(int gameNoteCount, float sSongSecondsDuration)
    {
        delta_points = 0;
        delta_old = gameNoteCount;
        // The best percentage is taken from the run that is ending, before the current percentage
        // is zeroed.
        if (delta_percent > highScorePercent)
        {
            highScorePercent = delta_percent;
            BestPercentText.text = highScorePercent.ToString() + "%";
        }
        delta_percent = 0;
        PercentText.text = "0%";
        CountText.text = "0";
        TotalText.text = "/" + gameNoteCount.ToString();
        secondsDuration = sSongSecondsDuration;
        UpdateNPS();
        sectionDisplay.ShowNextSectionSolid();
    }

    [SerializeField]
    private GameManager gameManager;

    int max_ex_score = 100;

    public void SetSpeed(int ver_ex_score)
    {
        max_ex_score = ver_ex_score;
        ThresholdText.text = "<" + max_ex_score.ToString() + "%>";
        ResetProgress();
        // The player's counter is cleared so the increase check in FixedUpdate starts again from
        // zero.
        gameManager.primaryPlayer.pointsForIndictor = 0;
        CountText.text = "0";
        delta_points = 0;
        UpdateNPS();
    }

    public void ResetProgress()
    {
        highScorePercent = 0;
        delta_percent = 0;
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
        // One is subtracted from the note count before the rate is taken, and zero or fewer notes
        // shows 0 nps.
        int notes = delta_old - 1;

        if (notes <= 0 || secondsDuration <= 0f)
        {
            RateText.text = "0 nps";
            return;
        }

        // Playback speed is a percentage, so the section length is scaled by it. For example, 60 s
        // at 150 becomes 40 s, and 120 notes over that gives 3 nps.
        float seconds = secondsDuration / (max_ex_score/100f);

        float nps = notes / seconds;

        // The cast truncates to two decimals rather than rounding, so 2.999 shows as 2.99.
        RateText.text = string.Format("{0} nps", (int)(nps * 100f) / 100f);
    }
    public void SetProgress(List<Section> val, int gameNoteCount, float sSongSecondsDuration)
    {
        delta_points = 0;
        delta_old = gameNoteCount;

        ResetProgress();

        CountText.text = "0";
        TotalText.text = "/" + gameNoteCount.ToString();
        secondsDuration = sSongSecondsDuration;

        UpdateNPS();
        sectionDisplay.LoadSectionsFromStart(val);
    }

    private void FixedUpdate()
    {
        if (gameManager.primaryPlayer != null)
        {
            // Speed 100 is applied once, on the first step where a player exists.
            if (!wasInitialized)
            {
                SetSpeed(100);
                wasInitialized = true;
            }
            // Only a rise in the player's points refreshes the display, so a lower value leaves
            // the texts unchanged.
            if (delta_points < gameManager.primaryPlayer.pointsForIndictor)
            {
                delta_points = gameManager.primaryPlayer.pointsForIndictor;
                // For example, 45 hits of 60 notes gives 75, truncated toward zero.
                delta_percent = (int)((float)delta_points / ((float)delta_old) * 100f);
                PercentText.text = delta_percent.ToString() + "%";
                CountText.text = delta_points.ToString();
            }
        }
    }
}
