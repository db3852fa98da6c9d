/*
 * Card asset for a room, holding its room type; its Type is always Room.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Room card data")]
public class RoomCardInfo : CardInfo
{
    public RoomType roomType;

    public override CardType Type { get { return CardType.Room; } }
}
