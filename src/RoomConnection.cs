using UnityEngine;

/// <summary>
/// A passage between two cells of a floor, drawn halfway between them. A one-way passage leads
/// from FromLocation to ToLocation only; a block is a wall that counts as a connection.
/// </summary>
public class RoomConnection : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private Sprite oneWaySprite;
    [SerializeField] private Sprite bilateralSprite;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite blockSprite;

    private ConnectionData data = new ConnectionData();

    public Cell FromLocation { get { return data.from; } }
    public Cell ToLocation { get { return data.to; } }

    /// <summary>
    /// Either room is null while its cell is empty.
    /// </summary>
    public Room FromRoom { get; set; }
    public Room ToRoom { get; set; }

    public bool IsBilateral { get { return data.isBilateral; } set { data.isBilateral = value; UpdateSprite(); } }
    public bool IsLocked { get { return data.isLocked; } set { data.isLocked = value; UpdateSprite(); } }
    public bool IsBlock { get { return data.isBlock; } }

    public bool IsVisible { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); } }

    public void UpdateSprite()
    {
        spriteRenderer.sprite = IsBlock ? blockSprite : IsLocked ? lockedSprite : IsBilateral ? bilateralSprite : oneWaySprite;
    }

    public IData GetState()
    {
        return data;
    }

    /// <summary>
    /// Places the connection between its cells, turned to point from FromLocation to ToLocation.
    /// </summary>
    public void SetState(IData _data)
    {
        data = (ConnectionData)_data;
        transform.localPosition = (Level.CellPosition(data.from) + Level.CellPosition(data.to)) / 2;
        transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(data.to.y - data.from.y, data.to.x - data.from.x) * Mathf.Rad2Deg);
        UpdateSprite();
    }
}
