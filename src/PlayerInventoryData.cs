using System;

/// <summary>
/// A null slot is an empty slot.
/// </summary>
[Serializable]
public class PlayerInventoryData : InventoryData
{
    public CardData weapon;
    public CardData armor;
    public CardData ring1;
    public CardData ring2;
    public CardData backpack;
    public CardData utility;
}
