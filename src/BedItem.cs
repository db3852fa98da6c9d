/*
 * Each use raises the tutorial event, marks the bed used and tries to sleep.
 */
using System.Xml.Serialization;
using UnityEngine;

public class BedItem : ActiveItem
{
    protected override void Use() {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LootItem);

        base.Use();

        GameManager.Instance.TrySleep();
    }
}
