/*
 * The first use grants the active player two skill points; later uses do nothing.
 */
using System.Xml.Serialization;
using UnityEngine;

public class LibraryItem : ActiveItem
{
    protected override void Use() {
        if (!isUsed) {
            base.Use();

            GameManager.Instance.ActivePlayer.SkillPoints += 2;
        }
    }
}
