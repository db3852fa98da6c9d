/*
 * Item effect that logs its use to the console, then resets the executor's active skills and
 * redraws the battle screen. The message names the character and the item, shown as positive when
 * the player uses it and negative otherwise.
 */
using SmartLocalization;

public class ActionPotionAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.ActionPotion;

    public override bool Execute(Character executor)
    {
        UIManager.Instance.WriteConsole(
            new ConsoleMessage(
                "CONSOLE_MESSAGE_CHARACTER_USED_ITEM",
                new string[] { LanguageManager.Instance.GetTextValue(executor.NameLanguageKey), LanguageManager.Instance.GetTextValue(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
                executor.IsPlayer ? MessageType.Positive : MessageType.Negative
            )
        );

        executor.ResetActiveSkills();
        // Redraw after the reset so the battle screen shows the cleared skills.
        UIManager.Instance.UpdateScreen(ScreenType.Battle);
        return true;
    }
}
