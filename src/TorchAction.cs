/// <summary>
/// Places a torch when the executor's room has a free wall slot: it logs the placement, puts the
/// "torch" prefab's Item in the room, then calls UpdateStatuses so the room sees the new torch.
/// With no free wall slot, it logs that the item can't be placed and returns false. The message
/// colour flips depending on whether the executor is the player.
/// </summary>
public class TorchAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Torch;

    public override bool Execute(Character executor)
    {
        if (executor.LocationRoom.FreeSlots(ItemHolderType.Wall) > 0)
        {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLACED_TORCH", null, executor.IsPlayer ? MessageType.Positive : MessageType.Negative));
            executor.LocationRoom.PlaceItem(PrefabManager.Instance.GetPrefab("torch").GetComponent<Item>());
            executor.LocationRoom.UpdateStatuses();
            return true;
        }
        else
        {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CANT_PLACE_ITEM", null, executor.IsPlayer ? MessageType.Negative : MessageType.Positive));
            return false;
        }
    }
}
