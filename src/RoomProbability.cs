using System;

/// <summary>
/// The chance, in percent, of a room type on a floor.
/// </summary>
[Serializable]
public class RoomProbability
{
    public RoomType roomType;
    public float probability;

    public RoomProbability(RoomType roomType, float probability)
    {
        this.roomType = roomType;
        this.probability = probability;
    }
}
