/*
 * A single clickable tile used by UIInventory. It can show an inventory card with quantity,
 * durability and a price label, a room card, or an empty slot with a dimmed placeholder sprite.
 * Clicks go to the callback passed to the last Init call, and selection swaps the background
 * between selectColor and the last background colour given to Init.
 */
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMiniCard : MonoBehaviour
{
    [SerializeField] Button button;
    [SerializeField] Image cardImage;
    [SerializeField] Image backgroundImage;
    [SerializeField] Text cardText;
    System.Action<UIMiniCard> onClickAction;

    [SerializeField] Color selectColor;
    Color regularColor;
    bool isSelected;

    [SerializeField] GameObject quantityTag;
    [SerializeField] Text quantityText;
    [SerializeField] Text priceText;

    [SerializeField] GameObject durabilityHolder;
    [SerializeField] Image durabilityImage;

    [SerializeField] bool setNativeSize;
    [SerializeField] bool isSelectable;

    /// <summary>
    /// The getter reads the button, so the setter's colour lines see the new value. A
    /// non-interactable tile draws its image and quantity at half alpha.
    /// </summary>
    public bool Interactable
    {
        get { return button.interactable; }
        set 
        { 
            button.interactable = value;
            cardImage.color = Interactable ? Color.white : new Color(1f, 1f, 1f, 0.5f);
            quantityText.color = Interactable ? Color.white : new Color(1f, 1f, 1f, 0.5f);
        }
    }

    /// <summary>
    /// A null card produces an empty padding tile with the image and quantity hidden. A tile that
    /// is still selected keeps selectColor, but regularColor is updated for the next Deselect.
    /// </summary>
    public void InitInventoryCard(Card card, Color backgroundColor, Action<UIMiniCard> onClickAction = null, int price = 0, bool showQuantity = true)
    {
        cardImage.color = Color.white;
        this.Card = card;

        backgroundImage.color = isSelected ? selectColor : backgroundColor;
        regularColor = backgroundColor;

        this.onClickAction = onClickAction;

        cardImage.enabled = true;

        if (Card == null)
        {
            quantityText.enabled = false;
            cardImage.enabled = false;
        }
        else
        {
            cardImage.enabled = true;
            cardImage.sprite = Card.cardInfo.image;

            if(setNativeSize)
                cardImage.SetNativeSize();

            // The quantity is shown only for stackable cards when showQuantity is set, which
            // UIInventory ties to stackItems.
            quantityText.enabled = card.cardInfo.isStackable && showQuantity;

            quantityText.text = card.quantity.ToString();

            // Image.fillAmount takes a 0 to 1 fraction, so card.durability is used directly as the
            // fill.
            if(card.cardInfo.Type == CardType.Equipment && ((EquipmentCardInfo)card.cardInfo).isDurable)
            {
                durabilityHolder.SetActive(true);
                durabilityImage.fillAmount = card.durability;
            }
            else if(durabilityHolder != null)
            {
                durabilityHolder.SetActive(false);
            }
        }

        // The label needs both a card and a title Text, so padding tiles keep whatever label they
        // had.
        if (cardText != null && card != null)
        {
            SetLabel(card, price);
        }
    }

    /// <summary>
    /// Only the card, sprite and callback are set. Background, quantity and durability keep their
    /// previous state.
    /// </summary>
    public void InitRoomCard(Card card, Action<UIMiniCard> onClickAction = null)
    {
        cardImage.color = Color.white;
        this.Card = card;
        cardImage.sprite = card.cardInfo.image;
        this.onClickAction = onClickAction;
    }

    public void InitEmptyCard(Sprite image, Color backgroundColor, Action<UIMiniCard> onClickAction = null)
    {
        Card = null;
        cardImage.sprite = image;
        if (durabilityHolder != null)
            durabilityHolder.SetActive(false);

        backgroundImage.color = isSelected ? selectColor : backgroundColor;
        quantityText.enabled = false;
        regularColor = backgroundColor;

        this.onClickAction = onClickAction;

        cardImage.enabled = image == null ? false : true;

        if(image != null)
        {
            // The placeholder is drawn black at alpha 50/255, about 20% opacity.
            cardImage.color = new Color(0, 0, 0, 50f / 255f);
            cardImage.SetNativeSize();
        }
    }

    /// <summary>
    /// Nothing is written, including the title, unless the quantity tag, quantity text and price
    /// text are all assigned.
    /// </summary>
    public void SetLabel(Card card, int price = 0)
    {
        if (quantityTag != null && quantityText != null && priceText != null)
        {
            quantityTag.SetActive(card.cardInfo.isStackable);

            priceText.text = price + "₴";
            quantityText.text = "x" + card.quantity;

            cardText.text = LanguageManager.Instance.GetTextValue(card.cardInfo.TitleLanguageKey);
        }
    }

    public Card Card { get; private set; }

    public void OnClick()
    {
        if(onClickAction != null)
        {
            onClickAction.Invoke(this);
        }
    }

    /// <summary>
    /// Tiles that are not selectable ignore selection. A selected tile shows only an outline,
    /// because the fill is turned off, in selectColor.
    /// </summary>
    public void Select()
    {
        if(!isSelectable)
        {
            return;
        }

        isSelected = true;
        backgroundImage.fillCenter = false;
        backgroundImage.color = selectColor;
    }

    public void Deselect()
    {
        if(!isSelectable)
        {
            return;
        }

        isSelected = false;
        backgroundImage.fillCenter = true;
        backgroundImage.color = regularColor;
    }
}
