/// <summary>
/// Plants seeds, and only succeeds when three checks pass in this order: the executor's room is a
/// cave, the room is lit, and it has a free floor slot. The first failed check writes its own
/// console message and returns false; for example, a lit cave with a full floor reports that the
/// item can't be placed. On success it places the "plant" prefab's Item in the room and logs it.
/// Messages are negative for a failing player and positive for a failing non-player.
/// </summary>
public class SeedsAction : ConsumableAction
{
    public override ConsumableType ActionType => ConsumableType.Seeds;

    public override bool Execute(Character executor)
    {
        if (executor.LocationRoom.Type != RoomType.Cave)
        {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_NO_SOIL", null, executor.IsPlayer ? MessageType.Negative : MessageType.Positive));
            return false;
        }
        if (!executor.LocationRoom.IsLighten)
        {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_NOT_ENOUGH_LIGHT", null, executor.IsPlayer ? MessageType.Negative : MessageType.Positive));
            return false;
        }
        if (executor.LocationRoom.FreeSlots(ItemHolderType.Floor) <= 0)
        {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_CANT_PLACE_ITEM", null, executor.IsPlayer ? MessageType.Negative : MessageType.Positive));
            return false;
        }
        
        executor.LocationRoom.PlaceItem(PrefabManager.Instance.GetPrefab("plant").GetComponent<Item>());
        UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLACED_SEED", null, executor.IsPlayer ? MessageType.Positive : MessageType.Negative));

        return true;
    }
}
