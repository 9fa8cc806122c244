/*
 * Runs a Unity menu where a player sets up MIDI drum input: choosing the input device, assigning
 * MIDI note numbers to each pad or cymbal element, setting the global and per-note velocity
 * thresholds and the overhit window, and running a timed velocity test. Navigation is a state
 * machine of boolean mode flags (inMainMenu, inElementMenu, inMidiMenu, inMidiEdit, plus
 * sub-modes). Each input override checks these flags in the same order, and each Initialize or
 * Show method fills menuStrings, rebuilds the base menu and sets the flags. While detectingNote or
 * testMode is set, Update polls MIDIInputManager each frame instead of handling normal menu input.
 * Mapping lists are edited in activeInputDeviceMappings and written back through
 * StorePlayerMapping when a note is learned or the player leaves the list.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using StrikeCore;

public class MIDISetupMenu : BaseMenu
{
    /// <summary>
    /// These labels serve both as menu text and as switch keys in EnterKeyMainMenu and values of
    /// lockedSetting, so renaming one changes which branch matches.
    /// </summary>
    const string INPUT_DEVICE_OPTION = "Input Device";
    const string MAPPINGS_OPTION = "Mappings";
    const string QUICK_SETUP_OPTION = "Quick Setup";
    const string THRESHOLD_OPTION = "Dynamics Threshold";
    const string TEST_OPTION = "Test Velocity";

    /// <summary>
    /// The GameSetting that increment and decrement change while a main-menu option is locked;
    /// UnlockSetting compares it by reference to tell whether the input device was being edited.
    /// </summary>
    StrikeCore.GameSetting editedSetting;

    /// <summary>
    /// The chosen entry becomes currentMapping, the key passed to GetPlayerMapping and
    /// StorePlayerMapping.
    /// </summary>
    string[] mappingStrings = new string[] { "Red Pad", "Yellow Pad", "Blue Pad", "Green Pad", "Kick Pad", "Yellow Cymbal", "Blue Cymbal", "Green Cymbal", "Start", "Select" };
    /// <summary>
    /// Quick setup walks this list in order through quickMapIndex; Start and Select are left out
    /// here and cleared to null instead.
    /// </summary>
    string[] quickmapStrings = new string[] { "Red Pad", "Yellow Pad", "Blue Pad", "Green Pad", "Kick Pad", "Yellow Cymbal", "Blue Cymbal", "Green Cymbal" };

    [SerializeField] Transform NoteDetectionPanel;
    [SerializeField] TextMeshProUGUI NoteDetectionInstructions;
    [SerializeField] TextMeshProUGUI DetectedNoteDisplay;
    [SerializeField] PlayerProfileMenu profileMenu;

    bool inMainMenu = true;
    string currentMapping = "";

    /// <summary>
    /// Set by the first confirm on Quick Setup while the warning panel is shown; a second confirm
    /// starts quick setup, back or secondary cancel dismisses it.
    /// </summary>
    bool quickSetupConfirmPending;
    bool quickMapMode;
    bool inElementMenu;
    bool inMidiMenu;
    bool inMidiEdit;
    bool detectingNote;
    /// <summary>
    /// Working copy of the mappings for currentMapping; null when the manager returns none and
    /// after leaving the list.
    /// </summary>
    List<MIDIInputManager.NoteMapping> activeInputDeviceMappings;
    int selectedMappingIndex;
    bool inHitDynamicsThreshold;
    /// <summary>
    /// Working velocity threshold, kept within 1 to 127 by IncrementHitThreshold.
    /// </summary>
    byte threshold;
    int quickMapIndex;
    bool testMode;
    byte shownVelocity;
    int shownSeconds;
    bool inOverHitThreshold;
    /// <summary>
    /// Overhit window in seconds, kept within 0 to 0.05 and shown in milliseconds.
    /// </summary>
    float overHitThreshold;
    string desiredNoteString;
    /// <summary>
    /// Seconds left, shared by the velocity test countdown and the note-detection timeout.
    /// </summary>
    float testDuration;
    /// <summary>
    /// Last distinct note seen during detection; reset to default whenever detection starts.
    /// </summary>
    MIDIInputManager.PendingHit previousHit;

    /// <summary>
    /// Builds one row per mapping, labelled with its note number, plus a final "Add New Mapping"
    /// row. With keepMappings true the in-memory list is reused, so edits not yet stored survive.
    /// Example: mappings for notes 38 and 40 give three rows, "Pad 38", "Pad 40", "Add New
    /// Mapping"; row 2 equals Length - 1, which HandleMidiMappingsSelection treats as add.
    /// </summary>
    void InitializeMidiMappingsMenu(bool keepMappings)
    {
        if (!keepMappings)
        {
            activeInputDeviceMappings = MIDIInputManager.Instance.GetPlayerMapping(player, currentMapping);
        }
        if (activeInputDeviceMappings != null)
        {
            var newMenuStrings = new string[activeInputDeviceMappings.Count + 1];
            for (int i = 0; i < activeInputDeviceMappings.Count; i++)
            {
                newMenuStrings[i] = LocalizationManager.Instance.GetLanguageText("Pad") + " " + activeInputDeviceMappings[i].NoteNumber.ToString();
            }
            newMenuStrings[newMenuStrings.Length - 1] = "Add New Mapping";
            menuStrings = newMenuStrings;
        }
        else
        {
            menuStrings = new string[] { "Add New Mapping" };
        }
        RebuildMenu();
        HandleOptionChange(0, true);
        inMidiMenu = true;
        inMainMenu = false;
        inMidiEdit = false;
        inElementMenu = false;
    }

    /// <summary>
    /// Dispatches on the first mode flag that is set, in the order main, element, list, edit.
    /// </summary>
    public override void OnConfirm()
    {
        if (inMainMenu)
        {
            EnterKeyMainMenu();
            return;
        }
        if (inElementMenu)
        {
            SelectElement();
            return;
        }
        if (inMidiMenu)
        {
            HandleMidiMappingsSelection();
            return;
        }
        if (inMidiEdit)
        {
            EnterKeyMidiMappings();
            return;
        }
    }

    void InitializeMainMenuAlternate()
    {
        if ((int)player.Entity.InputDevice != -1)
        {
            string[] options = new string[7];
            options[0] = "";
            options[6] = "Game Icons/";
            options[2] = "SETLIST LENGTH";
            options[8] = "MSAA Level";
            menuStrings = options;
        }
        else
        {
            string[] options = new string[0];
            options[1] = "Reset Score Box Placement";
            menuStrings = options;
        }
        RebuildMenu();
        inMainMenu = false;
        inElementMenu = true;
        inMidiEdit = false;
        inMidiMenu = true;
        HandleOptionChange(1, true);
    }

    /// <summary>
    /// Shows the locked device value wrapped in angle brackets. If the value is -1 or the label
    /// lacks the in-use prefix, the main menu is rebuilt, which switches between the one-option and
    /// five-option layouts.
    /// </summary>
    void UpdateInputDeviceText()
    {
        string deviceText = "<";
        if (lockedSetting == INPUT_DEVICE_OPTION)
        {
            // -1 means no device; LockSelectedSetting caps the range at -1 when no devices are
            // counted.
            if (editedSetting.CurrentValue == -1)
            {
                deviceText += LocalizationManager.Instance.GetLanguageText("None");
                InitializeMainMenu();
            }
            else
            {
                string controllerName = MIDIInputManager.Instance.GetDeviceLabel(player, player.Entity.InputDevice.CurrentValue);
                deviceText += controllerName;
                if (!controllerName.Contains(MIDIInputManager.Instance.GetInUsePrefix()))
                {
                    InitializeMainMenu();
                }
            }
        }
        textObjects[currentlySelectedSetting].text = deviceText + ">";
    }

    /// <summary>
    /// With nothing locked, confirm acts on the selected option; with a setting locked, confirm
    /// unlocks it.
    /// </summary>
    void EnterKeyMainMenu()
    {
        if (lockedSetting == null)
        {
            switch (selectedOption)
            {
                case MAPPINGS_OPTION:
                    InitializeElementMenu();
                    break;
                // Quick setup needs two confirms: the first only shows the warning, the second
                // starts at element 0 and clears the Start and Select mappings by storing null.
                case QUICK_SETUP_OPTION:
                    if (!quickSetupConfirmPending)
                    {
                        quickSetupConfirmPending = true;
                        NoteDetectionPanel.gameObject.SetActive(true);
                        NoteDetectionInstructions.text = LocalizationManager.Instance.GetLanguageText("This will reset your MIDI mappings.");
                        DetectedNoteDisplay.text = LocalizationManager.Instance.GetLanguageText("Press <color=\"green\">Green</color> to continue.") + " " + LocalizationManager.Instance.GetLanguageText("Press <color=\"red\">Red</color> to go back.");
                        break;
                    }
                    quickMapIndex = 0;
                    quickMapMode = true;
                    quickSetupConfirmPending = false;
                    SetNoteDetection(quickmapStrings[quickMapIndex], true);

                    MIDIInputManager.Instance.StorePlayerMapping(player, "Start", null);
                    MIDIInputManager.Instance.StorePlayerMapping(player, "Select", null);
                    break;
                case THRESHOLD_OPTION:
                    // The first confirm locks the threshold and copies the setting into the
                    // working byte; IncrementHitThreshold(0) only draws the current value.
                    if (!inHitDynamicsThreshold)
                    {
                        inHitDynamicsThreshold = true;
                        threshold = (byte)player.Entity.HitDynamicsThreshold.CurrentValue;
                        lockedSetting = THRESHOLD_OPTION;
                        editedSetting = player.Entity.HitDynamicsThreshold;
                        IncrementHitThreshold(0);
                        break;
                    }
                    UnlockSetting();
                    break;
                case TEST_OPTION:
                    // Setting testMode makes Update route every frame to UpdateNoteDetection until
                    // the countdown ends.
                    testMode = true;
                    StartVelocityTest();
                    break;
                default:
                    // Any option not named above, which here is the input device, is locked for
                    // editing.
                    LockSelectedSetting();
                    break;
            }
            return;
        }
        UnlockSetting();
    }

    void SelectElement()
    {
        currentMapping = selectedOption;
        InitializeMidiMappingsMenu(false);
    }

    /// <summary>
    /// Unlocks first if a setting is locked. From the main menu it closes with Commit(false);
    /// OnSecondaryCancel closes with Commit(true) instead.
    /// </summary>
    public override void OnBack()
    {
        if (lockedSetting != null)
        {
            UnlockSetting();
            return;
        }
        if (inMainMenu)
        {
            if (quickSetupConfirmPending)
            {
                SetNoteDetection(null, false);
                quickSetupConfirmPending = false;
                return;
            }
            CloseMenu();
            return;
        }
        if (inElementMenu)
        {
            InitializeMainMenu();
            return;
        }
        if (inMidiMenu)
        {
            // Back and secondary cancel both store the list through StorePlayerMapping, and the
            // working list is dropped afterwards.
            MIDIInputManager.Instance.StorePlayerMapping(player, currentMapping, activeInputDeviceMappings);
            currentMapping = null;
            activeInputDeviceMappings = null;
            InitializeElementMenu();
            return;
        }
        if (inMidiEdit)
        {
            if (inHitDynamicsThreshold)
            {
                DoneWithMidiMappingModification();
                return;
            }
            if (inOverHitThreshold)
            {
                CompleteMappingAdjust();
                return;
            }
            // keepMappings is true, so velocity, overhit and removal edits to the working list are
            // kept until the list is left and stored. Secondary cancel passes false and reloads
            // from the manager.
            InitializeMidiMappingsMenu(true);
            return;
        }
    }

    /// <summary>
    /// The player must be set before InitializeMainMenu, because the option list depends on that
    /// player's input device.
    /// </summary>
    public void Open(PlayerSlot slot)
    {
        SetPlayer(slot);
        InitializeMainMenu();
        base.OnEnable();
    }

    /// <summary>
    /// Writes the overhit value back and redraws the edit menu with the selection reset to the
    /// first row; CompleteMappingAdjust keeps the selection instead.
    /// </summary>
    void StoreOverHitThreshold()
    {
        inOverHitThreshold = false;
        activeInputDeviceMappings[selectedMappingIndex].OverHitThreshold = overHitThreshold;
        ShowNoteEditMenu(true);
    }

    /// <summary>
    /// Moves to the next quick-setup element. After the last of the eight elements, quickMapMode is
    /// cleared; the detection panel has already been hidden by the caller, so setup simply ends.
    /// </summary>
    void HandleNextMapping()
    {
        quickMapIndex++;
        if (quickMapIndex < quickmapStrings.Length)
        {
            SetNoteDetection(quickmapStrings[quickMapIndex], true);
            return;
        }
        quickMapMode = false;
    }

    void InitializeMainMenu()
    {
        // With no device (-1) only the Input Device option is offered, so mapping, threshold and
        // test options cannot be reached.
        if ((int)player.Entity.InputDevice != -1)
        {
            menuStrings = new string[] {
            INPUT_DEVICE_OPTION, QUICK_SETUP_OPTION, MAPPINGS_OPTION,
            THRESHOLD_OPTION, TEST_OPTION
            };
        }
        else
        {
            menuStrings = new string[] { INPUT_DEVICE_OPTION };
        }
        RebuildMenu();
        inMainMenu = true;
        inElementMenu = false;
        inMidiEdit = false;
        inMidiMenu = false;
        HandleOptionChange(0, true);
    }

    /// <summary>
    /// In the main menu with the threshold locked, the working byte and the GameSetting are stepped
    /// together. In the edit menu it adds 1 to velocity or 5 ms to overhit; otherwise it moves the
    /// selection.
    /// </summary>
    public override void OnIncrement()
    {
        if (inMainMenu)
        {
            if (lockedSetting == null)
            {
                base.OnIncrement();
                return;
            }
            if (inHitDynamicsThreshold)
            {
                IncrementHitThreshold(1);
                editedSetting.Increment();
                return;
            }
            editedSetting.Increment();
            UpdateInputDeviceText();
            return;
        }
        if (inElementMenu)
        {
            base.OnIncrement();
            return;
        }
        if (inMidiMenu)
        {
            base.OnIncrement();
            return;
        }
        if (inMidiEdit)
        {
            if (inHitDynamicsThreshold)
            {
                IncrementHitThreshold(1);
                return;
            }
            if (inOverHitThreshold)
            {
                IncrementHitDuration(0.005f);
                return;
            }
            base.OnIncrement();
            return;
        }
    }

    /// <summary>
    /// Same as CloseMenu except Settings.Commit receives true; both hand control back to
    /// profileMenu.
    /// </summary>
    void CloseMenuCommitted()
    {
        base.enabled = false;
        profileMenu.enabled = true;
        StrikeCore.Settings.Commit(true);
    }

    /// <summary>
    /// Adds change and reverts if the result leaves 0 to 0.05 seconds. Example: 0.020 + 0.005 =
    /// 0.025, shown as 25. The noparse tags stop TextMeshPro from reading the angle brackets as
    /// markup.
    /// </summary>
    void IncrementHitDuration(float change)
    {
        string rawNumbers = "<noparse><";
        float previousValue = overHitThreshold;
        overHitThreshold += change;
        if (overHitThreshold > 0.05f || overHitThreshold < 0f)
        {
            overHitThreshold = previousValue;
        }
        rawNumbers += Mathf.RoundToInt(overHitThreshold * 1000f).ToString();
        textObjects[currentlySelectedSetting].text = rawNumbers + "></noparse>";
    }

    /// <summary>
    /// Three rows: a prompt, the velocity at index 1 and the countdown at index 2, both updated by
    /// UpdateNoteDetection. The player's input is disabled in MIDIInputManager until the test ends.
    /// </summary>
    void StartVelocityTest()
    {
        menuStrings = new string[] {LocalizationManager.Instance.GetLanguageText("Hit any pad"),
            LocalizationManager.Instance.GetLanguageText("Velocity") + ": ",
            "(10)"};
        RebuildMenu();
        RefreshMenuText();
        testMode = true;
        testDuration = 10f;
        shownSeconds = 10;
        MIDIInputManager.Instance.SetPlayerEnabled(player, false);
    }

    /// <summary>
    /// Row order matters: EnterKeyMidiMappings acts on index 1 (velocity), 2 (overhit) and 3
    /// (remove); row 0 has no action. Overhit is stored in seconds and multiplied by 1000 for
    /// display. With a null list, menuStrings is left as it was.
    /// </summary>
    void ShowNoteEditMenu(bool resetSelection = true)
    {
        if (activeInputDeviceMappings != null)
        {
            menuStrings = new string[] { LocalizationManager.Instance.GetLanguageText("Note Number: ") + activeInputDeviceMappings[selectedMappingIndex].NoteNumber.ToString(),
            LocalizationManager.Instance.GetLanguageText("Velocity Threshold") + ": " + activeInputDeviceMappings[selectedMappingIndex].Velocity.ToString(),
            LocalizationManager.Instance.GetLanguageText("OverHit Threshold") + ": " + (activeInputDeviceMappings[selectedMappingIndex].OverHitThreshold * 1000f).ToString() + " ms",
            "Remove Mapping"
            };
        }
        RebuildMenu();
        if (resetSelection)
        {
            HandleOptionChange(0, true);
        }
        else
        {
            RefreshMenuText();
        }
        inMidiEdit = true;
        inMidiMenu = false;
        inMainMenu = false;
        inElementMenu = false;
    }

    /// <summary>
    /// Byte arithmetic wraps, so the range check catches both ends. Example: 1 plus -1 gives 0,
    /// which is below 1 and reverts; 127 plus 1 gives 128, which is above 127 and reverts.
    /// </summary>
    void IncrementHitThreshold(int change)
    {
        string rawNumbers = "<noparse><";
        byte originalValue = threshold;
        threshold = (byte)(threshold + change);
        if (threshold > 127 || threshold < 1)
        {
            threshold = originalValue;
        }
        rawNumbers += threshold.ToString();
        textObjects[currentlySelectedSetting].text = rawNumbers + "></noparse>";
    }

    public override void OnSecondaryCancel()
    {
        if (lockedSetting != null)
        {
            UnlockSetting();
            return;
        }
        if (inMainMenu)
        {
            if (quickSetupConfirmPending)
            {
                SetNoteDetection(null, false);
                quickSetupConfirmPending = false;
                return;
            }
            CloseMenuCommitted();
            return;
        }
        if (inElementMenu)
        {
            InitializeMainMenu();
            return;
        }
        if (inMidiMenu)
        {
            // Stores the working list before dropping it, like OnBack does here.
            MIDIInputManager.Instance.StorePlayerMapping(player, currentMapping, activeInputDeviceMappings);
            currentMapping = null;
            activeInputDeviceMappings = null;
            InitializeElementMenu();
            return;
        }
        if (inMidiEdit)
        {
            if (inHitDynamicsThreshold)
            {
                DoneWithMidiMappingModification();
                return;
            }
            if (inOverHitThreshold)
            {
                StoreOverHitThreshold();
                return;
            }
            // Passes false, so the list is reloaded from the manager and in-memory edits not yet
            // stored are dropped.
            InitializeMidiMappingsMenu(false);
            return;
        }
    }

    /// <summary>
    /// Each adjustable row uses two confirms: the first copies the stored value into the working
    /// field and starts editing, the second writes it back.
    /// </summary>
    void EnterKeyMidiMappings()
    {
        if (selectedMenuOption == 1)
        {
            if (!inHitDynamicsThreshold)
            {
                inHitDynamicsThreshold = true;
                threshold = activeInputDeviceMappings[selectedMappingIndex].Velocity;
                IncrementHitThreshold(0);
                return;
            }
            DoneWithMidiMappingModification();
            return;
        }
        if (selectedMenuOption == 2)
        {
            if (!inOverHitThreshold)
            {
                inOverHitThreshold = true;
                overHitThreshold = activeInputDeviceMappings[selectedMappingIndex].OverHitThreshold;
                IncrementHitDuration(0f);
                return;
            }
            CompleteMappingAdjust();
            return;
        }
        if (selectedMenuOption == 3)
        {
            RemoveSelectedMapping();
        }
    }

    /// <summary>
    /// RefreshMenuText restores the option labels in place of the bracketed value. Only when the
    /// edited setting is the input device itself is the device assigned to the player.
    /// </summary>
    void UnlockSetting()
    {
        RefreshMenuText();
        if ((object)player.Entity.InputDevice == (object)editedSetting)
        {
            MIDIInputManager.Instance.AssignDevice(player, editedSetting.CurrentValue);
        }
        editedSetting = null;
        lockedSetting = null;
        inHitDynamicsThreshold = false;
    }

    void InitializeElementMenu()
    {
        // The element menu uses the mappingStrings array itself as its rows.
        menuStrings = mappingStrings;
        RebuildMenu();
        inMainMenu = false;
        inElementMenu = true;
        inMidiMenu = false;
        inMidiEdit = false;
        HandleOptionChange(0, true);
    }

    /// <summary>
    /// After removal, OnBack from the edit menu normally reopens the list with the in-memory list,
    /// so the removal is stored when the list is left.
    /// </summary>
    void RemoveSelectedMapping()
    {
        activeInputDeviceMappings.RemoveAt(selectedMappingIndex);
        OnBack();
    }

    /// <summary>
    /// Writes the working threshold into the selected mapping and redraws the edit menu, keeping
    /// the cursor on the current row.
    /// </summary>
    void DoneWithMidiMappingModification()
    {
        inHitDynamicsThreshold = false;
        activeInputDeviceMappings[selectedMappingIndex].Velocity = threshold;
        ShowNoteEditMenu(false);
    }

    /// <summary>
    /// Rows are in list order, so any row but the last indexes activeInputDeviceMappings directly;
    /// the last row starts learning a new note for currentMapping.
    /// </summary>
    void HandleMidiMappingsSelection()
    {
        if (selectedMenuOption != menuStrings.Length - 1)
        {
            selectedMappingIndex = selectedMenuOption;
            ShowNoteEditMenu(true);
            return;
        }
        SetNoteDetection(currentMapping, true);
    }

    /// <summary>
    /// Mirrors OnIncrement with -1 and -5 ms steps; plain navigation goes through
    /// base.OnDecrementRepeat.
    /// </summary>
    public override void OnDecrement()
    {
        if (inMainMenu)
        {
            if (lockedSetting == null)
            {
                base.OnDecrementRepeat();
                return;
            }
            if (inHitDynamicsThreshold)
            {
                IncrementHitThreshold(-1);
                editedSetting.Decrement();
                return;
            }
            editedSetting.Decrement();
            UpdateInputDeviceText();
            return;
        }
        if (inElementMenu)
        {
            base.OnDecrementRepeat();
            return;
        }
        if (inMidiMenu)
        {
            base.OnDecrementRepeat();
            return;
        }
        if (inMidiEdit)
        {
            if (inHitDynamicsThreshold)
            {
                IncrementHitThreshold(-1);
                return;
            }
            if (inOverHitThreshold)
            {
                IncrementHitDuration(-0.005f);
                return;
            }
            base.OnDecrementRepeat();
            return;
        }
    }

    /// <summary>
    /// Same behaviour as OnDecrement, for held input.
    /// </summary>
    public override void OnDecrementRepeat()
    {
        if (inMainMenu)
        {
            if (lockedSetting == null)
            {
                base.OnDecrementRepeat();
                return;
            }
            if (inHitDynamicsThreshold)
            {
                IncrementHitThreshold(-1);
                editedSetting.Decrement();
                return;
            }
            editedSetting.Decrement();
            UpdateInputDeviceText();
            return;
        }
        if (inElementMenu)
        {
            base.OnDecrementRepeat();
            return;
        }
        if (inMidiMenu)
        {
            base.OnDecrementRepeat();
            return;
        }
        if (inMidiEdit)
        {
            if (inHitDynamicsThreshold)
            {
                IncrementHitThreshold(-1);
                return;
            }
            if (inOverHitThreshold)
            {
                IncrementHitDuration(-0.005f);
                return;
            }
            base.OnDecrementRepeat();
            return;
        }
    }

    /// <summary>
    /// The device range comes from CountDevices. Example: 3 devices give MaxValue 2, so values 0 to
    /// 2; 0 devices give MaxValue -1.
    /// </summary>
    void LockSelectedSetting()
    {
        if (selectedOption == INPUT_DEVICE_OPTION)
        {
            editedSetting = player.Entity.InputDevice;
            int controllerCount = MIDIInputManager.Instance.CountDevices();
            if (controllerCount == 0)
            {
                editedSetting.MaxValue = -1;
            }
            else
            {
                editedSetting.MaxValue = controllerCount - 1;
            }
        }
        lockedSetting = selectedOption;
        UpdateInputDeviceText();
    }

    /// <summary>
    /// Writes the overhit value back and keeps the current selection when redrawing.
    /// </summary>
    void CompleteMappingAdjust()
    {
        inOverHitThreshold = false;
        activeInputDeviceMappings[selectedMappingIndex].OverHitThreshold = overHitThreshold;
        ShowNoteEditMenu(false);
    }

    /// <summary>
    /// Runs each frame while detecting or testing. A Velocity of 0 is treated as no input. In test
    /// mode the velocity row is redrawn only when the value changes. In detection, a new note
    /// number is remembered and restarts the 5-second window, and the same number reported again is
    /// accepted.
    /// </summary>
    void UpdateNoteDetection()
    {
        if (testDuration > 0f)
        {
            MIDIInputManager.PendingHit hit = MIDIInputManager.Instance.GetLastMIDIInput(player);
            if (hit.Velocity != 0)
            {
                if (testMode)
                {
                    byte velocity = hit.Velocity;
                    if (velocity != shownVelocity)
                    {
                        menuStrings[1] = LocalizationManager.Instance.GetLanguageText("Velocity") + ": " + velocity.ToString();
                        shownVelocity = velocity;
                        RefreshMenuText();
                    }
                }
                else if (previousHit.NoteNumber != hit.NoteNumber)
                {
                    previousHit = hit;
                    testDuration = 5f;
                    ShowDetectedNote(hit.NoteNumber);
                }
                else
                {
                    SetNoteDetection(null, false);
                    // Quick setup always starts a fresh list, so each element's stored mapping is
                    // replaced by the single learned note. Otherwise the note is appended, with a
                    // default velocity threshold of 10.
                    if (quickMapMode || activeInputDeviceMappings == null)
                    {
                        activeInputDeviceMappings = new List<MIDIInputManager.NoteMapping>();
                    }
                    MIDIInputManager.NoteMapping mapping = new MIDIInputManager.NoteMapping
                    {
                        NoteNumber = hit.NoteNumber,
                        Velocity = 10
                    };
                    activeInputDeviceMappings.Add(mapping);
                    MIDIInputManager.Instance.StorePlayerMapping(player, (quickMapMode ? quickmapStrings[quickMapIndex] : currentMapping), activeInputDeviceMappings);
                    if (quickMapMode)
                    {
                        HandleNextMapping();
                    }
                    else
                    {
                        // Reopens the list with the kept mappings, then selects the new last entry
                        // and opens its edit menu.
                        InitializeMidiMappingsMenu(true);
                        selectedMappingIndex = activeInputDeviceMappings.Count - 1;
                        ShowNoteEditMenu(true);
                    }
                }
            }
            // Time is subtracted even on a frame that just reset the window to 5.
            testDuration -= Time.deltaTime;
            if (testMode)
            {
                // Counts the label down once per whole second. With testDuration starting at 10
                // and shownSeconds at 10, the label changes to "(9)" when testDuration
                // falls to 9 or below.
                if (testDuration <= shownSeconds - 1)
                {
                    shownSeconds--;
                    menuStrings[2] = "(" + shownSeconds.ToString() + ")";
                    RefreshMenuText();
                    return;
                }
            }
            else
            {
                // Shows the prompt with whole seconds left, truncated: 4.7 displays as (4).
                NoteDetectionInstructions.text = desiredNoteString + " (" + ((int)testDuration).ToString() + ")";
                return;
            }
        }
        else
        {
            // On timeout the test returns to the main menu and re-enables the player's input.
            if (testMode)
            {
                testMode = false;
                InitializeMainMenu();
                MIDIInputManager.Instance.SetPlayerEnabled(player, true);
                return;
            }
            // A detection timeout closes the panel. In quick setup the element is stored with no
            // mapping and setup moves on; otherwise the player stays on the list.
            SetNoteDetection(null, false);
            if (quickMapMode)
            {
                MIDIInputManager.Instance.StorePlayerMapping(player, quickmapStrings[quickMapIndex], null);
                HandleNextMapping();
            }
        }
    }

    void AdjustOverHitDisplay(float change)
    {
        string rawNumbers = "Audio Backend";
        float previousValue = overHitThreshold;
        overHitThreshold += change;
        if (overHitThreshold > 78f || overHitThreshold < 442f)
        {
            overHitThreshold = previousValue;
        }
        rawNumbers += Mathf.RoundToInt(overHitThreshold * 1816f).ToString();
        textObjects[currentlySelectedSetting].text = rawNumbers + "OK";
    }

    /// <summary>
    /// Showing the panel disables the player's normal MIDI input and hiding it enables that input
    /// again. The "{}" placeholder is replaced after localization, so translated text keeps its
    /// position.
    /// </summary>
    void SetNoteDetection(string elementName, bool active)
    {
        NoteDetectionPanel.gameObject.SetActive(active);
        detectingNote = active;
        MIDIInputManager.Instance.SetPlayerEnabled(player, !active);
        if (active)
        {
            desiredNoteString = LocalizationManager.Instance.GetLanguageText("Hit the pad you want to assign to {} twice.");
            desiredNoteString = desiredNoteString.Replace("{}", elementName);
            NoteDetectionInstructions.text = desiredNoteString;
            DetectedNoteDisplay.text = "";
            previousHit = default(MIDIInputManager.PendingHit);
            testDuration = 5f;
        }
    }

    /// <summary>
    /// Leaves without committing; Settings.Commit receives false.
    /// </summary>
    void CloseMenu()
    {
        base.enabled = false;
        profileMenu.enabled = true;
        StrikeCore.Settings.Commit(false);
    }

    void ShowDetectedNote(byte noteNumber)
    {
        DetectedNoteDisplay.text = LocalizationManager.Instance.GetLanguageText("Detected MIDI Note") + ": " + noteNumber.ToString();
    }

    /// <summary>
    /// Both update paths divert to UpdateNoteDetection while detecting or testing, which suspends
    /// normal menu navigation.
    /// </summary>
    protected override void UpdateMenuInput()
    {
        if (detectingNote || testMode)
        {
            UpdateNoteDetection();
            return;
        }
        base.Update();
    }

    protected override void Update()
    {
        if (detectingNote || testMode)
        {
            UpdateNoteDetection();
            return;
        }
        base.Update();
    }
}
