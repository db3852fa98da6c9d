using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The roulette's description of a room type, shown beside its bar. For the picked bar it also
/// offers the player's card of that room, which adds luck to the roll when used.
/// </summary>
public class RoomDescriptionUI : MonoBehaviour
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private GameObject cardHolder;
    [SerializeField] private Text cardText;
    [SerializeField] private Button useCardButton;
    [SerializeField] private float cardLuckBonus = 25f;

    private Transform anchor;
    private RoomType type;
    private Card card;

    public void Show(Transform anchor, RoomType type, bool isSelected = false, Card card = null)
    {
        this.anchor = anchor;
        this.type = type;
        this.card = card;

        transform.position = new Vector3(transform.position.x, anchor.position.y, transform.position.z);
        titleText.text = LanguageManager.Instance.GetTextValue(type.ToString().ToUpper());
        descriptionText.text = LanguageManager.Instance.GetTextValue("ROOM_DESCRIPTION_" + type.ToString().ToUpper());

        cardHolder.SetActive(isSelected && card != null);
        if (card != null)
        {
            cardText.text = LanguageManager.Instance.GetTextValue(card.cardInfo.TitleLanguageKey) + " x" + card.quantity;
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// No card can be used while the wheel spins.
    /// </summary>
    public void ToggleLock(bool isLocked)
    {
        useCardButton.interactable = !isLocked;
    }

    /// <summary>
    /// The use-card button: one card of the picked room is spent for extra luck until the next roll.
    /// </summary>
    public void UseCard()
    {
        GameManager.Instance.ActivePlayer.inventory.RemoveCard(card);
        GameManager.Instance.roulette.CardsBonusLuck += cardLuckBonus;
        GameManager.Instance.roulette.Generate(type);
        Show(anchor, type, true, GameManager.Instance.ActivePlayer.inventory.GetCard(type));
    }
}
