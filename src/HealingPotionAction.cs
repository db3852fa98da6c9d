/*
 * Item effect that logs its use to the console and heals the executor by half of its maximum
 * health. The message is positive for the player and negative otherwise, and the effect always
 * reports success.
 */
using SmartLocalization;

public class HealingPotionAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.HealingPotion;

    public override bool Execute(Character executor)
    {
        UIManager.Instance.WriteConsole(
            new ConsoleMessage(
                "CONSOLE_MESSAGE_CHARACTER_USED_ITEM",
                new string[] { LanguageManager.Instance.GetTextValue(executor.NameLanguageKey), LanguageManager.Instance.GetTextValue(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
                executor.IsPlayer ? MessageType.Positive : MessageType.Negative
            )
        );

        // For example, a maximum of 40 adds 20. Any limit on health is left to Health itself.
        executor.Health += executor.MaxHealth / 2;

        return true;
    }
}
