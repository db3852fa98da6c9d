/*
 * Equipment card asset with world sprites, durability settings and stat modifiers.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Equipment card data")]
public class EquipmentCardInfo : CardInfo
{
    public Sprite[] worldImages;
	
    public EquipmentType equipmentType;
    public bool isDurable;
    public float durabilityDamagePerUse;
    public StatModifier[] statModifiers;

	public override CardType Type { get { return CardType.Equipment;  } }

	/// <summary>
	/// Returns the first modifier for the stat, or null when none matches.
	/// </summary>
	public StatModifier GetStatModifier(StatType statType)
	{
		foreach (var modifier in statModifiers)
		{
			if (modifier.statType == statType)
				return modifier;
		}

		return null;
    }
}
