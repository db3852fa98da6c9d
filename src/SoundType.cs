/// <summary>
/// Four sound categories, valued 0 to 3, with UI first.
/// </summary>
public enum SoundType
{
    UI,
    SFX,
    Ambient,
    Music
}
