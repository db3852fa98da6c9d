/// <summary>
/// Thirteen tutorial triggers; None is zero, so default(TutorialEvent) is None.
/// </summary>
public enum TutorialEvent
{
    None,
    MoveBetweenRooms,
    LootItem,
    ProceedToNextLevel,
    RouletteBarSelect,
    RouletteRoll,
    SwitchBattleTarget,
    EarnedSP,
    SkillsTreeOpened,
    LevelUp,
    CharacterInfoOpened,
    EquipmentFound,
    ItemEquipped
}
