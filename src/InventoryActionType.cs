/// <summary>
/// Six action contexts; None is first, so it is the zero default.
/// </summary>
public enum InventoryActionType
{
    None,
    Roulette,
    Inventory,
    EndScreen,
    Shop,
    Battle
}
