/*
 * Scene singleton that looks up card, skill and status assets by type or id and builds skills,
 * statuses, consumable effects and card views from them. Lookups scan the serialized lists in
 * order and return the first match, or null when nothing matches. Consumable effects come from one
 * fixed static list of action objects, shared by every caller and matched on the card's consumable
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the card, skill and status assets and builds the runtime objects made from them.
/// </summary>
public class Spawner : MonoBehaviour
{
    [SerializeField] private List<CardInfo> cards;
    [SerializeField] private List<SkillInfo> skills;
    [SerializeField] private List<StatusInfo> statuses;
    [SerializeField] private GameObject cardPrefab;

    /// <summary>
    /// Static, so every Spawner and every call share these same action objects; the first action
    /// whose ActionType matches is the one used.
    /// </summary>
    private static List<ConsumableAction> consumableActions = new List<ConsumableAction>
    {
        new MapAction(), new NoteAction(), new LadderAction(), new BandageAction(), new HealingPotionAction(),
        new BlessedPotionAction(), new SeedsAction(), new BerriesAction(), new TorchAction(), new ActionPotionAction()
    };

    private static Spawner instance;

    /// <summary>
    /// Found with FindObjectOfType on first use and cached. While no Spawner exists it stays null,
    /// and the search runs again on every access.
    /// </summary>
    public static Spawner Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<Spawner>();
            }

            return instance;
        }
    }

    public static ActiveSkill ConstructActiveSkill(ActiveSkillInfo info, int level)
    {
        // Roar is the only skill type with its own class; every other active skill is a plain
        // ActiveSkill.
        if (info.type == SkillType.Roar)
            return new RoarSkill(info, level);

        return new ActiveSkill(info, level);
    }

    /// <summary>
    /// Runs the action of the card's consumable type; a type with no action (None, BossItem) is
    /// never used.
    /// </summary>
    public static bool ConsumableAction(ConsumableCardInfo cardInfo, Character executor)
    {
        foreach (ConsumableAction action in consumableActions)
        {
            if (action.ActionType == cardInfo.consumableType)
            {
                // A failed Execute returns false and plays no sound; the use sound plays only
                // after success.
                if (!action.Execute(executor))
                    return false;

                SoundManager.PlayOneShot(executor.audioSource, cardInfo.useSound);
                return true;
            }
        }

        // No action matches the card's type.
        return false;
    }

    public CharacterStatus ConstructStatus(StatusType type, Character owner)
    {
        // Uses the asset's own duration; the overloads below take an explicit duration or a saved
        // remaining one.
        StatusInfo info = GetStatus(type);
        return new CharacterStatus(info, info.duration, owner);
    }

    public CharacterStatus ConstructStatus(StatusType type, int duration, Character owner)
    {
        return new CharacterStatus(GetStatus(type), duration, owner);
    }

    public CharacterStatus ConstructStatus(StatusData data, Character owner)
    {
        // Restores a saved status with its remaining duration, not the full one.
        return new CharacterStatus(GetStatus(data.type), data.currentDuration, owner);
    }

    public SkillInfo GetSkillInfo(SkillType type)
    {
        return skills.Find(skill => skill.type == type);
    }

    public ActiveSkillInfo GetActiveSkillInfo(SkillType type)
    {
        // A direct cast: it throws InvalidCastException when the skill for that type is passive,
        // and null passes through as null.
        return (ActiveSkillInfo)GetSkillInfo(type);
    }

    public CardInfo GetCardInfo(ConsumableType type)
    {
        // Non-consumable cards are filtered out before the cast; the first consumable card of that
        // type wins.
        return cards.Find(card => card is ConsumableCardInfo && ((ConsumableCardInfo)card).consumableType == type);
    }

    public CardInfo GetCardInfo(string id)
    {
        return cards.Find(card => card.id == id);
    }

    public StatusInfo GetStatus(StatusType type)
    {
        return statuses.Find(status => status.type == type);
    }

    /// <summary>
    /// A new card view showing the card, for a dialog to hold.
    /// </summary>
    public GameObject SpawnCard(Card card)
    {
        // Each call makes a new instance with no parent; the caller places it and owns its
        // lifetime.
        GameObject cardObject = Instantiate(cardPrefab);
        cardObject.GetComponent<UICard>().Init(card);
        return cardObject;
    }
}
