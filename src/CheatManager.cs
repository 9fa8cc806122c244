/*
 * Watches each local player's button presses for registered cheat sequences and calls a handler
 * when a sequence is entered in full. Entries live in a list whose positions act as handles.
 * AddCheat or RegisterCheat fills the first empty slot or appends, the removal methods stop the
 * entry's coroutines and empty its slot, and the setters flip its Enabled flag. Each frame, Update
 * starts a coroutine for any entry whose first button was just pressed, and that coroutine follows
 * the rest of the sequence frame by frame, clearing the entry's Running flag when it ends. Through
 * the static Instance, one object is kept across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheatManager : MonoBehaviour {
    /// <summary>
    /// Receives the SlotIndex of the player who completed the sequence.
    /// </summary>
    public delegate void CheatActivatedHandler(int slotIndex);

    private class CheatEntry {
        public string Name;

        public CheatActivatedHandler OnActivated;

        /// <summary>
        /// Ids passed to the player's GetButtonDown, one per step, in the order they must be
        /// pressed.
        /// </summary>
        public int[] Sequence;

        public bool Enabled;

        /// <summary>
        /// Null lets any player slot trigger the entry; otherwise only the slot with the same
        /// SlotIndex can.
        /// </summary>
        public PlayerSlot Player;

        /// <summary>
        /// Set while an attempt is in progress; as it belongs to the entry, not the player, only
        /// one player at a time can be partway through a given entry.
        /// </summary>
        public bool Running;

        /// <summary>
        /// Handles are nulled, never removed, so each coroutine's coIndex keeps pointing at its own
        /// handle.
        /// </summary>
        public List<Coroutine> Coroutines = new List<Coroutine>();

        public int Index;

        /// <summary>
        /// Called by the coroutine as it ends, so the removal methods skip its handle and Update
        /// may start a new attempt.
        /// </summary>
        public void ReleaseCoroutine(int coIndex) {
            Coroutines[coIndex] = null;
            Running = false;
        }
    }

    public static CheatManager Instance;

    [SerializeField]
    private List<CheatEntry> cheats;

    /// <summary>
    /// Example: with slots {A, null, C} the new entry goes to position 1 and 1 is returned; with no
    /// empty slot it is appended at Count. RegisterCheat does the same.
    /// </summary>
    public int AddCheat(string name, int[] sequence, CheatActivatedHandler onActivated, PlayerSlot player = null, bool enabled = true) {
        int index = cheats.IndexOf(null);
        CheatEntry entry = new CheatEntry {
            Name = name,
            OnActivated = onActivated,
            Sequence = sequence,
            Enabled = enabled,
            Player = player
        };
        if (index == -1) {
            index = cheats.Count;
            entry.Index = index;
            cheats.Add(entry);
        } else {
            entry.Index = index;
            cheats[index] = entry;
        }
        return index;
    }

    public int RegisterCheat(string name, int[] sequence, CheatActivatedHandler onActivated, PlayerSlot player = null, bool enabled = true) {
        int index = cheats.IndexOf(null);
        CheatEntry entry = new CheatEntry {
            Name = name,
            OnActivated = onActivated,
            Sequence = sequence,
            Enabled = enabled,
            Player = player
        };
        if (index == -1) {
            index = cheats.Count;
            entry.Index = index;
            cheats.Add(entry);
        } else {
            entry.Index = index;
            cheats[index] = entry;
        }
        return index;
    }

    /// <summary>
    /// Stops every coroutine still recorded for the entry before removing it, so no pending run can
    /// call its handler afterwards. The slot is emptied, not removed, so the other handles keep
    /// their positions and AddCheat reuses it.
    /// </summary>
    public void RemoveCheat(int index) {
        // A missing or already emptied slot makes the call do nothing, so removing twice is
        // harmless. The removal methods below repeat this body.
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    public void RemoveCheatAt(int index) {
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    public void DeleteCheat(int index) {
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    public void ReleaseCheat(int index) {
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    public void UnregisterCheat(int index) {
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    public void EraseCheat(int index) {
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    /// <summary>
    /// Only new attempts are affected: Update checks Enabled before starting one, but a running
    /// coroutine never checks it. The other setters below do the same.
    /// </summary>
    public void SetCheatFlag(int index, bool enabled) {
        cheats[index].Enabled = enabled;
    }

    public void SetCheatActive(int index, bool enabled) {
        cheats[index].Enabled = enabled;
    }

    public void DropCheat(int index) {
        if (cheats != null && index <= cheats.Count - 1 && cheats[index] != null) {
            for (int i = 0; i < cheats[index].Coroutines.Count; i++) {
                if (cheats[index].Coroutines[i] != null) {
                    StopCoroutine(cheats[index].Coroutines[i]);
                }
            }
            cheats[index] = null;
        }
    }

    public void SetCheatEnabledState(int index, bool enabled) {
        cheats[index].Enabled = enabled;
    }

    public void SetCheatEnabled(int index, bool enabled) {
        cheats[index].Enabled = enabled;
    }

    /// <summary>
    /// A second instance destroys only its component and returns before touching Instance or the
    /// list. The list is then created empty, so entries come only from runtime calls.
    /// </summary>
    private void Awake() {
        if (Instance != null) {
            Object.Destroy(this);
            return;
        }
        cheats = new List<CheatEntry>();
        Instance = this;
        Object.DontDestroyOnLoad(this);
    }

    private void Update() {
        // A slot is watched only when IsRemoteControlled is set and its Entity, if any, is not a
        // remote player.
        foreach (PlayerSlot slot in GlobalVariables.Instance.Players) {
            if (!slot.IsRemoteControlled) {
                continue;
            }
            if (slot.Entity != null && slot.Entity.isRemotePlayer) {
                continue;
            }
            foreach (CheatEntry cheat in cheats) {
                // Skips, in order: an empty slot, another player's entry, a disabled entry, an
                // attempt already running, or the first step's button not pressed this frame.
                if (cheat == null || (cheat.Player != null && slot.SlotIndex != cheat.Player.SlotIndex) || !cheat.Enabled || cheat.Running || !slot.RewiredPlayer.GetButtonDown(cheat.Sequence[0])) {
                    continue;
                }
                cheat.Running = true;
                // The handle's position is read before Add and passed as coIndex so the routine
                // can null its own handle.
                int count = cheat.Coroutines.Count;
                cheat.Coroutines.Add(StartCoroutine(CheatSequenceRoutine(slot, cheat, count)));
            }
        }
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield at once, in the frame of the first press, so
    /// step 0 matches immediately. Example with Sequence {3, 5}: the frame pressing 3 moves step to
    /// 1; a later frame pressing 5 makes step 2, equal to Length, and the handler fires. Pressing
    /// any other button first ends the attempt without firing, and frames with no press just wait.
    /// </summary>
    private IEnumerator CheatSequenceRoutine(PlayerSlot player, CheatEntry cheat, int coIndex) {
        int step = 0;
        while (true) {
            if (player.RewiredPlayer.GetButtonDown(cheat.Sequence[step])) {
                step++;
                if (step == cheat.Sequence.Length) {
                    // The handler runs before ReleaseCoroutine, so Running is still true during
                    // the call.
                    cheat.OnActivated(player.SlotIndex);
                    cheat.ReleaseCoroutine(coIndex);
                    break;
                }
            } else if (player.RewiredPlayer.GetAnyButtonDown()) {
                cheat.ReleaseCoroutine(coIndex);
                break;
            }
            yield return null;
        }
    }
}
