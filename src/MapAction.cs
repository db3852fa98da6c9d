/*
 * Item effect that logs its use to the console and then reveals the current level through
 * RevealLevel(false). The message is positive for the player and negative otherwise, and the
 * effect always reports success.
 */
using SmartLocalization;

public class MapAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Map;

    public override bool Execute(Character executor)
    {
        UIManager.Instance.WriteConsole(
            new ConsoleMessage(
                "CONSOLE_MESSAGE_CHARACTER_USED_ITEM",
                new string[] { LanguageManager.Instance.GetTextValue(executor.NameLanguageKey), LanguageManager.Instance.GetTextValue(Spawner.Instance.GetCardInfo(ActionType).TitleLanguageKey) },
                executor.IsPlayer ? MessageType.Positive : MessageType.Negative
            )
        );

        GameManager.Instance.CurrentLevel.RevealLevel(false);

        return true;
    }
}
