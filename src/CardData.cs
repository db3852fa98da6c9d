using System;

/// <summary>
/// Saved state of a card; the card info is found again by its id.
/// </summary>
[Serializable]
public class CardData : IData
{
    public string prefabName { get; set; }

    public string id;
    public int quantity;
    public float durability;
}
