using System;

/// <summary>
/// Saved state shared by every character in a room.
/// </summary>
[Serializable]
public class CharacterData : IData
{
    public string prefabName { get; set; }

    public Direction roomOrientation;
}
