/*
 * Runs a two-stage latency calibration for one player, first against an audio click track and then
 * against a video renderer. Update drives a phase switch: a button press starts the audio run, and
 * in each running frame ElapsedTime is taken from the realtime clock and any button press is
 * matched to the nearest unhit beat. Once time passes the last beat plus one second, the beats go
 * through DifferenceStatistics.TrimmedMeanOfDifferences, and the result in milliseconds becomes
 * the stored offset. Confirm and cancel then move on or retry, and the final confirm saves and
 * loads the main menu.
 */
using System;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using StrikeCore;

public class Calibrator : MonoBehaviour
{
    [SerializeField]
    private Transform strikeline;
    [SerializeField]
    private TextMeshProUGUI startText;
    [SerializeField]
    private LatencySpreadDisplay latencyGraph;

    /// <summary>
    /// Replaced with a fresh list at each run start, so hits from an earlier try never carry over;
    /// times ascend, which FindNearestBeat relies on.
    /// </summary>
    public List<Beat> Beats { get; private set; }

    /// <summary>
    /// Realtime-clock seconds at run start; the audio run shifts it once so ElapsedTime follows the
    /// audio clock.
    /// </summary>
    private float startTime;
    private float currentTime;

    public float ElapsedTime { get; private set; }

    private CalibrationPhase phase;
    private double endTime;

    /// <summary>
    /// Indexed per group of measures, not per measure: measures 0 to 2 read entry 0, measures 3 and
    /// 4 read entry 1, and measure 11 reads entry 5.
    /// </summary>
    private static int[] BeatsPerMeasure = { 4, 4, 4, 4, 4, 4 };
    private static double Bpm = 120;

    private PlayerSlot activePlayer;
    private bool waitingForAudioSync;
    private CalVideoRenderer videoRenderer;

    private void FinishVideoCalibration()
    {
        startText.gameObject.SetActive(true);
        // Seconds are turned into milliseconds and rounded up: 0.0423 gives 43, and -0.0123 gives
        // -12.
        int offsetMs = Mathf.CeilToInt((float)DifferenceStatistics.TrimmedMeanOfDifferences(Beats) *
                                       1000);
        // A run with no tap keeps the old offset.
        if (Beats.Exists(beat => beat.WasHit))
            GlobalVariables.Instance.VideoOffset.CurrentValue = offsetMs;
        startText.text =
            $"Video Cal: {offsetMs} ms\npress green to return to the main menu, or red to try again!";
        phase = CalibrationPhase.VideoFinished;
    }

    /// <summary>
    /// Scans forward from the renderer's next beat index and stops once the distance starts to
    /// grow, which works because beat times ascend. On a tie the earlier beat is kept: at 2.25 s,
    /// beats 2.0 and 2.5 are both 0.25 away, and 2.0 wins. If no beat is closer than 100 s, the
    /// result is null.
    /// </summary>
    public Beat FindNearestBeat()
    {
        Beat nearest = null;
        float nearestDistance = 100;
        foreach (var beat in
            Beats.EnumerateRange(videoRenderer.NextBeatIndex, int.MaxValue))
        {
            float distance = Math.Abs((float)beat.Time - ElapsedTime);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = beat;
            }
            else if (distance > nearestDistance)
            {
                break;
            }
        }

        return nearest;
    }

    void Start()
    {
        GlobalVariables.Instance.ApplyFrameRate(false);
        videoRenderer = GetComponent<CalVideoRenderer>();
        Beats = CreateBeats();
        AudioClock.SetBeats(Beats);
        phase = CalibrationPhase.Intro;
        // CreateBeats always builds the same times, so this stays valid after later rebuilds: 25.5
        // + 1 = 26.5 s.
        endTime = Beats[Beats.Count - 1].Time + 1;
    }

    void Update()
    {
        PlayerSlot player;
        switch (phase)
        {
            case CalibrationPhase.Intro:
            {
                player = FindPlayerPressingAnyButton();
                if (player != null)
                {
                    StartIntroAudioCalibration(player);
                    startText.gameObject.SetActive(false);
                }

                break;
            }
            case CalibrationPhase.Audio:
            {
                if (waitingForAudioSync)
                {
                    double audioTime = AudioClock.GetTime();
                    if (audioTime != 0)
                        //Only add delay once, and after audio sync is finished
                    {
                        // Shifting startTime by the gap makes ElapsedTime equal the audio time on
                        // this frame: if startTime is 10.0, now is 10.3 and the audio reports
                        // 0.05, the delay is 0.25 and startTime becomes 10.25. Until the clock
                        // reports a nonzero time, the frame returns early, so no count-in or tap
                        // checks run.
                        double delay = Time.realtimeSinceStartup - startTime - audioTime;
                        startTime += (float)delay;

                        waitingForAudioSync = false;
                    }
                    else return;
                }

                ShowCountIn();
                UpdateElapsedTime();
                CheckBeatHit();
                if (ElapsedTime > endTime)
                {
                    FinishAudioCalibration();
                }

                break;
            }
            case CalibrationPhase.AudioFinished:
            {
                // Cancel is checked first, so a frame with both buttons held restarts the audio
                // run.
                player = FindPlayerPressingCancel();
                if (player != null)
                {
                    StartIntroAudioCalibration(player);
                    startText.gameObject.SetActive(false);
                }
                else
                {
                    player = FindPlayerPressingConfirm();
                    if (player != null)
                    {
                        StartVideoCalibration(player);
                        startText.gameObject.SetActive(false);
                    }
                }

                break;
            }
            case CalibrationPhase.Video:
            {
                UpdateElapsedTime();
                CheckBeatHit();

                if (ElapsedTime > endTime)
                {
                    FinishVideoCalibration();
                }

                videoRenderer.UpdateFrame();
                break;
            }
            case CalibrationPhase.VideoFinished:
            {
                player = FindPlayerPressingCancel();
                if (player != null)
                {
                    StartVideoCalibration(player);
                    startText.gameObject.SetActive(false);
                }

                player = FindPlayerPressingConfirm();
                if (player != null)
                {
                    GlobalVariables.Instance
                        .ApplyFrameRate(true);
                    // The offsets are written to settings.ini on the way out.
                    GlobalVariables.Instance.StartSaveSequence();
                    SceneManager.LoadScene("Main Menu");
                }

                break;
            }
        }
    }

    private PlayerSlot FindPlayerPressingConfirm()
    {
        foreach (PlayerSlot slot in GlobalVariables.Instance.Players)
        {
            // Rewired action 0 is read as confirm, which the prompts call green. Only
            // remote-controlled slots count, and the first in list order wins.
            if (slot.IsRemoteControlled && slot.RewiredPlayer.GetButtonDown(0))
            {
                return slot;
            }
        }

        return null;
    }

    private void ShowCountIn()
    {
        double audioTime = AudioClock.GetTime();

        // Seconds per beat: 60 / 120 = 0.5.
        double beat = 1 / (Bpm / 60);

        if (audioTime > 0)
        {
            startText.gameObject.SetActive(true);
            // Shows whole beats elapsed, so an audio time of 1.2 s shows 2.
            startText.text = "<size=75>" + (int)(audioTime / beat) + "</size>";
        }

        // After four beats (2.0 s) the count-in hides, which is when the first beat at 2.0 s
        // falls.
        if (audioTime > beat * 4)
        {
            startText.gameObject.SetActive(false);
        }
    }

    private void FinishAudioCalibration()
    {
        startText.gameObject.SetActive(true);
        int offsetMs = Mathf.CeilToInt((float)DifferenceStatistics.TrimmedMeanOfDifferences(Beats) *
                                       1000);
        startText.text =
            $"Audio Cal: {offsetMs} ms\npress green to calibrate video, or red to try again!";
        // Works out the same value as offsetMs above. A run with no tap keeps the old offset.
        if (Beats.Exists(beat => beat.WasHit))
            GlobalVariables.Instance.AudioOffset.CurrentValue = Mathf.CeilToInt(
            (float)DifferenceStatistics.TrimmedMeanOfDifferences(Beats) * 1000);
        // The video run times from the realtime clock alone; a retry restarts the clock through
        // ResetAudioClock.
        AudioClock.Stop();
        phase = CalibrationPhase.AudioFinished;
    }

    public void CheckBeatHit()
    {
        // Taps are only looked for from half a second before the first beat to half a second after
        // the last, which is 1.5 s to 26.0 s.
        if (ElapsedTime < Beats[0].Time - 0.5 ||
            ElapsedTime > Beats[Beats.Count - 1].Time + 0.5)
        {
            return;
        }

        Beat nearest = FindNearestBeat();
        var distance = Math.Abs(ElapsedTime - (float)nearest.Time);

        // A tap on a beat already hit is dropped, not moved to another beat, so each beat records
        // at most one tap.
        if (!nearest.WasHit && distance < 1f &&
            activePlayer.RewiredPlayer.GetAnyButtonDown())
        {
            nearest.HitTime = (ElapsedTime);
            nearest.WasHit = true;
            // The plotted value is signed and positive when late: a tap at 4.08 s on the 4.0 s
            // beat plots 0.08.
            latencyGraph.SpawnBaseline(
                (float)(ElapsedTime - nearest.Time));
        }
    }

    public void StartIntroAudioCalibration(PlayerSlot player)
    {
        Beats = CreateBeats();
        startTime = Time.realtimeSinceStartup;
        currentTime = Time.realtimeSinceStartup;
        phase = CalibrationPhase.Audio;
        this.activePlayer = player;
        videoRenderer.Reset();
        // Holds off timing until AudioClock reports a nonzero time, and Update then aligns
        // startTime.
        waitingForAudioSync = true;
        latencyGraph.ClearSpawnedSamples();
        ResetAudioClock();
    }

    private static List<Beat> CreateBeats()
    {
        var beats = new List<Beat>();
        // Four quarter notes at 120 bpm make 2.0 s per measure.
        double measureLength = (60.0 / (Bpm)) * 4.0;
        int measureIndex = 0;
        // Starting one measure in puts the first beat at 2.0 s, which leaves room for the
        // count-in; 12 measures of 4 give 48 beats ending at 25.5 s.
        double measureStart = measureLength;
        for (int measure = 0; measure < 12; measure++)
        {
            int beatCount = BeatsPerMeasure[measureIndex];
            double beatLength = measureLength / (double)beatCount;
            for (int beatIndex = 0; beatIndex < beatCount; beatIndex++)
            {
                var beat = new Beat();
                beat.Time = measureStart + (beatIndex * beatLength);
                beats.Add(beat);
            }

            measureStart += measureLength;
            // Steps the table index after measures 2, 4, 6, 8 and 10, so the index never passes 5.
            if (measure > 0 && measure % 2 == 0)
            {
                measureIndex++;
            }
        }

        return beats;
    }

    public void StartVideoCalibration(PlayerSlot player)
    {
        Beats = CreateBeats();
        startTime = Time.realtimeSinceStartup;
        currentTime = Time.realtimeSinceStartup;
        // Unlike the audio run, there is no sync wait, and ElapsedTime counts from this call.
        phase = CalibrationPhase.Video;
        this.activePlayer = player;
        videoRenderer.Reset();
        latencyGraph.ClearSpawnedSamples();
    }

    private void UpdateElapsedTime()
    {
        currentTime = Time.realtimeSinceStartup;
        ElapsedTime = currentTime - startTime;
    }

    private PlayerSlot FindPlayerPressingAnyButton()
    {
        foreach (PlayerSlot slot in GlobalVariables.Instance.Players)
        {
            if (slot.IsRemoteControlled && slot.RewiredPlayer.GetAnyButtonDown())
            {
                return slot;
            }
        }

        return null;
    }

    private PlayerSlot FindPlayerPressingCancel()
    {
        foreach (PlayerSlot slot in GlobalVariables.Instance.Players)
        {
            // Rewired action 1 is read as cancel, which the prompts call red.
            if (slot.IsRemoteControlled && slot.RewiredPlayer.GetButtonDown(1))
            {
                return slot;
            }
        }

        return null;
    }

    public void ResetAudioClock()
    {
        AudioClock.Restart();
    }
}
