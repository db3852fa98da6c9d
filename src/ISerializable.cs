/// <summary>
/// A global-namespace interface, distinct from System.Runtime.Serialization.ISerializable, for
/// reading, restoring and snapshotting IData state.
/// </summary>
public interface ISerializable
{
    IData GetState();
    void SetState(IData data);

    void CreateSnapshot();
}
