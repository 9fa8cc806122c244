/*
 * Groups one player's profile entity, Rewired input player, profile menu and slot index, and
 * answers questions about them. Many members are aliases that read the same Entity or
 * RewiredPlayer. When enabling the keyboard, the static keyboard methods scan
 * GlobalVariables.Instance.Players for the slot bound to Rewired player 0 or 1, set that slot's
 * IsKeyboardOwner flag and stop at the first match. Stats reads ScoreTracker.Players by SlotIndex.
 */
using Rewired;
using StrikeCore;

public class PlayerSlot
{
    public PlayerEntity Entity;

    public Rewired.Player RewiredPlayer;

    public PlayerProfileMenu ProfileMenu;

    public int SlotIndex;

    public bool IsActive;

    public bool IsKeyboardOwner;

    public StrikeCore.ControllerType InputControllerKind => Entity.controllerType.GetControllerType;

    public static void SetKeyboardForFirstPlayer(bool toggle)
    {
        // Does nothing until Rewired is initialized.
        if (!ReInput.isReady)
        {
            return;
        }

        // The keyboard is switched on or off in both cases; only switching it on touches slot
        // ownership.
        ReInput.controllers.Keyboard.enabled = toggle;

        if (toggle)
        {
            var player = ReInput.players.GetPlayer(0); // Player 1

            for (var i = 0; i < GlobalVariables.Instance.Players.Count; i++)
            {
                var slot = GlobalVariables.Instance.Players[i];
                // IsRemoteControlled is true whenever RewiredPlayer is set, so this skips empty
                // slots and keeps only a slot bound to Rewired player 0.
                if (slot == null || !slot.IsRemoteControlled || slot.RewiredPlayer != player)
                {
                    continue;
                }

                slot.IsKeyboardOwner = true;
                return;
            }
        }
    }

    public bool HasBothActionMaps()
    {
        // A remote player returns false before Rewired is queried.
        if (IsRemote)
        {
            return false;
        }

        var first = RewiredPlayer.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Joystick, 40, true);
        var second = RewiredPlayer.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Joystick, 41, true);
        // True only when joystick button maps hold both action 40 and action 41, and
        // controlSchemeSetting cast to int equals -1.
        return first != null && second != null && (int)Entity.controlSchemeSetting == -1;
    }

    public bool IsRemote => Entity.isRemotePlayer;

    public bool IsRemoteControlled
    {
        get
        {
            if (RewiredPlayer == null)
            {
                // With no Rewired player, this falls back to the entity's remote flag, or false
                // when there is no entity.
                return Entity?.isRemotePlayer ?? false;
            }

            return true;
        }
    }

    public static void SetKeyboardForSecondPlayer(bool toggle)
    {
        if (!ReInput.isReady)
        {
            return;
        }

        ReInput.controllers.Keyboard.enabled = toggle;

        if (toggle)
        {
            var player = ReInput.players.GetPlayer(1);
            // The scan starts at index 1, so the first slot is never checked.
            for (var i = 1; i < GlobalVariables.Instance.Players.Count; i++)
            {
                var slot = GlobalVariables.Instance.Players[i];
                if (slot == null || !slot.IsRemoteControlled || slot.RewiredPlayer != player)
                {
                    continue;
                }

                // The matching slot for player 1 has IsKeyboardOwner cleared rather than set.
                slot.IsKeyboardOwner = false;
                return;
            }
        }
    }

    public bool IsRemoteOrUnbound()
    {
        if (RewiredPlayer == null)
        {
            // Unlike IsRemoteControlled, a missing entity counts as true here, and a bound Rewired
            // player always gives false.
            return Entity?.isRemotePlayer ?? true;
        }

        return false;
    }

    /// <summary>
    /// SlotIndex must be a valid index into ScoreTracker.Players.
    /// </summary>
    public PlayerStats Stats => ScoreTracker.Players[SlotIndex];

    public void ReleasePlayer()
    {
        // Clears isPlaying on the Rewired player before dropping the reference; the method throws
        // if no player is bound.
        RewiredPlayer.isPlaying = false;
            RewiredPlayer = null;
    }

    public StrikeCore.ControllerType GetInputControllerKind()
    {
        return Entity.controllerType.GetControllerType;
    }

    public StrikeCore.ControllerType ReadControllerKind()
    {
        return Entity.controllerType.GetControllerType;
    }

    public bool GetRemoteFlag()
    {
        return Entity.isRemotePlayer;
    }

    public StrikeCore.ControllerType QueryControllerKind()
    {
        return Entity.controllerType.GetControllerType;
    }

    // The profile, the input and the flags under the names the players and the highway use.
    public PlayerEntity profile => Entity;
    public PlayerEntity gamePlayer => Entity;
    public PlayerEntity gameSettings => Entity;
    public PlayerEntity Profile => Entity;
    public PlayerEntity playerProfile => Entity;
    public PlayerEntity gameplayConfiguration => Entity;
    public PlayerEntity Settings => Entity;
    public PlayerEntity ModChart => Entity;
    public PlayerEntity ʲʼʽʺʿʹʽʻʵʺʶ => Entity;
    public Instrument Instrument => Entity.instrument;
    public Instrument ʾʻʵʷʹʲʶʿʹʷʷ => Entity.instrument;
    public Rewired.Player rewiredPlayer => RewiredPlayer;
    public Rewired.Player inputManager => RewiredPlayer;
    public bool PlayerOnInBool => IsActive;
    public bool isBot => Entity.isBot;
    public bool isAI => IsRemote;
    public bool UsesModifierInput() => HasBothActionMaps();
}

public static class BotPlayerExtensions
{
    public static bool IsBot(this PlayerSlot playerReference)
    {
        return playerReference.Entity.isBot;
    }
}
