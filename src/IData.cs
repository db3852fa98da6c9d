/// <summary>
/// Saved state of an ISerializable; the prefab name tells which prefab to rebuild it from.
/// </summary>
public interface IData
{
    string prefabName { get; set; }
}
