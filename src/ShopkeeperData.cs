/*
 * Serializable shopkeeper state: room cell, health and the shop inventory.
 */
using System;

[Serializable]
public class ShopkeeperData : CharacterData
{
    public Cell currentRoomLocation;
    public float health;
    public InventoryData inventory;
}
