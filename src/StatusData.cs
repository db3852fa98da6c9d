/*
 * Serializable IData record of a status: its prefab name, type and current duration.
 */
using System;

[Serializable]
public class StatusData : IData
{
    public string prefabName { get; set; }

    public StatusType type;
    public int currentDuration;
}
