/*
 * Serializable per-room-type record of minimum, maximum and probability numbers; the constructor
 * sets the room type and zeroes the other three.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using Unity.Jobs.LowLevel.Unsafe;
using DarkTonic.MasterAudio;

[Serializable]
public struct ItemProbability
{
    public RoomType roomType;
    public int minNum;
    public int maxNum;
    public int probability;

    public ItemProbability(RoomType roomType) {
        this.roomType = roomType;
        this.minNum = 0;
        this.maxNum = 0;
        this.probability = 0;
    }
}
