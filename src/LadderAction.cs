/*
 * Tries to install a ladder through GameManager and logs the outcome to the level console. Success
 * returns true; a refusal logs a negative message and returns false.
 */
using SmartLocalization;

public class LadderAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Ladder;
    public override bool Execute(Character executor)
    {
        if (GameManager.Instance.InstallLadder())
        {
            UIManager.Instance.WriteConsole(ConsoleType.Level, "CONSOLE_MESSAGE_PLACED_LADDER");
            return true;
        } 
        else 
        {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_CANT_PLACE_LADDER", null, MessageType.Negative));
            return false;
        }
    }
}
