/*
 * Lootable container: the first Use rolls cards and gold for the current level, adds them to the
 * active player's inventory and shows them in a modal dialog, or reports an empty chest. EmptyItem
 * marks it used without any roll, and GetStat and ZeroLootChance expose per-level loot data.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SmartLocalization;
using UnityEngine;

public class LootItem : ActiveItem
{
    [SerializeField]
    private LootInfo loot;
    [SerializeField]
    private bool isFood;
    [SerializeField]
    private FloatLevelProperties zeroLootChance;

    public float ZeroLootChance(int levelNum) {
        return zeroLootChance.GetProperty(levelNum);
    }

    public override bool IsLootable => true;

    public override bool IsFood => isFood;

    /// <summary>
    /// levelNum is 1-based, and the stats are recalculated on every call before indexing.
    /// </summary>
    public LootStat GetStat(int levelNum) {
        loot.CalculateStats();

        return loot.lootStats[levelNum - 1];
    }

    /// <summary>
    /// Unlike Use, no sound, tutorial event or loot roll happens here.
    /// </summary>
    public void EmptyItem() {
        isUsed = true;
        if (usedImage != null) {
            foreach (SpriteRenderer sr in spriteRenderers) {
                sr.sprite = usedImage;
            }
        }
    }

    protected override void Use() {
        if (!isUsed) {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LootItem);

            base.Use();

            List<CardInfo> randomLoot = loot.RandomLoot(GameManager.Instance.CurrentLevel.Number);
            // Keeps only the last four cards: with six rolled, RemoveRange(0, 2) drops the first
            // two.
            if (randomLoot.Count > 4) {
                randomLoot.RemoveRange(0, randomLoot.Count - 4);
            }
            int lootCount = randomLoot.Count;
            int goldAmount = loot.RandomGold(GameManager.Instance.CurrentLevel.Number);
            if (lootCount > 0 || goldAmount > 0) {
                // The message is the found text plus the cards word, with the bold gold amount
                // after a comma when there is gold; with no cards, only the bold gold part is
                // appended.
                var message = LanguageManager.Instance.GetTextValue("MESSAGE_FOUND");
                if (lootCount > 0) {
                    message += " " + LanguageManager.Instance.GetTextValue("CARDS").ToLower();
                    if (goldAmount > 0) message += ", <b>" + goldAmount + " " + LanguageManager.Instance.GetTextValue("GOLD").ToLower() + "</b>";
                }
                else if (goldAmount > 0) {
                    message += " <b>" + goldAmount + " " + LanguageManager.Instance.GetTextValue("GOLD").ToLower() + "</b>";
                }
                ModalDialogDetails mdd = new ModalDialogDetails(message, new EventButtonDetails(LanguageManager.Instance.GetTextValue("CONTINUE")), false, true);

                if (lootCount > 0) {
                    mdd.contentObjects = new GameObject[lootCount];
                    for (int i = 0; i < lootCount; i++) {
                        // Each card is added to the inventory first, and the card returned by that
                        // call is spawned for the dialog.
                        mdd.contentObjects[i] = Spawner.Instance.SpawnCard(GameManager.Instance.ActivePlayer.inventory.AddCard(randomLoot[i]));
                    }
                }

                if (goldAmount > 0) {
                    mdd.questionSprite = GameManager.Instance.GetGoldSprite(goldAmount);
                    UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_FOUND_GOLD", new string[] { goldAmount.ToString() }, MessageType.Regular));
                    GameManager.Instance.ActivePlayer.inventory.GiveMoney(goldAmount);
                    SoundManager.Play(GameManager.Instance.goldSound);
                }
                UIManager.Instance.ShowDialog(mdd);
            }
            else {
                // Nothing was rolled, but the item still stays used.
                UIManager.Instance.ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_CHEST_IS_EMPTY"), new EventButtonDetails(LanguageManager.Instance.GetTextValue("CONTINUE"))));
            }
        }
    }
}
