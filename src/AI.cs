/// <summary>
/// The choices of each enemy AI type. An AI type with nothing to do returns None or null, so the
/// enemy goes on to its next AI type.
/// </summary>
public static class AI
{
    /// <summary>
    /// Heal uses a healing potion (or a bandage against bleeding) once below half health.
    /// </summary>
    public static Card DecideItem(AIType aiType, Enemy self, Character opponent)
    {
        if (aiType != AIType.Heal || self.Health > self.MaxHealth / 2)
            return null;

        InventoryFilter filter = new InventoryFilter(CardType.Consumable);
        filter.forBattle = true;
        foreach (Card card in self.inventory.GetCards(filter))
        {
            ConsumableType type = ((ConsumableCardInfo)card.cardInfo).consumableType;
            if (type == ConsumableType.HealingPotion || (type == ConsumableType.Bandage && self.HasStatus(StatusType.Bleeding)))
                return card;
        }

        return null;
    }

    /// <summary>
    /// PunchAndStab stuns and then stabs the stunned opponent; Retreat flees below a third of its
    /// health; RoarAndSwitch roars whenever it can and otherwise switches sides.
    /// </summary>
    public static SkillType DecideAction(AIType aiType, Enemy self, Character opponent)
    {
        switch (aiType)
        {
            case AIType.PunchAndStab:
                if (opponent.HasStatus(StatusType.Stunned))
                    return SkillType.Attack;
                return CanPerform(SkillType.Punch, self, opponent) ? SkillType.Punch : SkillType.None;
            case AIType.Retreat:
                return self.Health < self.MaxHealth / 3 && CanPerform(SkillType.Retreat, self, opponent) ? SkillType.Retreat : SkillType.None;
            case AIType.RoarAndSwitch:
                if (CanPerform(SkillType.Roar, self, opponent))
                    return SkillType.Roar;
                return CanPerform(SkillType.Switch, self, opponent) ? SkillType.Switch : SkillType.None;
        }

        return SkillType.None;
    }

    private static bool CanPerform(SkillType type, Enemy self, Character opponent)
    {
        ActiveSkill skill = self.GetActiveSkill(type);
        string errorMessage;
        return skill != null && skill.TryExecute(self, opponent, out errorMessage);
    }
}
