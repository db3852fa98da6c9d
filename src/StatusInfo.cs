using UnityEngine;

/// <summary>
/// Static description of a status. A permanent status keeps no duration and lasts until it is
/// removed; the others count down once per battle turn and once per level turn.
/// </summary>
[CreateAssetMenu(menuName = "Status data")]
public class StatusInfo : ScriptableObject
{
    public StatusType type;
    public bool forBattle;
    public bool forLevel;
    public bool isPermanent;
    public int duration;
    /// <summary>
    /// Damage taken by the owner on every turn the status ticks (bleeding).
    /// </summary>
    public int damagePerTurn;
    /// <summary>
    /// Seconds the status takes to show its effect on a battle turn.
    /// </summary>
    public float battlePerformDelay;
    public Sprite pic;
    public Color picColor = Color.white;
    [SerializeField] private StatModifier[] statModifiers = new StatModifier[0];

    public string NameLanguageKey { get { return "STATUS_" + type.ToString().ToUpper(); } }

    public StatModifier GetStatModifier(StatType statType)
    {
        foreach (StatModifier modifier in statModifiers)
        {
            if (modifier.statType == statType)
                return modifier;
        }

        return null;
    }
}
