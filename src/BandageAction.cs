/*
 * Item effect that logs its use to the console, clears the executor's bleeding status and adds 5
 * health. The message is positive for the player and negative for any other user, and the effect
 * always reports success.
 */
using SmartLocalization;

public class BandageAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Bandage;

    public override bool Execute(Character executor)
    {
        UIManager.Instance.WriteConsole(
            new ConsoleMessage(
                "CONSOLE_MESSAGE_CHARACTER_USED_ITEM",
                new string[] { LanguageManager.Instance.GetTextValue(executor.NameLanguageKey), LanguageManager.Instance.GetTextValue(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
                executor.IsPlayer ? MessageType.Positive : MessageType.Negative
            )
        );

        executor.RemoveStatus(StatusType.Bleeding);
        // This is a flat gain; no upper limit on health is applied here.
        executor.Health += 5;

        return true;
    }
}
