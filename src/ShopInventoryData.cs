/*
 * Inventory data that also keeps a level number and a shop table.
 */
using System;

[Serializable]
public class ShopInventoryData : InventoryData
{
    public int levelNum;
    public ShopTable shopTable;
}
