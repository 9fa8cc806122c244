/*
 * Turns a chart track's raw note techniques into the runtime Note list, and builds the drum rolls,
 * drum lanes, solo sections, star power marks and vocal phrases that go with it.
 * BuildInstrumentChart is the entry point. It picks the track, calls BuildNotes, builds rolls and
 * lanes for drums, runs the ChartProcessor passes chosen by modifiers, and then marks star power
 * and solo boundaries. Many steps write flags in place into shared Note objects and into track
 * lists such as SoloSections and the techniques' flags, so call order matters. AddCommandSolos
 * fills SoloSections and MarkFillBoundaries turns them into SOLO_BEGIN/SOLO_END flags.
 * BuildSoloSections and SliceSoloNotes then read those flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using StrikeCore;

public static class ChartConverter
{
    /// <summary>
    /// The seven listed raw frets (open plus the W and B frets) map one to one. Every other raw
    /// fret, drum frets included, gives None.
    /// </summary>
    private static Note.FretButtons ToFretButton(NoteTechnique.RawFret fret)
    {
        switch (fret)
        {
            case NoteTechnique.RawFret.OPEN:
                return Note.FretButtons.Open;
            case NoteTechnique.RawFret.W1:
                return Note.FretButtons.W1;
            case NoteTechnique.RawFret.W2:
                return Note.FretButtons.W2;
            case NoteTechnique.RawFret.W3:
                return Note.FretButtons.W3;
            case NoteTechnique.RawFret.B1:
                return Note.FretButtons.B1;
            case NoteTechnique.RawFret.B2:
                return Note.FretButtons.B2;
            case NoteTechnique.RawFret.B3:
                return Note.FretButtons.B3;
            default:
                return Note.FretButtons.None;
        }
    }

    /// <summary>
    /// Easy, Medium and Hard map by name. Every other value, Expert included, becomes Expert.
    /// </summary>
    public static Difficulty ToStrikeDifficulty(Chart.Difficulty2 difficulty)
    {
        switch (difficulty)
        {
            case Chart.Difficulty2.Easy:
                return Difficulty.Easy;
            case Chart.Difficulty2.Medium:
                return Difficulty.Medium;
            case Chart.Difficulty2.Hard:
                return Difficulty.Hard;
            default:
                return Difficulty.Expert;
        }
    }

    /// <summary>
    /// This mirrors ToStrikeDifficulty, with any unlisted value falling back to Expert.
    /// </summary>
    public static Chart.Difficulty2 FromStrikeDifficulty(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.Easy:
                return Chart.Difficulty2.Easy;
            case Difficulty.Medium:
                return Chart.Difficulty2.Medium;
            case Difficulty.Hard:
                return Chart.Difficulty2.Hard;
            default:
                return Chart.Difficulty2.Expert;
        }
    }

    /// <summary>
    /// Each listed instrument maps by name. Any other value gives None.
    /// </summary>
    public static Chart.Instrument2 ToChartInstrument(Instrument instrument)
    {
        switch (instrument)
        {
            case Instrument.Guitar:
                return Chart.Instrument2.Guitar;
            case Instrument.Bass:
                return Chart.Instrument2.Bass;
            case Instrument.Rhythm:
                return Chart.Instrument2.Rhythm;
            case Instrument.GHLBass:
                return Chart.Instrument2.GHLBass;
            case Instrument.GHLGuitar:
                return Chart.Instrument2.GHLGuitar;
            case Instrument.Drums:
                return Chart.Instrument2.Drums;
            case Instrument.ProDrums:
                return Chart.Instrument2.ProDrums;
            case Instrument.GuitarCoop:
                return Chart.Instrument2.GuitarCoop;
            case Instrument.Keys:
                return Chart.Instrument2.Keys;
            default:
                return Chart.Instrument2.None;
        }
    }

    /// <summary>
    /// Pairs each "solo" command with the first "soloend" command after it. Setting i = j makes the
    /// outer loop resume just past that soloend, so solos never nest and a "solo" lying between a
    /// pair is not used. A "solo" with no later "soloend" adds nothing. The tick arithmetic assumes
    /// Commands are in tick order.
    /// </summary>
    private static void AddCommandSolos(ChartTrack track)
    {
        Chart chart = track.Chart;
        for (int i = 0; i < track.Commands.Count; i++)
        {
            NamedCommand command = track.Commands[i];
            if (command.Name == "solo")
            {
                uint tick = command.Tick;
                for (int j = i + 1; j < track.Commands.Count; j++)
                {
                    NamedCommand endCommand = track.Commands[j];
                    if (endCommand.Name == "soloend")
                    {
                        // The end is one past the soloend tick, so the section is the half-open
                        // range [Layer, Mask) and a note on the soloend tick falls inside it.
                        // Variant is its length in ticks. Example: solo at 960 and soloend at 1919
                        // give Layer 960, Mask 1920 and Variant 960.
                        uint tickEnd = endCommand.Tick + 1;
                        NoteTimingData solo = new NoteTimingData
                        {
                            StartTime = chart.TickToSeconds(track.Commands[i].Tick),
                            EndTime = chart.GetSecondsBetweenTicks(tick, tickEnd),
                            Layer = tick,
                            Variant = (int)(tickEnd - tick),
                            Mask = tickEnd
                        };
                        track.SoloSections.Add(solo);
                        i = j;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tries to match each chosen beat time to a note within 0.25 s. Each match yields one roll,
    /// running from halfway between the previous beat and that beat up to the beat itself, and
    /// tagged to the highest-mask chord member that has neither bit 7 nor bit 8 set.
    /// </summary>
    public static List<NetPlayerState> CreateDrumRolls(List<Note> notes, ChartTrack track)
    {
        List<float> beatTimes = track.Chart.Registry.BeatTimes;
        List<NetPlayerState> list = new List<NetPlayerState>();
        // An empty list yields no rolls.
        if (notes?.Count == 0)
        {
            return list;
        }
        int searchStart = 0;
        // After a match the loop jumps four beats. A miss sets i -= 3, so the next try is the very
        // next beat. Example: a match at beat 1 tries beat 5 next, while a miss at beat 1 makes i
        // = -2 and then 2.
        for (int i = 1; i < beatTimes.Count; i += 4)
        {
            // With beats at 0.0 s and 0.5 s, the roll window is 0.25 s to 0.5 s.
            float startTime = beatTimes[i - 1] + (beatTimes[i] - beatTimes[i - 1]) / 2f;
            float endTime = beatTimes[i];
            int index = ChartQueries.FindClosestIndex(notes, track.Chart.SecondsToTick(endTime, true), searchStart);
            if (index == -1)
            {
                i -= 3;
                continue;
            }
            Note beatNote = notes[index];
            float distance = beatNote.Start - endTime;
            // This is the absolute gap between the found note and the beat.
            distance = ((distance < 0f) ? (0f - distance) : distance);
            if (distance > 0.25f)
            {
                i -= 3;
                continue;
            }
            // Later searches start at the matched note, which relies on notes being sorted by
            // tick.
            searchStart = index;
            Note highest = null;
            Note.ChordEnumerator enumerator = beatNote.Chord.Enumerate();
            while (enumerator.MoveNext())
            {
                Note current = enumerator.Current;
                // Members with bit 7 or 8 set are skipped; ToDrumLaneMask drops those bits from
                // every lane. Of the rest, the member with the largest ButtonMask wins.
                if ((current.ButtonMask & 0x180) == 0 && (highest == null || current.ButtonMask > highest.ButtonMask))
                {
                    highest = current;
                }
            }
            if (highest != null)
            {
                highest.Flags |= Note.NoteFlags.DRUM_ACTIVATION;
                // OffsetX and OffsetY hold the start and span in seconds. Timestamp and Slot hold
                // the same start and span in ticks.
                NetPlayerState roll = new NetPlayerState
                {
                    OffsetX = startTime,
                    OffsetY = endTime - startTime,
                    Info = highest,
                    Timestamp = track.Chart.SecondsToTick(startTime, true),
                    Slot = (int)(track.Chart.SecondsToTick(endTime, true) - track.Chart.SecondsToTick(startTime, true)),
                    IsReady = true
                };
                list.Add(roll);
            }
        }
        return list;
    }

    /// <summary>
    /// Applies the same bit 7/8 filter as CreateDrumRolls and returns the chord member with the
    /// lowest or highest ButtonMask. It returns null if every member is filtered out.
    /// </summary>
    private static Note GetChordNoteByMask(Note note, bool lowest = false)
    {
        Note result = null;
        Note.ChordEnumerator enumerator = note.Chord.Enumerate();
        while (enumerator.MoveNext())
        {
            Note current = enumerator.Current;
            if ((current.ButtonMask & 0x180) != 0)
            {
                continue;
            }
            if (lowest)
            {
                if (result == null || current.ButtonMask < result.ButtonMask)
                {
                    result = current;
                }
            }
            else if (result == null || current.ButtonMask > result.ButtonMask)
            {
                result = current;
            }
        }
        return result;
    }

    /// <summary>
    /// Each fill ends at Tick + Id and needs a note exactly on that tick. The search restarts from
    /// index 0 for every fill. A fill whose end has no note, or no unfiltered chord member, adds no
    /// roll.
    /// </summary>
    public static List<NetPlayerState> CreateFillRolls(List<Note> notes, ChartTrack track)
    {
        List<NetPlayerState> list = new List<NetPlayerState>(track.Fills.Count);
        foreach (IdPacket fill in track.Fills)
        {
            uint endTick = fill.Tick + fill.Id;
            Note note = ChartQueries.FindNoteAtTick(notes, endTick, 0);
            if (note != null)
            {
                Note highest = GetChordNoteByMask(note, false);
                if (highest != null)
                {
                    highest.Flags |= Note.NoteFlags.DRUM_ACTIVATION;
                    // The roll reaches 30 ticks past the activation note. Example: fill.Tick 1000
                    // and highest.Tick 1480 give a Slot of 510.
                    uint padding = 30u;
                    NetPlayerState roll = new NetPlayerState
                    {
                        OffsetX = fill.Start,
                        OffsetY = track.Chart.GetSecondsBetweenTicks(fill.Tick, highest.Tick + padding),
                        Info = highest,
                        Timestamp = fill.Tick,
                        Slot = (int)(highest.Tick - fill.Tick + padding),
                        IsReady = true
                    };
                    list.Add(roll);
                }
            }
        }
        return list;
    }

    public static void MarkFillBoundaries(List<Note> notes, ChartTrack track)
    {
        // noteIndex carries on from section to section, so this needs SoloSections and notes both
        // sorted by tick, with sections that do not overlap.
        int noteIndex = 0;
        // Slave notes are counted only on drums. On other instruments they are passed over
        // entirely.
        bool isDrums = track.Instrument == Chart.Instrument2.Drums || track.Instrument == Chart.Instrument2.ProDrums;
        for (int i = 0; i < track.SoloSections.Count; i++)
        {
            NoteTimingData solo = track.SoloSections[i];
            Note first = null;
            int count = 0;
            for (; noteIndex < notes.Count; noteIndex++)
            {
                Note note = notes[noteIndex];
                // Notes before the section start are skipped, but noteIndex still advances past
                // them.
                if (note.Tick < solo.Layer)
                {
                    continue;
                }
                if (note.IsSlave && !isDrums)
                {
                    continue;
                }
                // The break leaves noteIndex on the first note at or after Mask, which is where
                // the next section's scan begins.
                if (note.Tick >= solo.Mask)
                {
                    break;
                }
                if (first == null)
                {
                    first = note;
                }
                count++;
            }
            // A section with no counted notes is removed. i-- makes the loop revisit the index
            // that now holds the following section.
            if (count == 0)
            {
                track.SoloSections.RemoveAt(i--);
                continue;
            }
            // Priority keeps the counted note total. BuildSoloSections compares against it later
            // to decide whether a section must be rebuilt.
            solo.Priority = count;
            Note.ChordEnumerator enumerator = first.Chord.Enumerate();
            while (enumerator.MoveNext())
            {
                enumerator.Current.Flags |= Note.NoteFlags.SOLO_BEGIN;
            }
            // notes[noteIndex - 1] is the last note scanned before the section end. It can be a
            // skipped slave note, not the last note that was counted.
            enumerator = notes[noteIndex - 1].Chord.Enumerate();
            while (enumerator.MoveNext())
            {
                enumerator.Current.Flags |= Note.NoteFlags.SOLO_END;
            }
        }
    }

    /// <summary>
    /// Gives Easy 0, Medium 1, Hard 2 and Expert 3. Any other value is also 3, so the result is
    /// always in the range 0 to 3.
    /// </summary>
    public static int DifficultyToInt(Chart.Difficulty2 difficulty)
    {
        switch (difficulty)
        {
            case Chart.Difficulty2.Easy:
                return 0;
            case Chart.Difficulty2.Medium:
                return 1;
            case Chart.Difficulty2.Hard:
                return 2;
            case Chart.Difficulty2.Expert:
                return 3;
            default:
                return 3;
        }
    }

    /// <summary>
    /// This is the inverse of DifficultyToInt. Any value outside 0 to 3 gives Expert.
    /// </summary>
    public static Chart.Difficulty2 IntToDifficulty(int value)
    {
        switch (value)
        {
            case 0:
                return Chart.Difficulty2.Easy;
            case 1:
                return Chart.Difficulty2.Medium;
            case 2:
                return Chart.Difficulty2.Hard;
            case 3:
                return Chart.Difficulty2.Expert;
            default:
                return Chart.Difficulty2.Expert;
        }
    }

    /// <summary>
    /// Searches forward from the entry after startIndex and returns the first index whose Code
    /// matches, or -1.
    /// </summary>
    private static int FindNextLabelIndex(List<CodedLabelPacket> labels, int startIndex, int code)
    {
        for (int i = startIndex + 1; i < labels.Count; i++)
        {
            if (labels[i].Code == code)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Sets the DISCO technique flag on yellow tom, red tom and yellow cymbal notes inside runs
    /// marked by MixEvents labels for this track's difficulty. BuildNotes calls it before
    /// converting notes, so the flags are already on the techniques when they are read.
    /// </summary>
    private static void ApplyDiscoFlips(ChartTrack track)
    {
        List<CodedLabelPacket> labels = track.MixEvents;
        // Label codes are compared with the 0 to 3 difficulty number.
        int difficultyIndex = DifficultyToInt(track.Difficulty);
        long lastRunEnd = 0L;
        for (int i = 0; i < labels.Count; i++)
        {
            CodedLabelPacket startLabel = labels[i];
            string label = startLabel.Label;
            // A run starts at a label for this track's difficulty whose text ends in 'd' and that
            // does not begin before the end of the previous run; lastRunEnd keeps runs from
            // overlapping.
            if (startLabel.Code == difficultyIndex && label[label.Length - 1] == 'd' && startLabel.Tick >= lastRunEnd)
            {
                int endIndex = -1;
                int index = i;
                CodedLabelPacket next = null;
                char c;
                // Skips over later same-difficulty labels that also end in 'd'. It stops at the
                // first one that ends in another character, which closes the run. Example: labels
                // at 100 and 200 ending in 'd', then one at 300 ending otherwise, give a run from
                // 100 to 300.
                do
                {
                    index = FindNextLabelIndex(labels, index, difficultyIndex);
                    if (index == -1)
                    {
                        break;
                    }
                    next = labels[index];
                    string nextLabel = next.Label;
                    c = nextLabel[nextLabel.Length - 1];
                }
                while (c == 'd');
                endIndex = index;
                uint startTick = startLabel.Tick;
                // The closing label's tick is the run end. When no label is found, next may still
                // hold the last 'd' label seen, but the branch below replaces endTick.
                uint endTick = ((next == null) ? 0u : next?.Tick ?? 0u);
                if (endIndex == -1)
                {
                    // With no closing label, the run ends two ticks past the last note, so that
                    // the last note lies inside the searched range that stops at endTick - 1.
                    endTick = track.Notes[track.Notes.Count - 1].Tick + 2;
                }
                // A later 'd' label whose tick falls before this end cannot start a new run.
                lastRunEnd = endTick;
                (int Item1, int Item2) range = BinarySearch.FindRange(track.Notes, startTick, endTick - 1);
                // The loop treats Item2 as exclusive.
                for (int j = range.Item1; j < range.Item2; j++)
                {
                    NoteTechnique.RawFret fret = track.Notes[j].Fret;
                    switch (fret)
                    {
                        case NoteTechnique.RawFret.TOM_YELLOW:
                        case NoteTechnique.RawFret.TOM_RED:
                        case NoteTechnique.RawFret.CYM_YELLOW:
                            track.Notes[j].Flags |= NoteTechnique.TechniqueFlags.DISCO;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each roll lane, finds the lane's first note and builds a lane mask from that note's
    /// lowest unfiltered chord member. A double lane (Enabled) also adds the highest member of the
    /// next note matching mask 127. It then flags every note up to the lane end that shares a bit
    /// with the mask, and returns one MergedNote per lane that covers more than one note.
    /// </summary>
    public static List<MergedNote> CreateDrumTrills(List<Note> notes, ChartTrack track)
    {
        List<MergedNote> list = new List<MergedNote>(track.RollLanes.Count);
        if (notes.Count == 0)
        {
            return list;
        }
        foreach (StatePacket lane in track.RollLanes)
        {
            // The search starts one tick before the lane so a note right on the lane tick is
            // found. A lane with no note from its tick on is skipped.
            int index = ChartQueries.FindNextIndexWithMask(notes, (long)lane.Tick - 1, 639, 0);
            if (index == -1)
            {
                continue;
            }
            Note first = notes[index];
            ushort laneMask = GetChordNoteByMask(first, true).ButtonMask;
            Note second = null;
            if (lane.Enabled)
            {
                // A double lane with no second note is skipped altogether.
                int secondIndex = ChartQueries.FindNextIndexWithMask(notes, first.Tick, 127, index);
                if (secondIndex == -1)
                {
                    continue;
                }
                second = notes[secondIndex];
                Note highest = GetChordNoteByMask(second, false);
                laneMask |= highest.ButtonMask;
            }
            // The search bound is lane.Tick + Id + 1. When nothing is found, the lane runs to the
            // end of the list.
            int lastIndex = ChartQueries.FindLastIndexBefore(notes, lane.Tick + lane.Id + 1, index);
            if (lastIndex == -1)
            {
                lastIndex = notes.Count() - 1;
            }
            int lastMatch = index;
            // A lane whose first note is also its last note gets no flags and no entry.
            if (index == lastIndex)
            {
                continue;
            }
            for (int i = index; i <= lastIndex; i++)
            {
                if ((notes[i].ButtonMask & laneMask) != 0)
                {
                    if (lane.Enabled)
                    {
                        notes[i].Flags |= Note.NoteFlags.DRUMS_LANE_DOUBLE;
                    }
                    notes[i].Flags |= Note.NoteFlags.DRUMS_LANE;
                    lastMatch = i;
                }
            }
            // Only the last note that shared a lane bit gets the END flag. If none matched, this
            // falls on the first note.
            notes[lastMatch].Flags |= Note.NoteFlags.DRUMS_LANE_END;
            // The lane reaches 75 ticks past its last match. Example: lane.Tick 2000 and a last
            // match at 2880 give an Index of 955.
            uint padding = 75u;
            list.Add(new MergedNote
            {
                Start = lane.Start,
                Duration = track.Chart.GetSecondsBetweenTicks(lane.Tick, notes[lastMatch].Tick + padding),
                PrimaryNote = first,
                SecondaryNote = second,
                Tick = lane.Tick,
                Index = (int)(notes[lastMatch].Tick - lane.Tick + padding),
                UseSecondary = lane.Enabled
            });
        }
        return list;
    }

    /// <summary>
    /// GHL instruments OR the fret buttons of the whole chord. Drums give a single pad per
    /// technique. The five-fret rule covers the listed guitar-style instruments and every unlisted
    /// one.
    /// </summary>
    private static ushort GetButtonMask(NoteTechnique technique, Instrument instrument)
    {
        switch (instrument)
        {
            case Instrument.GHLGuitar:
            case Instrument.GHLBass:
                return GetGhlMask(technique);
            case Instrument.Guitar:
            case Instrument.Bass:
            case Instrument.Rhythm:
            case Instrument.GuitarCoop:
            case Instrument.Keys:
                return GetFiveFretMask(technique);
            case Instrument.Drums:
            case Instrument.ProDrums:
                return (ushort)GetDrumPad(technique);
            default:
                return GetFiveFretMask(technique);
        }
    }

    /// <summary>
    /// Pairs each PhraseStart with the next PhraseStart or PhraseEnd. A start with no later marker
    /// makes no phrase. Each phrase then collects its lyrics, and phrases left with no lyrics are
    /// dropped.
    /// </summary>
    public static List<ChartSection> BuildVocalPhrases(Chart chart)
    {
        List<ChartSection> list = new List<ChartSection>();
        for (int i = 0; i < chart.TextEvents.Count; i++)
        {
            if (chart.TextEvents[i].Kind != LyricEvent.PhraseMarkerKind.PhraseStart)
            {
                continue;
            }
            double startTime = chart.TickToSeconds(chart.TextEvents[i].Tick);
            double lastTime = -1.0;
            uint endTick = 0u;
            for (int j = i + 1; j < chart.TextEvents.Count; j++)
            {
                LyricEvent lyricEvent = chart.TextEvents[j];
                if (lyricEvent.Kind == LyricEvent.PhraseMarkerKind.PhraseEnd || lyricEvent.Kind == LyricEvent.PhraseMarkerKind.PhraseStart)
                {
                    endTick = lyricEvent.Tick;
                    lastTime = chart.TickToSeconds(endTick);
                    break;
                }
            }
            if (lastTime != -1.0)
            {
                ChartSection phrase = new ChartSection
                {
                    StartTime = startTime,
                    EndTime = lastTime,
                    StartTick = chart.TextEvents[i].Tick,
                    EndTick = endTick,
                    LastTime = lastTime - startTime
                };
                list.Add(phrase);
            }
        }
        if (list.Count > 0)
        {
            // Every phrase rescans all text events, so the cost grows with phrases times events.
            for (int k = 0; k < list.Count; k++)
            {
                int lyricCount = 0;
                for (int l = 0; l < chart.TextEvents.Count; l++)
                {
                    LyricEvent lyricEvent = chart.TextEvents[l];
                    if (lyricEvent.Kind != LyricEvent.PhraseMarkerKind.LyricText)
                    {
                        continue;
                    }
                    string text = lyricEvent.Text;
                    // Empty text and "+" entries do not count as lyrics.
                    if (text != null && text.Length != 0 && text != "+")
                    {
                        uint tick = lyricEvent.Tick;
                        // The tick range is inclusive at both ends. A lyric on the next phrase's
                        // start tick goes to that next phrase instead, so a shared boundary tick
                        // is not counted twice.
                        if (tick >= list[k].StartTick && tick <= list[k].EndTick && (k >= list.Count - 1 || tick != list[k + 1].StartTick))
                        {
                            lyricCount++;
                            TextEvent lyric = new TextEvent
                            {
                                Text = text,
                                Time = chart.TickToSeconds(tick),
                                Length = chart.TickToSeconds(tick)
                            };
                            list[k].Events.Add(lyric);
                        }
                    }
                }
                if (lyricCount != 0)
                {
                    continue;
                }
                // After the removal, k-- makes the loop revisit the same index, which now holds
                // the next phrase.
                list.RemoveAt(k);
                if (list.Count > 0)
                {
                    k--;
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Emits one Note per chord, taking its button mask from the chord's root technique. It sets
    /// drum and chord flags, and handles disjoint notes that share a tick. After the loop it marks
    /// overlapping sustains, and for non-MIDI charts it adds solo sections from commands.
    /// </summary>
    public static List<Note> BuildNotes(Chart chart, ChartTrack track, Instrument instrument, ControllerType controllerType)
    {
        List<Note> list = new List<Note>();
        if (track.Notes.Count == 0)
        {
            return list;
        }
        // MIDI charts drop short sustains. At a resolution of 480 the cutoff is 160 ticks, and a
        // sustain of 160 ticks or less gets zero duration.
        int minSustainTicks = (int)chart.ResolutionInt / 3;
        bool isMidiChart = GlobalVariables.Instance.CurrentSong.isMIDIChart;
        bool isDrumsController = controllerType == ControllerType.Drums;
        NoteTechnique lastTechnique = null;
        NoteTechnique previousTechnique = null;
        Note previousNote = null;
        if (instrument == Instrument.Drums || instrument == Instrument.ProDrums)
        {
            ApplyDiscoFlips(track);
        }
        foreach (NoteTechnique item in track.Notes)
        {
            // A technique whose ChordRoot is the last emitted technique belongs to that chord and
            // is folded into it. This relies on chord members following their root in track.Notes.
            if (item.ChordRoot == lastTechnique)
            {
                continue;
            }
            lastTechnique = item;
            float duration = 0f;
            if (!isMidiChart || (isMidiChart && item.SustainLength > minSustainTicks))
            {
                duration = chart.GetSecondsBetweenTicks(item.Tick, item.Tick + item.SustainLength);
            }
            Note.NoteFlags flags = Note.NoteFlags.NONE;
            if (item.IsChord)
            {
                flags |= Note.NoteFlags.CHORD;
            }
            if (item.IsDisco)
            {
                flags |= Note.NoteFlags.DRUMS_DISCO;
            }
            if (item.IsFlam)
            {
                flags |= Note.NoteFlags.DRUMS_FLAM;
            }
            // Accent takes precedence over ghost, so a note never gets both flags.
            if (item.IsDrumAccent)
            {
                flags |= Note.NoteFlags.DRUMS_ACCENT;
            }
            else if (item.IsDrumGhost)
            {
                flags |= Note.NoteFlags.DRUMS_GHOST;
            }
            // On disco notes the roles swap: yellow cymbal is marked as snare and red tom as
            // cymbal. Otherwise red tom is the snare, and the tom/cymbal checks follow.
            if (item.IsDisco)
            {
                if (item.Fret == NoteTechnique.RawFret.CYM_YELLOW)
                {
                    flags |= Note.NoteFlags.DRUMS_SNARE;
                }
                else if (item.Fret == NoteTechnique.RawFret.TOM_RED)
                {
                    flags |= Note.NoteFlags.DRUMS_CYMBAL;
                }
            }
            else if (item.Fret == NoteTechnique.RawFret.TOM_RED)
            {
                flags |= Note.NoteFlags.DRUMS_SNARE;
            }
            else if (item.IsTom)
            {
                flags |= Note.NoteFlags.DRUMS_TOM;
            }
            else if (item.IsCymbal)
            {
                flags |= Note.NoteFlags.DRUMS_CYMBAL;
            }
            ushort buttonMask = GetButtonMask(item, instrument);
            // Only a disjoint technique on the same tick as the previous note is linked. On a
            // drums controller, a note that shares a lane with any note in the previous chain is
            // merged into it and dropped. The merged case continues before previousNote and
            // previousTechnique are updated.
            if (item.IsDisjoint && previousNote != null)
            {
                if (previousTechnique.Tick == item.Tick)
                {
                    if (isDrumsController && TryMergeDisjointLane(buttonMask, previousNote))
                    {
                        continue;
                    }
                    previousNote.Flags |= Note.NoteFlags.DISJOINT | Note.NoteFlags.EXTENDED_SUSTAIN;
                    if (instrument == Instrument.Drums || instrument == Instrument.ProDrums)
                    {
                        flags |= Note.NoteFlags.DISJOINT;
                    }
                    else
                    {
                        // On non-drum instruments the later disjoint note also becomes a slave.
                        // MarkFillBoundaries skips slave notes there, and BuildSoloSections does
                        // not count them.
                        flags |= Note.NoteFlags.DISJOINT | Note.NoteFlags.SLAVE | Note.NoteFlags.EXTENDED_SUSTAIN;
                    }
                }
            }
            Note note = new Note(item.Start, duration, buttonMask, item.NoteType, flags, item.Tick, (int)item.SustainLength);
            if (note.IsDisjoint)
            {
                // NextNote links a note to the one emitted before it at the same tick.
                // TryMergeDisjointLane walks that chain backwards from the latest note.
                previousNote.PreviousNote = note;
                note.NextNote = previousNote;
            }
            list.Add(note);
            previousNote = note;
            previousTechnique = item;
        }
        // This runs after every note exists, because it compares each sustain with the notes that
        // follow it.
        MarkExtendedSustains(list);
        if (!isMidiChart)
        {
            // Solo sections from commands are appended to track.SoloSections. MarkFillBoundaries
            // later turns them into note flags.
            AddCommandSolos(track);
        }
        return list;
    }

    public static InstrumentChart BuildInstrumentChart(BasePlayer player, Chart chart, bool applyStarPower = true)
    {
        Instrument instrument = player.PlayerSettings.Entity.instrument;
        ControllerType controllerType = player.PlayerSettings.Entity.controllerType.GetControllerType;
        PlayerEntity entity = player.PlayerSettings.Entity;
        Chart.Instrument2 chartInstrument = entity.ChartInstrument;
        // Pro drums charts are read from the Drums track.
        if (entity.ChartInstrument == Chart.Instrument2.ProDrums)
        {
            chartInstrument = Chart.Instrument2.Drums;
        }
        // All three struct fields are set before the early return, because a struct local must be
        // fully assigned before it is returned.
        InstrumentChart result;
        ChartTrack track = chart.GetTrack(chartInstrument, entity.ChartDifficulty);
        result.Notes = BuildNotes(chart, track, entity.instrument, controllerType);
        result.DrumTrills = null;
        result.DrumRolls = null;
        if (entity.IsDrumsInstrument)
        {
            // Tracks with fill markers get one roll per fill. Tracks without them fall back to
            // beat-based rolls. Both set DRUM_ACTIVATION on notes before the processor passes run.
            if (track.Fills.Count == 0)
            {
                result.DrumRolls = CreateDrumRolls(result.Notes, track);
            }
            else
            {
                result.DrumRolls = CreateFillRolls(result.Notes, track);
            }
            result.DrumTrills = CreateDrumTrills(result.Notes, track);
        }
        // With no notes, the processor passes, star power and solo marking are skipped.
        if (result.Notes.Count == 0)
        {
            return result;
        }
        if (entity.IsDrumsInstrument)
        {
            ChartProcessor.ApplyExtendedSustain(result.Notes, instrument, GlobalVariables.Instance.CurrentSong.forceFiveLane);
            ChartProcessor.SplitFlamNotes(result.Notes, result.DrumRolls);
            if (!entity.HasModifier(Modifier.PRO_DRUMS))
            {
                ChartProcessor.RemoveLinkedNotes(result.Notes, instrument);
            }
            if (controllerType == ControllerType.ProDrums)
            {
                ChartProcessor.ResolveNoteStates(result.Notes, instrument);
            }
            if (instrument != Instrument.ProDrums)
            {
                ChartProcessor.ShiftFlagsDown(result.Notes, instrument);
                ChartProcessor.ClearNoteFlags(result.Notes, instrument);
            }
            else
            {
                ChartProcessor.ApplyDiscoDrums(result.Notes);
            }
            if (entity.HasModifier(Modifier.NEW_SPECIAL_DRUMS))
            {
                ChartProcessor.GenerateRandomChords(result.Notes, instrument);
            }
            if (entity.HasModifier(Modifier.NEW_SPECIAL_DRUMS_2))
            {
                ChartProcessor.RemapNoteFlags(result.Notes, instrument);
            }
        }
        else
        {
            if (entity.HasModifier(Modifier.NEW_SPECIAL_DRUMS))
            {
                ChartProcessor.GenerateRandomChords(result.Notes, instrument);
            }
            if (entity.HasModifier(Modifier.NEW_SPECIAL_DRUMS_2))
            {
                ChartProcessor.RemapNoteFlags(result.Notes, instrument);
            }
            if (entity.HasModifier(Modifier.NEW_GHL_Continuation_144_1101_FIXES))
            {
                ChartProcessor.AssignChordFrets(result.Notes, controllerType);
            }
        }
        // Without UseColors, drum controllers can get several removal passes. Other controllers
        // get at most one technique pass, the first matching modifier in this order.
        if (!entity.HasModifier(Modifier.UseColors))
        {
            if (entity.IsAnyDrumsController)
            {
                if (entity.HasModifier(Modifier.PittedDrums))
                {
                    ChartProcessor.RemoveMarkedNotes(result.Notes, instrument);
                }
                if (entity.HasModifier(Modifier.SeeThroughDrums))
                {
                    ChartProcessor.RemoveDuplicateTimeNotes(result.Notes, instrument);
                }
                if (entity.HasModifier(Modifier.PRO_DRUMS))
                {
                    ChartProcessor.RemoveSkippedNotes(result.Notes, instrument);
                }
            }
            else if (entity.HasModifier(Modifier.RingGhl))
            {
                ChartProcessor.ResetToStrum(result.Notes, instrument);
            }
            else if (entity.HasModifier(Modifier.SeeThroughDrums))
            {
                ChartProcessor.ApplyDefaultTap(result.Notes, instrument);
            }
            else if (entity.HasModifier(Modifier.PittedDrums))
            {
                ChartProcessor.ApplyHopoTechnique(result.Notes, instrument);
            }
            else if (entity.HasModifier(Modifier.PRO_DRUMS))
            {
                ChartProcessor.ApplyStrumTechnique(result.Notes, instrument);
            }
            else if (entity.HasModifier(Modifier.PittedSix))
            {
                ChartProcessor.ApplyTapTechnique(result.Notes, instrument);
            }
        }
        List<SpecialEvent> phrases = track.StarPowerPhrases;
        // The phrase count check also meets ApplyStarPower's need for at least one phrase.
        applyStarPower = phrases.Count > 0 && applyStarPower;
        if (applyStarPower)
        {
            ApplyStarPower(result.Notes, phrases);
        }
        // Solo marking runs last, so its flags land on the final note list. It may also remove
        // empty sections from the track.
        MarkFillBoundaries(result.Notes, track);
        return result;
    }

    /// <summary>
    /// The phrases must be sorted by tick. A note on or after the current phrase end moves on past
    /// every phrase that ended before it.
    /// </summary>
    public static void ApplyStarPower(List<Note> notes, List<SpecialEvent> phrases)
    {
        // The state starts on the first phrase, and its end tick is loaded by AdvanceStarPower.
        StarPowerState state = default(StarPowerState);
        state.spPhrases = phrases;
        state.currentStarpowerIndex = 0;
        state.spPhrase = null;
        state.spEnd = 0u;
        AdvanceStarPower(ref state);
        for (int i = 0; i < notes.Count; i++)
        {
            Note note = notes[i];
            Note next = ((notes.Count > i + 1) ? notes[i + 1] : null);
            // Advancing stops at the last phrase, so notes after it fail the range check below and
            // stay unmarked.
            while (note.Tick >= state.spEnd && state.currentStarpowerIndex < state.spPhrases.Count - 1)
            {
                state.currentStarpowerIndex++;
                AdvanceStarPower(ref state);
            }
            if (note.Tick < state.spPhrase.Tick || note.Tick >= state.spEnd)
            {
                continue;
            }
            note.Flags |= Note.NoteFlags.STAR_POWER;
            // The last note inside a phrase is the one whose next note is at or past the end, or
            // that has no next note; all its chord members get STAR_POWER_END. Example: a phrase
            // at 1000 with length 500 ends at 1500, so of notes at 1200, 1440 and 1500 the note at
            // 1440 is the end.
            if (next == null || next.Tick >= state.spEnd)
            {
                Note.ChordEnumerator enumerator = note.Chord.Enumerate();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Flags |= Note.NoteFlags.STAR_POWER_END;
                }
            }
        }
    }

    /// <summary>
    /// Walks the NextNote chain from the given note and ORs the mask into the first note that
    /// shares a drum lane, returning true. Only the low eight bits of buttonMask are ORed in. The
    /// method returns false if no note shares a lane.
    /// </summary>
    private static bool TryMergeDisjointLane(ushort buttonMask, Note note)
    {
        int lanes = ToDrumLaneMask(buttonMask);
        for (Note current = note; current != null; current = current.NextNote)
        {
            if ((ToDrumLaneMask(current.ButtonMask) & lanes) != 0)
            {
                current.ButtonMask |= (byte)buttonMask;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The four toms (bits 0-3) are the drum lanes; the yellow, blue and green cymbals (bits 4-6)
    /// share the lanes of their toms, and the kicks share none.
    /// </summary>
    private static int ToDrumLaneMask(ushort buttonMask)
    {
        // Example: a yellow cymbal at 0x10 gives (0x10 >> 3) & 0xE = 0x2, the same lane as the tom
        // at bit 1.
        return (buttonMask & 0xF) | ((buttonMask >> 3) & 0xE);
    }

    internal static Note.LaneFlags ToLaneMask(ushort buttonMask)
    {
        // Folds bits 3 and up down by three onto bits 0 to 2 and keeps four bits. Example: 0x18
        // gives 0x3.
        return (Note.LaneFlags)(((buttonMask >> 3) | (buttonMask & 7)) & 0xF);
    }

    private static ushort GetGhlMask(NoteTechnique technique)
    {
        ushort mask = 0;
        // The mask is the OR of the fret buttons of every technique in the chord.
        foreach (NoteTechnique chordNote in technique.GetChordNotes())
        {
            mask |= (ushort)ToFretButton(chordNote.Fret);
        }
        return mask;
    }

    private static ushort GetFiveFretMask(NoteTechnique technique)
    {
        int buttons = technique.ButtonMask;
        // When bit 0x20 is set, the result is 64 alone and the other bits are dropped. Example:
        // 0x21 gives 64.
        if ((buttons & 0x20) != 0)
        {
            return 64;
        }
        return (ushort)buttons;
    }

    /// <summary>
    /// Each technique maps to a single pad. Any fret not listed gives None.
    /// </summary>
    private static Note.DrumPads GetDrumPad(NoteTechnique technique)
    {
        switch (technique.Fret)
        {
            case NoteTechnique.RawFret.DOUBLEKICK_ORANGE:
                return Note.DrumPads.DoubleKickOrange;
            case NoteTechnique.RawFret.KICK_ORANGE:
                return Note.DrumPads.KickOrange;
            case NoteTechnique.RawFret.TOM_RED:
                return Note.DrumPads.TomRed;
            case NoteTechnique.RawFret.TOM_YELLOW:
                return Note.DrumPads.TomYellow;
            case NoteTechnique.RawFret.TOM_BLUE:
                return Note.DrumPads.TomBlue;
            case NoteTechnique.RawFret.TOM_GREEN:
                return Note.DrumPads.TomGreen;
            case NoteTechnique.RawFret.CYM_YELLOW:
                return Note.DrumPads.CymbalYellow;
            case NoteTechnique.RawFret.CYM_BLUE:
                return Note.DrumPads.CymbalBlue;
            case NoteTechnique.RawFret.CYM_GREEN:
                return Note.DrumPads.CymbalGreen;
            case NoteTechnique.RawFret.FIVELANE_DRUM_GREEN:
                return Note.DrumPads.FiveLaneGreen;
            default:
                return Note.DrumPads.None;
        }
    }

    /// <summary>
    /// Re-checks each of the track's solo sections against the notes. Counting starts at the first
    /// SOLO_BEGIN note and ends at a SOLO_END note. A section whose count still matches its
    /// Priority is kept as it is. Otherwise it is rebuilt from the notes it actually spans.
    /// Sections lying wholly outside the notes, or with no SOLO_END note found in range, are left
    /// out.
    /// </summary>
    public static List<NoteTimingData> BuildSoloSections(Chart chart, List<Note> notes, Chart.Instrument2 instrument, Chart.Difficulty2 difficulty)
    {
        List<NoteTimingData> soloSections = chart.GetTrack(instrument, difficulty).SoloSections;
        bool isDrums = instrument == Chart.Instrument2.Drums || instrument == Chart.Instrument2.ProDrums;
        List<NoteTimingData> list = new List<NoteTimingData>();
        if (notes.Count == 0)
        {
            return list;
        }
        int searchStart = 0;
        uint firstTick = notes[0].Tick;
        Note lastNote = notes[notes.Count - 1];
        // The span ends at the last note's tick plus its Index. MarkExtendedSustains also reads
        // Index as a length in ticks.
        uint lastTick = lastNote.Tick + (uint)lastNote.Index;
        foreach (NoteTimingData solo in soloSections)
        {
            if (solo.Mask < firstTick || solo.Layer > lastTick)
            {
                continue;
            }
            int noteCount = 0;
            bool inSolo = false;
            Note soloStart = null;
            foreach (var (index, note) in ChartQueries.EnumerateRange(notes, solo.Layer, solo.Mask, searchStart))
            {
                if (note.IsSoloBegin && !inSolo)
                {
                    inSolo = true;
                    soloStart = note;
                }
                if (!inSolo)
                {
                    continue;
                }
                // searchStart only moves forward, so the next section's enumeration starts from a
                // note already inside a solo.
                searchStart = index;
                if (!note.IsSlave)
                {
                    noteCount++;
                }
                // On drums, a note in a multi-note chord that has a PreviousNote link does not end
                // the solo, so the solo ends on the chord member with no PreviousNote.
                if ((isDrums && note.ChordCount != 1 && note.PreviousNote != null) || !note.IsSoloEnd)
                {
                    continue;
                }
                if (noteCount != solo.Priority)
                {
                    NoteTimingData rebuilt = new NoteTimingData
                    {
                        StartTime = soloStart.Start,
                        EndTime = note.Start + note.Duration - soloStart.Start,
                        Priority = noteCount,
                        Layer = soloStart.Tick,
                        Variant = (int)((long)note.Tick + note.Index - (long)soloStart.Tick)
                    };
                    // Example: a solo starting at 960 and ending on a note at 1900 with Index 100
                    // gives Variant 1040 and Mask 2000.
                    rebuilt.Mask = rebuilt.Layer + (uint)rebuilt.Variant;
                    list.Add(rebuilt);
                }
                else
                {
                    list.Add(solo);
                }
                inSolo = false;
                break;
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the notes from startTick to endTick inclusive, tracking solo state from the start of
    /// the list. A slice that begins inside a solo marks its first in-solo note SOLO_BEGIN. A slice
    /// that ends inside one marks its last chord SOLO_END. These flags are written on the shared
    /// Note objects, so they stay on the source list too.
    /// </summary>
    public static List<Note> SliceSoloNotes(List<Note> notes, uint startTick, uint endTick)
    {
        List<Note> list = new List<Note>();
        bool inSolo = false;
        bool soloMarked = false;
        Note.ChordEnumerator enumerator;
        foreach (Note note in notes)
        {
            if (!inSolo && note.IsSoloBegin)
            {
                inSolo = true;
                soloMarked = false;
            }
            if (note.Tick > endTick)
            {
                break;
            }
            // The end check comes before the start check, so a solo that closes before the slice
            // does not carry into it.
            if (inSolo && note.IsSoloEnd)
            {
                inSolo = false;
            }
            if (note.Tick < startTick)
            {
                continue;
            }
            if (inSolo)
            {
                // Only the first in-slice note of an open solo gets a new SOLO_BEGIN. A note that
                // already carries one just counts as marked.
                if (!soloMarked && !note.IsSoloBegin)
                {
                    soloMarked = true;
                    enumerator = note.Chord.Enumerate();
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.Flags |= Note.NoteFlags.SOLO_BEGIN;
                    }
                }
                if (note.IsSoloBegin)
                {
                    soloMarked = true;
                }
            }
            list.Add(note);
        }
        if (list.Count > 0 && inSolo)
        {
            enumerator = list[list.Count - 1].Chord.Enumerate();
            while (enumerator.MoveNext())
            {
                enumerator.Current.Flags |= Note.NoteFlags.SOLO_END;
            }
        }
        return list;
    }

    /// <summary>
    /// Flags a sustained note and every later note that starts strictly inside its sustain. A later
    /// zero-length note at or before the sustain end, including one on the same tick, is flagged
    /// too. Example: a note at 1000 with Index 480 ends at 1480. A note at 1200 is flagged, a
    /// zero-length note at 1480 is flagged, and a note at 1480 with Index 120 is not.
    /// </summary>
    private static void MarkExtendedSustains(List<Note> notes)
    {
        for (int i = 0; i < notes.Count; i++)
        {
            Note note = notes[i];
            if (note.Duration == 0f)
            {
                continue;
            }
            uint endTick = (uint)(note.Tick + note.Index);
            for (int j = i + 1; j < notes.Count; j++)
            {
                Note other = notes[j];
                if (other.Tick > endTick)
                {
                    break;
                }
                if ((other.Tick > note.Tick && other.Tick < endTick) || (other.Index == 0 && other.Tick <= endTick))
                {
                    note.Flags |= Note.NoteFlags.EXTENDED_SUSTAIN;
                    other.Flags |= Note.NoteFlags.EXTENDED_SUSTAIN;
                }
            }
        }
    }

    /// <summary>
    /// Loads the phrase at the current index and sets its end to Tick + Length. An index past the
    /// last phrase leaves the state unchanged.
    /// </summary>
    private static void AdvanceStarPower(ref StarPowerState state)
    {
        if (state.currentStarpowerIndex > state.spPhrases.Count - 1)
        {
            return;
        }
        state.spPhrase = state.spPhrases[state.currentStarpowerIndex];
        state.spEnd = state.spPhrase.Tick + state.spPhrase.Length;
    }

    /// <summary>
    /// Holds the current phrase, its end tick and its index. It is passed by ref so
    /// AdvanceStarPower's updates reach ApplyStarPower.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct StarPowerState
    {
        public int currentStarpowerIndex;
        public List<SpecialEvent> spPhrases;
        public SpecialEvent spPhrase;
        public uint spEnd;
    }

    /// <summary>
    /// DrumTrills and DrumRolls stay null unless the player's instrument is drums.
    /// </summary>
    public struct InstrumentChart
    {
        public List<Note> Notes;
        public List<MergedNote> DrumTrills;
        public List<NetPlayerState> DrumRolls;
    }
}
