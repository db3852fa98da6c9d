using System;

/// <summary>
/// A shop assortment with its weight among the others of a level.
/// </summary>
[Serializable]
public class ShopInfoWeight
{
    public ShopInfo shopInfo;
    public int weight;
}
