/*
 * Consumable card asset whose ForBattle and ForLevel come from the usedInBattle and usedInLevel
 * flags, with a use sound and a consumable type.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Consumable card data")]
public class ConsumableCardInfo : CardInfo
{
	public SoundEntity useSound;
	
	public override CardType Type { get { return CardType.Consumable;  } }

    public ConsumableType consumableType;
    public bool usedInLevel;
    public bool usedInBattle;

    public override bool ForBattle { get { return usedInBattle; } }
    public override bool ForLevel { get { return usedInLevel; } }
}
