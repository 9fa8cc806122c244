/*
 * Keeps end-of-song results for four player slots and their combined totals in static state.
 * RefreshFromSong fills each slot from the chart and the gameplay objects. ReplacePlayerStats
 * overwrites one slot from an incoming update. RecalculateTotals then sums the active slots,
 * derives star counts through ComputeStars and sets each slot's versus flag. Players is only
 * created by InitStrikeScore, so the reading methods expect a refresh or replace call to have run
 * first, and they pair each slot index with GlobalVariables.Instance.Players.
 */
using System;
using System.Collections.Generic;
using StrikeCore;
using UnityEngine;

public static class ScoreTracker
{
    public static int TotalScore { get; private set; }

    public static int TotalCombo { get; private set; }

    public static int TotalStars { get; private set; }

    public static string[] SectionNames { get; private set; }

    public static PlayerStats[] Players { get; private set; }

    public static int ComputeStars(int rawScore, int chartBaseScore)
    {
        var stars = 0;
        // Counts how many of the seven thresholds the score reaches in order and stops at the
        // first one it misses. With a base of 1000 and a weight of 0.25, for example, that
        // threshold is ceil(250) = 250.
        for (var i = 0; i < 7; i++)
        {
            if (rawScore < Mathf.CeilToInt((float)chartBaseScore * StarProgress.ThresholdWeights[i]))
            {
                break;
            }

            stars = i + 1;
        }

        return stars;
    }

    public static bool AllFullCombo()
    {
        var fullComboCount = 0;
        for (var i = 0; i < Players.Length; i++)
        {
            if (Players[i].IsFC)
            {
                fullComboCount++;
            }
        }

        // True only when the number of full-combo slots equals
        // GlobalVariables.Instance.ChartIndex.
        return fullComboCount == GlobalVariables.Instance.ChartIndex;
    }

    public static byte AverageAccuracy()
    {
        var accuracies = 0;
        var participants = 0;
        for (var i = 0; i < Players.Length; i++)
        {
            if (GlobalVariables.Instance.Players[i].IsActive)
            {
                participants++;
                accuracies += Players[i].Accuracy;
            }
        }

        // This is the mean accuracy of the active slots, truncated by the byte cast. For example,
        // 90 and 80 give 170 / 200 * 100 = 85.
        return (byte) ((float)accuracies / (float)(participants * 100) * 100f);
    }

    private static void InitStrikeScore()
    {
        if (Players == null)
        {
            Players = new PlayerStats[4];
            for (var i = 0; i < Players.Length; i++)
            {
                Players[i] = new PlayerStats();
            }
        }
    }

    public static void ReplacePlayerStats(PlayerUpdate playerUpdate)
    {
        InitStrikeScore();
        // The incoming statistics replace the whole slot, so the slot's existing chartBaseScore is
        // saved first and written back afterwards.
        var chartBaseScore = Players[(int)playerUpdate.PlayerNumberInternal].chartBaseScore;
        Players[(int)playerUpdate.PlayerNumberInternal] = playerUpdate.StrikeStatistics;

        Players[(int)playerUpdate.PlayerNumberInternal].chartBaseScore = chartBaseScore;
    }

    /// <summary>
    /// Updates all the players' stats (and therefore, score) when the song ends.
    /// For multiplayer, this updates overall stats (online + offline)
    /// </summary>
    public static void RefreshFromSong(Chart currentSong, BasePlayer[] basePlayerArray)
    {
        var songEvents = currentSong.Sections;

        InitStrikeScore();

        // Leave out the closing end-of-song section
        if (currentSong.Sections[currentSong.Sections.Count - 1].EventName.Equals("_endofsong", StringComparison.OrdinalIgnoreCase))
        {
            // Copies every section except the last; only SectionNames uses the trimmed list, while
            // GetStrikeStatistics below still receives the full list.
            var songEvents2 = new List<Section>(currentSong.Sections.Count - 1);
            for (var s = 0; s < currentSong.Sections.Count - 1; s++)
            {
                songEvents2.Add(currentSong.Sections[s]);
            }

            songEvents = songEvents2;
        }

        SectionNames = new string[songEvents.Count];
        for (var i = 0; i < SectionNames.Length; i++)
        {
            SectionNames[i] = songEvents[i].EventName;
        }

        for (var i = 0; i < basePlayerArray.Length; i++)
        {
            var basePlayer = basePlayerArray[i];
            // Skipped slots keep whatever stats they already held.
            if (basePlayer == null)
                continue;

            if (!basePlayer.playerInput.PlayerOnInBool) 
                continue;

            // A remote player's stats are not rebuilt here, so that slot keeps what
            // ReplacePlayerStats stored. Its base score and star power count are still set below.
            if (!basePlayer.playerInput.gamePlayer.isRemotePlayer)
            {
                Players[i] = basePlayer.GetStrikeStatistics(currentSong.Sections);
            }

            var trackInstrument = basePlayer.playerInput.gamePlayer.instrumentUsing;

            // Pro drums is looked up on the regular drums track.
            if (basePlayer.playerInput.gamePlayer.instrumentUsing == Chart.Instrument2.ProDrums)
            {
                trackInstrument = Chart.Instrument2.Drums;
            }

            var starPowerInfo = currentSong.GetTrack(trackInstrument, basePlayer.playerInput.gamePlayer.difficulty);
            Players[i].chartBaseScore = basePlayer.GetBaseScore();
            Players[i].totalStarPowers = starPowerInfo.PhraseList.Count;
        }
    }

    public static bool IsVersusWinner(int playerNumber)
    {
        // An inactive slot never wins. Otherwise the slot wins unless another active slot has a
        // strictly higher TotalScore, so tied players all win.
        if (!GlobalVariables.Instance.Players[playerNumber].IsActive)
        {
            return false;
        }

        if (GlobalVariables.Instance.ChartIndex == 1)
        {
            return true;
        }

        var i = 0;

        while (i < 4)
        {
            if (GlobalVariables.Instance.Players[i].IsActive && Players[playerNumber].TotalScore < Players[i].TotalScore)
            {
                return false;
            }
            i++;
        }

        return true;
    }

    public static void RecalculateTotals()
    {
        int baseScoreTotal = 0;
        int soloScoreTotal = 0;
        TotalScore = 0;
        TotalCombo = 0;

        for (var i = 0; i < Players.Length;
            i++)
        {
            if (GlobalVariables.Instance.Players[i].IsActive)
            {
                TotalScore += Players[i].score;
                TotalCombo += Players[i].combo;
                baseScoreTotal += Players[i].chartBaseScore;
                soloScoreTotal += Players[i].soloScore;
                // Stars per player come from the raw score, without the solo score.
                Players[i].stars =  ComputeStars(Players[i].score,  Players[i].chartBaseScore);
            }
        }

        // Team stars compare the summed score with the summed base before the solo scores are
        // added. For example, scores 600 and 400 with bases 1000 and 1000 and a solo total of 200
        // give stars for 1000 against 2000 and a TotalScore of 1200.
        TotalStars = ComputeStars(TotalScore, baseScoreTotal);
        TotalScore += soloScoreTotal;

        // The versus flags are set for all four slots after the totals, so inactive slots get
        // false.
        for (var j = 0; j < Players.Length;
            j++)
        {
            Players[j].versusWinner = IsVersusWinner(j);
        }
    }
}
