/// <summary>
/// Base for item effects: item type plus Execute reporting success.
/// </summary>
public abstract class ConsumableAction
{
    public abstract ConsumableType ActionType { get; }

    public abstract bool Execute(Character executor);
}
