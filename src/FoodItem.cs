/*
 * Only the first use raises the loot tutorial event, marks the item used and adds foodAmount to
 * the active player's hunger.
 */
using DarkTonic.MasterAudio;
using System.Xml.Serialization;
using UnityEngine;

public class FoodItem : ActiveItem
{
    [SerializeField]
    private float foodAmount;

    public override bool IsFood => true;

    protected override void Use() {
        if (!isUsed) {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LootItem);

            base.Use();

            GameManager.Instance.ActivePlayer.Hunger += foodAmount;
        }
    }
}
