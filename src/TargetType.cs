/// <summary>
/// Three body targets, Head, Body and Legs, valued 0 to 2.
/// </summary>
public enum TargetType
{
    Head,
    Body,
    Legs
}
