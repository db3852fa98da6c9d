/// <summary>
/// Twelve consumable kinds; None comes first, so it is the zero default.
/// </summary>
public enum ConsumableType
{
    None,
    Map,
    Note,
    Ladder,
    Bandage,
    HealingPotion,
    BlessingPotion,
    Seeds,
    Berries,
    Torch,
    ActionPotion,
    BossItem
}
