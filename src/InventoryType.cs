/// <summary>
/// Three inventory owners, Player, Shop and Enemy, valued 0 to 2.
/// </summary>
public enum InventoryType
{
    Player,
    Shop,
    Enemy
}
