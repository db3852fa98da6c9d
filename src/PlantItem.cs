/*
 * Turn-driven plant: Grow derives the growth stage from the turns elapsed since spawn and sets the
 * first renderer's sprite; it runs on restore, on each level turn and on each use. Using a ripe
 * plant harvests it into the inventory and destroys it, while an unripe one only logs a message.
 */
using System.Xml.Serialization;
using UnityEngine;

public class PlantItem : ActiveItem
{
    [SerializeField] private Sprite[] plantSprites;
    [SerializeField] private int[] plantGrowNumbers;
    [SerializeField] private CardInfo harvestCard;

    public override void SetState(IData _data) {
        base.SetState(_data);
        Grow();
    }

    public override bool IsFood => true;

    public override bool IsTurnBased => true;

    public override void OnLevelTurn() {
        Grow();
    }

    protected override void Use() {
        if (Grow()) {
            SoundManager.PlayOneShot(GameManager.Instance.ActivePlayer.audioSource, OnUseSound);
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLANT_HARVESTED", null, MessageType.Positive));
            GameManager.Instance.ActivePlayer.LocationRoom.RemoveItem(this);
            GameManager.Instance.ActivePlayer.inventory.AddCard(harvestCard);
            // Unsubscribing before Destroy keeps the turn event from calling Grow on a destroyed
            // object.
            GameManager.Instance.onLevelTurnWasMade -= OnLevelTurn;
            Destroy(gameObject);
        }
        else {
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_PLANT_NOT_GROWN", null, MessageType.Negative));
        }
    }

    /// <summary>
    /// Example with grow numbers {2, 3}: 4 turns gives 4-2=2 and then 2-3=-1, so sprite 1 and
    /// false; 5 turns ends at 0 and sets the last sprite with true. Once the last sprite is set,
    /// the method returns true at once.
    /// </summary>
    private bool Grow() {
        if (spriteRenderers[0].sprite == plantSprites[plantSprites.Length - 1]) {
            return true;
        }
        int turns = GameManager.Instance.TurnNumber - spawnTurnNum;
        for (int i = 0; i < plantGrowNumbers.Length; i++) {
            turns -= plantGrowNumbers[i];
            if (turns < 0) {
                spriteRenderers[0].sprite = plantSprites[i];
                return false;
            }
        }
        spriteRenderers[0].sprite = plantSprites[plantSprites.Length - 1];
        return true;
    }
}
