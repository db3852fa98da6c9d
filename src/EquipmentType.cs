/// <summary>
/// Five equipment kinds, numbered 0 to 4 in declaration order.
/// </summary>
public enum EquipmentType
{
    Weapon,
    Armor,
    Ring,
    Backpack,
    Utility
}
