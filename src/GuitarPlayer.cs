/*
 * Turns Rewired button presses into a ushort bitmask of held buttons and decides whether such a
 * mask matches a note. Every Poll method returns early when input is disabled or the player is
 * remote, builds heldButtons from a fixed set of Rewired actions (sometimes with a fallback
 * open-note bit), then passes control to base.PollInputButtons. The five Can* predicates take the
 * note's ChordMask when it is disjoint, otherwise its ButtonMask, accept an exact match at once,
 * then branch on chord type and anchoringEnabled. The chord branches get their thresholds from the
 * small static mask helpers. The Raise* overrides run the base state event before notifying
 * Clock.NoteDispatcher.
 */
using Rewired;

public sealed class GuitarPlayer : BaseGuitarPlayer
{
	/// <summary>
	/// Single-bit button flags; the poll code ORs these same values into heldButtons, and 64 equals
	/// NeutralState.
	/// </summary>
	public const ushort FlagBit1 = 1;

	public const ushort FlagBit2 = 2;

	public const ushort FlagBit4 = 4;

	public const ushort FlagBit8 = 8;

	public const ushort FlagBit16 = 16;

	public const ushort FlagBit64 = 64;

	/// <summary>
	/// Tests bits in the order 64, 1, 2, 4, 8, 16 and returns the first one set, so 64 wins over
	/// any other bit: mask 6 gives 2, mask 65 gives 64, and a mask with none of these bits gives 0.
	/// </summary>
	private static int GetLowestButton(int mask)
	{
		if ((mask & 64) != 0)
		{
			return 64;
		}
		if ((mask & 1) != 0)
		{
			return 1;
		}
		if ((mask & 2) != 0)
		{
			return 2;
		}
		if ((mask & 4) != 0)
		{
			return 4;
		}
		if ((mask & 8) != 0)
		{
			return 8;
		}
		if ((mask & 16) != 0)
		{
			return 16;
		}
		return 0;
	}

	/// <summary>
	/// Bit 64, which PollInputButtons sets only when no other button is held; the Can* predicates
	/// treat it as a separate state that a non-neutral note must not match.
	/// </summary>
	public override ushort NeutralState
	{
		get
		{
			return 64;
		}
	}

	/// <summary>
	/// On an early return heldButtons keeps whatever the previous poll left in it.
	/// </summary>
	protected override void PollInputButtons()
	{
		if (!inputEnabled)
		{
			return;
		}
		if (playerSettings.profile.isRemotePlayer)
		{
			return;
		}
		// Cleared first, so a button released since the last poll drops out of the mask.
		heldButtons = 0;
		// Rewired actions 0 to 4 map to bits 1, 2, 4, 8 and 16.
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 1;
		}
		if (playerSettings.rewiredPlayer.GetButton(1))
		{
			heldButtons |= 2;
		}
		if (playerSettings.rewiredPlayer.GetButton(2))
		{
			heldButtons |= 4;
		}
		if (playerSettings.rewiredPlayer.GetButton(3))
		{
			heldButtons |= 8;
		}
		if (playerSettings.rewiredPlayer.GetButton(4))
		{
			heldButtons |= 16;
		}
		// Action 8 only counts when nothing else is held: with actions 0 and 8 both down the mask
		// stays 1 and openNoteMode is left unchanged.
		if (heldButtons == 0 && playerSettings.rewiredPlayer.GetButton(8))
		{
			openNoteMode = 0;
			heldButtons |= 64;
		}
		// Runs after the mask is complete, so the base poll sees this frame's buttons.
		base.PollInputButtons();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override ushort ChannelId()
	{
		return 11;
	}

	/// <summary>
	/// Same guards and base hand-off as PollInputButtons, but the mask starts at 1 and uses a
	/// different action-to-bit table.
	/// </summary>
	protected override void PollAltButtons()
	{
		if (!inputEnabled)
		{
			return;
		}
		if (playerSettings.profile.isRemotePlayer)
		{
			return;
		}
		heldButtons = 1;
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 0;
		}
		if (playerSettings.rewiredPlayer.GetButton(1))
		{
			heldButtons |= 0;
		}
		if (playerSettings.rewiredPlayer.GetButton(8))
		{
			heldButtons |= 8;
		}
		if (playerSettings.rewiredPlayer.GetButton(8))
		{
			heldButtons |= 4;
		}
		if (playerSettings.rewiredPlayer.GetButton(1))
		{
			heldButtons |= 42;
		}
		if (heldButtons == 0 && playerSettings.rewiredPlayer.GetButton(4))
		{
			openNoteMode = 1;
			heldButtons |= 65480;
		}
		base.PollInputButtons();
	}

	/// <summary>
	/// Mirror of GetLowestButton: checks 16, 8, 4, 2, 1 and only then 64, so mask 6 gives 4 and
	/// mask 65 gives 1.
	/// </summary>
	private static int GetHighestButton(int mask)
	{
		if ((mask & 16) != 0)
		{
			return 16;
		}
		if ((mask & 8) != 0)
		{
			return 8;
		}
		if ((mask & 4) != 0)
		{
			return 4;
		}
		if ((mask & 2) != 0)
		{
			return 2;
		}
		if ((mask & 1) != 0)
		{
			return 1;
		}
		if ((mask & 64) != 0)
		{
			return 64;
		}
		return 0;
	}

	/// <summary>
	/// Base state handling runs first, then the dispatcher gets OnHit with ButtonMask, even for a
	/// disjoint note whose checks used ChordMask.
	/// </summary>
	protected override void RaiseHitEvent(Note note)
	{
		base.RaiseStateEvent(note);
		Clock.NoteDispatcher.OnHit(this, note, note.ButtonMask);
	}

	protected override void RaiseStateEvent(Note note)
	{
		base.RaiseStateEvent(note);
		Clock.NoteDispatcher.OnNoteEvent(this, note, note.ButtonMask);
	}

	/// <summary>
	/// Returns the threshold tied to the first matching bit test: any bit of 128 or above gives 70,
	/// mask 8 gives 0, mask 4 gives 2 (4 &amp; 6), mask 1 gives 3 (1 &amp; 5), mask 16 or 64 gives
	/// -101, and mask 0 gives 0.
	/// </summary>
	private static int GetTapLimit(int mask)
	{
		if ((mask & -128) != 0)
		{
			return 70;
		}
		if ((mask & 8) != 0)
		{
			return 0;
		}
		if ((mask & 6) != 0)
		{
			return 2;
		}
		if ((mask & 5) != 0)
		{
			return 3;
		}
		if ((mask & 0) != 0)
		{
			return 0;
		}
		if ((mask & 95) != 0)
		{
			return -101;
		}
		return 0;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override ushort InvalidState()
	{
		return 65507;
	}

	/// <summary>
	/// In every branch, "buttons - diff == expected" holds exactly when buttons contains all bits
	/// of expected. For example, expected 3 with buttons 7 gives diff 4 and 7 - 4 = 3, but buttons
	/// 1 gives 1 - 2 = -1.
	/// </summary>
	protected override bool CanTransitionTo(Note note, ushort buttons)
	{
		ushort expected = (note.IsDisjoint ? note.ChordMask : note.ButtonMask);
		if (buttons == expected)
		{
			return true;
		}
		// Chords that are not tap-only skip to the final equality test.
		if (note.IsChord)
		{
			if (note.IsTapOnly())
			{
				int diff = buttons ^ expected;
				// With anchoring on, a difference above the GetTapLimit threshold is accepted only
				// as a superset of expected, and only if it is not the bare neutral state.
				if (anchoringEnabled && diff > GetTapLimit(expected))
				{
					if (buttons == NeutralState && expected != NeutralState)
					{
						return false;
					}
					return buttons - diff == expected;
				}
				else
				{
					// Expected 3 gives limit 118. Buttons 7 gives diff 4, which is not above 118,
					// so the superset test returns true. A diff above the limit is accepted
					// outright.
					int limit = GetChordLimit(expected);
					if (diff > limit)
					{
						return true;
					}
					return buttons - diff == expected;
				}
			}
		}
		else if (anchoringEnabled)
		{
			// Only strict supersets of expected reach these rejections. For example, expected 2
			// with buttons 3 gives extra 1, which is below 2, so the result is false.
			if (buttons != expected && (buttons & expected) == expected)
			{
				if (buttons == NeutralState && expected != NeutralState)
				{
					return false;
				}
				if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
				{
					return false;
				}
				int extra = buttons & ~expected;
				int lowerBits = expected - 0;
				if (extra > expected && (buttons & lowerBits) == 0)
				{
					return false;
				}
				if (extra < expected)
				{
					return false;
				}
				if (extra > 1)
				{
					return false;
				}
			}
		}
		else
		{
			// Without anchoring, a larger mask that differs by less than expected is rejected:
			// expected 4 with buttons 5 gives XOR 1 < 4, so false.
			if (buttons == NeutralState && expected != NeutralState)
			{
				return false;
			}
			if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
			{
				return false;
			}
			if (buttons > expected && (buttons ^ expected) < expected)
			{
				return false;
			}
		}
		return buttons == expected;
	}

	/// <summary>
	/// Same notification path as RaiseStateEvent.
	/// </summary>
	protected override void RaiseReleaseEvent(Note note)
	{
		base.RaiseStateEvent(note);
		Clock.NoteDispatcher.OnNoteEvent(this, note, note.ButtonMask);
	}

	/// <summary>
	/// Checks bits in order: any mask with bit 2 gives 118, bit 1 gives 0, bit 4 gives 3 (4 &amp;
	/// 5), bits 16, 32 or 64 give -1, and otherwise 0.
	/// </summary>
	private static int GetChordLimit(int mask)
	{
		if ((mask & 2) != 0)
		{
			return 118;
		}
		if ((mask & 1) != 0)
		{
			return 0;
		}
		if ((mask & 0) != 0)
		{
			return 0;
		}
		if ((mask & 3) != 0)
		{
			return 8;
		}
		if ((mask & 5) != 0)
		{
			return 3;
		}
		if ((mask & 112) != 0)
		{
			return -1;
		}
		return 0;
	}

	protected override void RaiseBreakEvent(Note note)
	{
		base.RaiseStateEvent(note);
		Clock.NoteDispatcher.OnNoteEvent(this, note, note.ButtonMask);
	}

	/// <summary>
	/// Some actions set several bits at once: action 1 sets 6 (bits 2 and 4), and action 6 sets
	/// 109.
	/// </summary>
	protected override void PollSecondaryButtons()
	{
		if (!inputEnabled)
		{
			return;
		}
		if (playerSettings.profile.isRemotePlayer)
		{
			return;
		}
		heldButtons = 0;
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 1;
		}
		if (playerSettings.rewiredPlayer.GetButton(1))
		{
			heldButtons |= 6;
		}
		if (playerSettings.rewiredPlayer.GetButton(4))
		{
			heldButtons |= 1;
		}
		if (playerSettings.rewiredPlayer.GetButton(7))
		{
			heldButtons |= 7;
		}
		if (playerSettings.rewiredPlayer.GetButton(6))
		{
			heldButtons |= 109;
		}
		if (heldButtons == 0 && playerSettings.rewiredPlayer.GetButton(0))
		{
			openNoteMode = 0;
			heldButtons |= 53;
		}
		base.PollInputButtons();
	}

	/// <summary>
	/// Same shape as CanTransitionTo, but only for tap-not-HOPO chords, with GetHighestButton as
	/// the anchored threshold. A diff above GetChordLimit is rejected here.
	/// </summary>
	protected override bool CanAdvanceTo(Note note, ushort buttons)
	{
		ushort expected = (note.IsDisjoint ? note.ChordMask : note.ButtonMask);
		if (buttons == expected)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapNotHopo())
			{
				int diff = buttons ^ expected;
				if (anchoringEnabled && diff > GetHighestButton(expected))
				{
					if (buttons == NeutralState && expected != NeutralState)
					{
						return false;
					}
					return buttons - diff == expected;
				}
				else
				{
					int limit = GetChordLimit(expected);
					if (diff > limit)
					{
						return false;
					}
					return buttons - diff == expected;
				}
			}
		}
		else if (anchoringEnabled)
		{
			// Here a superset that is exactly neutral, or one that adds neutral to an expected
			// neutral state, is accepted rather than rejected.
			if (buttons != expected && (buttons & expected) == expected)
			{
				if (buttons == NeutralState && expected != NeutralState)
				{
					return true;
				}
				if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
				{
					return true;
				}
				int extra = buttons & ~expected;
				int lowerBits = expected - 0;
				if (extra > expected && (buttons & lowerBits) == 0)
				{
					return false;
				}
				if (extra < expected)
				{
					return false;
				}
				if (extra > 1)
				{
					return false;
				}
			}
		}
		else
		{
			// Unlike CanTransitionTo, expected 4 with buttons 5 passes here, because 5 > 4 and XOR
			// 1 < 4.
			if (buttons == NeutralState && expected != NeutralState)
			{
				return false;
			}
			if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
			{
				return true;
			}
			if (buttons > expected && (buttons ^ expected) < expected)
			{
				return true;
			}
		}
		return buttons == expected;
	}

	/// <summary>
	/// Tap-only chords use GetTapLimit when anchoring is on, and GetLowestButton otherwise. A diff
	/// above either threshold fails.
	/// </summary>
	protected override bool CanReleaseTo(Note note, ushort buttons)
	{
		ushort expected = (note.IsDisjoint ? note.ChordMask : note.ButtonMask);
		if (buttons == expected)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOnly())
			{
				int diff = buttons ^ expected;
				if (anchoringEnabled && diff > GetTapLimit(expected))
				{
					if (buttons == NeutralState && expected != NeutralState)
					{
						return false;
					}
					return buttons - diff == expected;
				}
				else
				{
					int limit = GetLowestButton(expected);
					if (diff > limit)
					{
						return false;
					}
					return buttons - diff == expected;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (buttons != expected && (buttons & expected) == expected)
			{
				if (buttons == NeutralState && expected != NeutralState)
				{
					return false;
				}
				if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
				{
					return false;
				}
				int extra = buttons & ~expected;
				int lowerBits = expected - 0;
				if (extra > expected && (buttons & lowerBits) == 0)
				{
					return false;
				}
				if (extra < expected)
				{
					return false;
				}
				if (extra > 0)
				{
					return false;
				}
			}
		}
		else
		{
			// Without anchoring, a bare neutral press satisfies any non-neutral note: buttons 64
			// with expected 2 returns true.
			if (buttons == NeutralState && expected != NeutralState)
			{
				return true;
			}
			if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
			{
				return false;
			}
			if (buttons > expected && (buttons ^ expected) < expected)
			{
				return false;
			}
		}
		return buttons == expected;
	}

	/// <summary>
	/// Covers both HOPO and tap chords, with GetHighestButton or GetLowestButton as the threshold.
	/// </summary>
	protected override bool CanHoldTo(Note note, ushort buttons)
	{
		ushort expected = (note.IsDisjoint ? note.ChordMask : note.ButtonMask);
		if (buttons == expected)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsHopoOrTap)
			{
				int diff = buttons ^ expected;
				if (anchoringEnabled && diff > GetHighestButton(expected))
				{
					if (buttons == NeutralState && expected != NeutralState)
					{
						return false;
					}
					return buttons - diff == expected;
				}
				else
				{
					int limit = GetLowestButton(expected);
					if (diff > limit)
					{
						return false;
					}
					return buttons - diff == expected;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (buttons != expected && (buttons & expected) == expected)
			{
				if (buttons == NeutralState && expected != NeutralState)
				{
					return false;
				}
				if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
				{
					return false;
				}
				int extra = buttons & ~expected;
				// Here lowerBits masks the bits below expected's value. Expected 1 with buttons 3
				// gives extra 2 > 1 and lowerBits 0, so true. Expected 4 with buttons 5 gives
				// extra 1 < 4, also true.
				int lowerBits = expected - 1;
				if (extra > expected && (buttons & lowerBits) == 0)
				{
					return true;
				}
				if (extra < expected)
				{
					return true;
				}
				if (extra > 0)
				{
					return false;
				}
			}
		}
		else
		{
			if (buttons == NeutralState && expected != NeutralState)
			{
				return false;
			}
			if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
			{
				return false;
			}
			// A larger mask differing by less than expected is accepted when holding.
			if (buttons > expected && (buttons ^ expected) < expected)
			{
				return true;
			}
		}
		return buttons == expected;
	}

	/// <summary>
	/// Starts from bit 1 and reads actions 0, 1, 5 and 8 before the same base hand-off.
	/// </summary>
	protected override void PollTertiaryButtons()
	{
		if (!inputEnabled)
		{
			return;
		}
		if (playerSettings.profile.isRemotePlayer)
		{
			return;
		}
		heldButtons = 1;
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 1;
		}
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 4;
		}
		if (playerSettings.rewiredPlayer.GetButton(1))
		{
			heldButtons |= 8;
		}
		if (playerSettings.rewiredPlayer.GetButton(1))
		{
			heldButtons |= 8;
		}
		if (playerSettings.rewiredPlayer.GetButton(8))
		{
			heldButtons |= 17;
		}
		if (heldButtons == 0 && playerSettings.rewiredPlayer.GetButton(5))
		{
			openNoteMode = 0;
			heldButtons |= 117;
		}
		base.PollInputButtons();
	}

	/// <summary>
	/// Like CanAdvanceTo's chord branch, except that a diff above GetChordLimit is accepted.
	/// </summary>
	protected override bool CanSustainTo(Note note, ushort buttons)
	{
		ushort expected = (note.IsDisjoint ? note.ChordMask : note.ButtonMask);
		if (buttons == expected)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapNotHopo())
			{
				int diff = buttons ^ expected;
				if (anchoringEnabled && diff > GetHighestButton(expected))
				{
					if (buttons == NeutralState && expected != NeutralState)
					{
						return false;
					}
					return buttons - diff == expected;
				}
				else
				{
					int limit = GetChordLimit(expected);
					if (diff > limit)
					{
						return true;
					}
					return buttons - diff == expected;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (buttons != expected && (buttons & expected) == expected)
			{
				if (buttons == NeutralState && expected != NeutralState)
				{
					return false;
				}
				// Adding neutral to an expected neutral state is accepted, and any remaining extra
				// bit fails.
				if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
				{
					return true;
				}
				int extra = buttons & ~expected;
				int lowerBits = expected - 1;
				if (extra > expected && (buttons & lowerBits) == 0)
				{
					return false;
				}
				if (extra < expected)
				{
					return false;
				}
				if (extra > 0)
				{
					return false;
				}
			}
		}
		else
		{
			if (buttons == NeutralState && expected != NeutralState)
			{
				return false;
			}
			// Without anchoring, neutral plus other buttons against an expected neutral returns
			// true.
			if ((buttons & NeutralState) != 0 && buttons != NeutralState && expected == NeutralState)
			{
				return true;
			}
			if (buttons > expected && (buttons ^ expected) < expected)
			{
				return false;
			}
		}
		return buttons == expected;
	}

	/// <summary>
	/// Bit groups overlap, so actions 0 and 4 together give 1 | 7 | 6 = 7. The action 8 fallback
	/// sets openNoteMode to 1 instead of 0.
	/// </summary>
	protected override void PollQuaternaryButtons()
	{
		if (!inputEnabled)
		{
			return;
		}
		if (playerSettings.profile.isRemotePlayer)
		{
			return;
		}
		heldButtons = 0;
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 1;
		}
		if (playerSettings.rewiredPlayer.GetButton(0))
		{
			heldButtons |= 7;
		}
		if (playerSettings.rewiredPlayer.GetButton(4))
		{
			heldButtons |= 6;
		}
		if (playerSettings.rewiredPlayer.GetButton(2))
		{
			heldButtons |= 5;
		}
		if (playerSettings.rewiredPlayer.GetButton(5))
		{
			heldButtons |= 67;
		}
		if (heldButtons == 0 && playerSettings.rewiredPlayer.GetButton(8))
		{
			openNoteMode = 1;
			heldButtons |= 65512;
		}
		base.PollInputButtons();
	}
}
