/*
 * Implements a roar skill whose success pushes the target one cell along its RoomOrientation.
 * TryExecute checks that this cell is connected, known at level 1, and free of blocking
 * characters. Execute shows the roar and sound at once and lets the base class decide success.
 * After info.PerformTime it either runs Roar or reports failure. Roar logs success and shows a
 * retreat, then moves the target after the Retreat skill's PerformTime.
 */
using UnityEngine;
using SmartLocalization;

/// <summary>
/// A roar that, on success, pushes the target back into the room behind it; level 2 can also push
/// into an unknown room by replacing it first.
/// </summary>
public class RoarSkill : ActiveSkill
{
    /// <summary>
    /// Looked up once in the constructor; only its PerformTime is used, as the delay before the
    /// pushed target moves.
    /// </summary>
    private ActiveSkillInfo retreatInfo;

    public RoarSkill(ActiveSkillInfo skillInfo, int level) : base(skillInfo, level)
    {
        this.retreatInfo = Spawner.Instance.GetActiveSkillInfo(SkillType.Retreat);
    }

    // Execute the skill.
    public override bool Execute(Character executor, Character target)
    {
        // Roar and sound play before the outcome is known, so they appear on both success and
        // failure.
        executor.characterVisuals.ShowRoar();
        SoundManager.PlayOneShot(executor.audioSource, info.successSound);

        if (base.Execute(executor, target))
        {
            GameManager.Instance.DelayFunction
            (
                () =>
                {
                    this.Roar(executor, target);
                },
                info.PerformTime
            );
            return true;
        }

        // Failure is reported after the same PerformTime as success, so both outcomes land at the
        // same moment.
        GameManager.Instance.DelayFunction
        (
            () =>
            {
                target.characterVisuals.ShowMessage(LanguageManager.Instance.GetTextValue("FAIL"));

                // Mirrors the success message: a failed roar is Bad when the player roared and
                // Good when an enemy did.
                UIManager.Instance.WriteConsole
                (
                    ConsoleType.Battle,
                    new ConsoleMessage
                    (
                        info.SkillFailLanguageKey, 
                        new string[] 
                        { 
                            LanguageManager.Instance.GetTextValue(executor.NameLanguageKey), 
                            LanguageManager.Instance.GetTextValue(target.NameLanguageKey) 
                        },
                        executor.IsPlayer ? MessageType.Bad : MessageType.Good
                    )
                );
            },
            info.PerformTime
        );
        return false;
    }

    private void Roar(Character executor, Character target)
    {
        // Recomputed when the delay ends, from the target's current room and orientation, with the
        // same formula TryExecute checked.
        Room targetRoom = GameManager.Instance.CurrentLevel.GetRoom(target.LocationRoom.location + target.RoomOrientation.DirectionToCell());

        // Only level 2 reaches an unknown room here, because TryExecute refuses unknown rooms at level
        // 1; the returned room replaces the reference so the move goes to the new room.
        if (skillLevel == 2 && targetRoom.Type == RoomType.Unknown)
        {
            targetRoom = 
                GameManager.Instance.CurrentLevel.ReplaceRoom
                (
                    targetRoom,
                    null,
                    true, false, true, true, false, false
                );
        }

        UIManager.Instance.WriteConsole
        (
            ConsoleType.Battle,
            new ConsoleMessage
            (
                info.SkillSuccessLanguageKey,
                new string[]
                {
                    LanguageManager.Instance.GetTextValue(executor.NameLanguageKey),
                    LanguageManager.Instance.GetTextValue(target.NameLanguageKey)
                },
                executor.IsPlayer ? MessageType.Good : MessageType.Bad
            )
        );

        target.characterVisuals.ShowRetreat();

        // The move waits for the Retreat skill's PerformTime, so it follows the retreat shown just
        // above.
        GameManager.Instance.DelayFunction
        (
            () =>
            {
                target.TryMove(targetRoom);
            },
            retreatInfo.PerformTime
        );
    }

    // Try to execute the skill. Also returns an error message if enquired.
    public override bool TryExecute(Character executor, Character target, out string errorMessage)
    {
        if (base.TryExecute(executor, target, out errorMessage))
        {
            // The connection is checked first, so GetRoom below is only reached for a cell linked
            // to the target's room.
            if (!target.LocationRoom.IsConnected(target.LocationRoom.location + target.RoomOrientation.DirectionToCell()))
            {
                errorMessage = LanguageManager.Instance.GetTextValue("SKILL_CAPTION_NO_ROOM_BEHIND_ENEMY");
                return false;
            }

            Room targetRoom = GameManager.Instance.CurrentLevel.GetRoom(target.LocationRoom.location + target.RoomOrientation.DirectionToCell());

            if (targetRoom.Type == RoomType.Unknown && skillLevel == 1)
            {
                errorMessage = LanguageManager.Instance.GetTextValue("SKILL_CAPTION_TARGET_ROOM_IS_UNKNOWN");
                return false;
            }

            // A player may only push into an empty room; any occupant blocks it.
            if (targetRoom.HasCharacter && executor.IsPlayer)
            {
                errorMessage = LanguageManager.Instance.GetTextValue("SKILL_CAPTION_TARGET_ROOM_HAS_ENEMY");
                return false;
            }

            // A non-player executor may push into a room holding an enemy or no one. Any other
            // occupant blocks it, returning false with errorMessage left as the base check set it.
            if ((!executor.IsPlayer && targetRoom.HasCharacter && !targetRoom.HasEnemy))
                return false;

            errorMessage = string.Empty; // If there's no faults mentioned before, then we can execute the skill.
            return true;
        }
        else return false;
    }
}
