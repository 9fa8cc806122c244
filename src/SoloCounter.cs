/*
 * Tracks, shows and scores a player's solo section on the HUD. BeginTimedSolo or BeginUntimedSolo
 * opens a solo and starts RunSoloDisplay. IncrementSoloStep then updates the percent text and
 * starts a scale pulse, and AdvanceSoloPercent closes the solo, adds the bonus to the owner's
 * score and picks the grade text. The coroutine animates the pulse and, once SoloEndTime passes,
 * shows the grade and then the bonus before hiding the HUD. When online with a local human owner,
 * each change is sent through Effects, and ApplyRemoteState replays received packets through the
 * same methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using StrikeCore;
using UnityEngine.Serialization;

public class SoloCounter : MonoBehaviour
{
    public GameManager GameRef;
    [SerializeField] private Text textObject;
    private RectTransform textTransform;
    [SerializeField] private Image Solo_HUD;
    /// <summary>
    /// Starts true, so IncrementSoloStep does nothing until a solo begins.
    /// </summary>
    private bool soloEnded = true;
    private Vector2 RestScale = new Vector2(0.7f, 0.7f);

    public List<NoteTimingData> Songs;
    public BasePlayer Owner;
    [HideInInspector] public int DisplayValue;
    private int SoloNoteCount;
    private int SoloNotesHit;
    private int SoloBonus;
    private int PreviousPercent;
    private int CurrentSoloIndex;
    private float SoloEndTime;
    private bool PunchScale;
    private bool SendsOnlineState;
    private Vector2 PunchScaleVec;
    private Coroutine SoloCoroutine;
    private string SoloScoreVisual;
    /// <summary>
    /// Polling interval of the display loop; each tick also shrinks the pulse by one step.
    /// </summary>
    private WaitForSeconds WaitPulseStep = new WaitForSeconds(0.032f);
    private WaitForSeconds Wait05s = new WaitForSeconds(0.1f);
    private WaitForSeconds Wait15s = new WaitForSeconds(1.5f);
    /// <summary>
    /// Static, so all counters share one set, built by the first instance's Awake.
    /// </summary>
    private static string[] GradeTexts;
    [HideInInspector] public GameplayController Effects;

    public void RefreshSongs(Chart chart)
    {
        if (!Owner.player.isAI)
        {
            // ProDrums is built as Drums. AI owners keep whatever list they already had.
            Songs = ChartConverter.BuildSoloSections(chart, Owner.notes, Owner.player.gameSettings.Stem == Chart.Instrument2.ProDrums ? Chart.Instrument2.Drums : Owner.player.gameSettings.Stem, Owner.player.gameSettings.difficulty);
        }
    }

    public void BeginTimedSolo()
    {
        Solo_HUD.enabled = true;
        soloEnded = false;
        // IncrementSoloStep below raises this to 0 for a human owner, so the text starts at 0%.
        SoloNotesHit = -1;
        DisplayValue = 0;
        // -1 never equals a computed percent, so the first update always rewrites the text.
        PreviousPercent = -1;
        // CurrentSoloIndex must be within Songs.
        SoloNoteCount = Songs[CurrentSoloIndex].Priority;
        // Holds the solo's end time; RunSoloDisplay waits for songTime to pass it before showing the
        // grade.
        SoloEndTime = Songs[CurrentSoloIndex].StopTime;
        IncrementSoloStep();
        if (SoloCoroutine != null)
            StopCoroutine(SoloCoroutine);
        SoloCoroutine = StartCoroutine(RunSoloDisplay());
    }

    public void BeginUntimedSolo()
    {
        Solo_HUD.enabled = true;
        soloEnded = false;
        PreviousPercent = -1;
        SoloNotesHit = 0;
        DisplayValue = 0;
        // With an end time of 0, the result shows as soon as AdvanceSoloPercent ends the solo.
        SoloEndTime = 0;
        // In this case no coroutine starts, so neither the pulse nor the grade display runs.
        if (CHNetManager.Instance.IsConnected && Owner.player.isAI && (bool)GlobalVariables.Instance.OnlyShowLocalPlayers)
        {
            return;
        }
        if (SoloCoroutine != null)
            StopCoroutine(SoloCoroutine);
        SoloCoroutine = StartCoroutine(RunSoloDisplay());
    }

    public void IncrementSoloStep()
    {
        if (soloEnded) return;
        //If The Player Is Not An AI
        if (!Owner.player.isAI)
        {
            //Add To Solo Counter Number By 1
            SoloNotesHit = Mathf.Clamp(SoloNotesHit + 1, 0, SoloNoteCount);
            // Example: 12 of 16 hit gives 75.
            DisplayValue = (int)((float)SoloNotesHit / (float)SoloNoteCount * 100f); //Actual Displayed Value
        }

        //Update Text If Solo Counter Changed Value
        if (DisplayValue != PreviousPercent)
        {
            textObject.text = DisplayValue + "%";
            PreviousPercent = DisplayValue;
            PunchScale = true;
            // Sets the text back to 0.85 scale. The coroutine shrinks it by 0.04 per step, through
            // 0.81, 0.77 and 0.73, and clamps it to 0.7 on the fourth step.
            PunchScaleVec.x = PunchScaleVec.y = 0.85f;
            if (SendsOnlineState) Effects.SendPlaybackState(DisplayValue, false, 0, 0, 0f);
        }
    }

    public void AdvanceSoloPercent()
    {
        // Setting this lets RunSoloDisplay leave its pulse loop and show the result once SoloEndTime
        // is reached.
        soloEnded = true;
        CurrentSoloIndex++;
        // Bonus is only computed from half the notes up. Below 60%, the else branch further down
        // zeroes it again.
        if (DisplayValue >= 50)
        {
            // Bonus scales linearly from zero at half the notes hit to SoloNotesHit*10 at all
            // hit, then rounds down to a multiple of 10. Example: 40 of 50 hit gives
            // (0.8-0.5)*2=0.6, 40*0.6*10=240, times 10 = 2400.
            SoloBonus = (int)(SoloNotesHit * (float)(((float)SoloNotesHit / (float)SoloNoteCount - 0.5f) * 2f) * 10f) * 10;
        }
        else
        {
            SoloBonus = 0;
        }
        if (DisplayValue == 100)
        {
            SoloScoreVisual = GradeTexts[0];
        }
        else if (DisplayValue >= 95)
        {
            SoloScoreVisual = GradeTexts[1];
        }
        else if (DisplayValue >= 90)
        {
            SoloScoreVisual = GradeTexts[2];
        }
        else if (DisplayValue >= 80)
        {
            SoloScoreVisual = GradeTexts[3];
        }
        else if (DisplayValue >= 70)
        {
            SoloScoreVisual = GradeTexts[4];
        }
        else if (DisplayValue >= 60)
        {
            SoloScoreVisual = GradeTexts[5];
        }
        else
        {
            SoloBonus = 0;
            SoloScoreVisual = GradeTexts[6];
        }
        // This overrides the percent grade when exactly one note is missed. Example: 49 of 50 is
        // 98%, which first picks index 1 and then gets replaced.
        if (SoloNotesHit == SoloNoteCount - 1)
        {
            SoloScoreVisual = GradeTexts[7];
        }
        // The result is sent with the ended flag, the hit count, the note count and the end time,
        // so a remote copy can finish the same solo.
        Owner.ScorePlayer += SoloBonus;
        if (SendsOnlineState)
        {
            Effects.SendPlaybackState(DisplayValue, true, SoloNotesHit, SoloNoteCount, SoloEndTime);
        }
        // Sets the text back to its resting scale at the end.
        textTransform.localScale = RestScale;
    }

    public void Reset()
    {
        if (SoloCoroutine != null)
            StopCoroutine(SoloCoroutine);
        Solo_HUD.enabled = false;
        textObject.text = "";
        // Sets the index back to zero, so the next timed solo reads the first section again.
        CurrentSoloIndex = 0;
        soloEnded = true;
    }

    private void Start()
    {
        // Only a connected human owner sends its state. Other counters only receive it.
        if (CHNetManager.Instance.IsConnected && !Owner.player.isAI)
        {
            SendsOnlineState = true;
            Effects = (GameplayController)OnlineLobby.Instance.InitializeSync(MenuAction.SoloCounter);
        }
        // On a longer highway, the counter copies the position and scale of the sibling "Solo
        // Move".
        if ((int)Owner.player.gameSettings.highwayLength > Owner.player.gameSettings.highwayLength.DefaultValue)
        {
            RectTransform posChanger = base.transform.parent.Find("Solo Move").GetComponent<RectTransform>();
            base.transform.localPosition = posChanger.localPosition;
            base.transform.localScale = posChanger.localScale;
        }
    }

    /// <summary>
    /// Opens an untimed solo if none is running, then applies the received percent. When the packet
    /// is flagged as ended, it loads the counts and end time and closes the solo locally.
    /// </summary>
    public void ApplyRemoteState(PlaybackStatePacket packet)
    {
        if (soloEnded)
        {
            BeginUntimedSolo();
        }
        DisplayValue = packet.bestPoints;
        IncrementSoloStep();
        if (!packet.savedHighCombo)
        {
            return;
        }
        SoloNotesHit = packet.highestCombo;
        SoloNoteCount = packet.comboNeeded;
        SoloEndTime = packet.MaxSoloScore;
        AdvanceSoloPercent();
    }

    void SetUpText()
    {
        // Later instances reuse the cached strings.
        if(GradeTexts != null)
        {
            return;
        }
        GradeTexts = new string[9];
        GradeTexts[0] = LocalizationManager.Instance.GetLanguageText("Perfect Solo!");
        GradeTexts[1] = LocalizationManager.Instance.GetLanguageText("Awesome Solo!");
        GradeTexts[2] = LocalizationManager.Instance.GetLanguageText("Great Solo!");
        GradeTexts[3] = LocalizationManager.Instance.GetLanguageText("Good Solo!");
        GradeTexts[4] = LocalizationManager.Instance.GetLanguageText("Solid Solo!");
        GradeTexts[5] = LocalizationManager.Instance.GetLanguageText("Okay Solo...");
        GradeTexts[6] = LocalizationManager.Instance.GetLanguageText("Messy Solo...");
        // Index 8 is a template whose %points% placeholder is replaced by the bonus in RunSoloDisplay.
        GradeTexts[7] = LocalizationManager.Instance.GetLanguageText("Awesome Choke!");
        GradeTexts[8] = LocalizationManager.Instance.GetLanguageText("soloPointsText");
    }

    private void Awake()
    {
        Solo_HUD.enabled = false;
        textObject.text = "";
        textTransform = textObject.rectTransform;
        // Seeds Unity's shared random generator from the frame count and elapsed milliseconds.
        UnityEngine.Random.InitState(Time.frameCount + (int)(Time.time * 1000));
        SetUpText();
    }

    IEnumerator RunSoloDisplay()
    {
        while (true)
        {
            // While the solo runs, or before its end time, only the pulse is animated.
            if (soloEnded && GameRef.songTime >= SoloEndTime)
            {
                // Waits one frame before the grade text replaces the percent.
                yield return null;
                textObject.text = SoloScoreVisual;
                yield return Wait15s;
                // The bonus text stays for 1.5 s, then the HUD hides and the coroutine stops.
                textObject.text = GradeTexts[8].Replace("%points%", string.Format("{0}", SoloBonus));
                yield return Wait15s;
                Solo_HUD.enabled = false;
                textObject.text = "";
                yield break;
            }
            else
            {
                if (PunchScale)
                {
                    PunchScaleVec.x -= 0.04f;
                    PunchScaleVec.y -= 0.04f;
                    if (PunchScaleVec.x < 0.7f)
                    {
                        PunchScaleVec.x = PunchScaleVec.y = 0.7f;
                        PunchScale = false;
                    }
                    textTransform.localScale = PunchScaleVec;
                }
                yield return WaitPulseStep;
            }
        }
    }
}
