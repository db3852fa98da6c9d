/// <summary>
/// Adds 20 hunger when a player uses it; for other characters it does nothing, yet it still returns
/// true.
/// </summary>
public class BerriesAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Berries;

    public override bool Execute(Character executor)
    {
        if (executor.IsPlayer)
        {
            ((Player)executor).Hunger += 20f;
        }
        return true;
    }
}
