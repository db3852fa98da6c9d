/// <summary>
/// Opens a random note through the UI and always returns true.
/// </summary>
public class NoteAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Note;

    public override bool Execute(Character executor)
    {
        UIManager.Instance.ShowRandomNote();

        return true;
    }
}
