/*
 * Fills the large card view from a card: localized title and description, sprite at native size,
 * recycle-price tag and a type tag. Room and consumable cards get fixed type labels. Any other
 * card is treated as equipment: it is labelled by equipment type, and each stat modifier takes the
 * next free additional tag, colored by its stat type. Leftover tags are hidden, and the tag line
 * shows only when at least one modifier exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UICard : MonoBehaviour
{
    [SerializeField] private CardTag priceTag;
    [SerializeField] private CardTag typeTag;
    
    [SerializeField] private CardTag[] additionalTags;
    
    [SerializeField] private GameObject additionalTagLine;


    [SerializeField] private Text titleText;

    [SerializeField] private Image image;

    [SerializeField] private Text descriptionText;

    [SerializeField] private Color[] tagsColors;

    public void Init(Card card)
    {
        titleText.text = LanguageManager.Instance.GetTextValue(card.cardInfo.TitleLanguageKey);
        image.sprite = card.cardInfo.image;
        image.SetNativeSize();

        // Hidden by default; the first stat modifier shows it again.
        additionalTagLine.SetActive(false);
        
        priceTag.tagText.text = card.RecyclePrice + "₴";

        descriptionText.text = LanguageManager.Instance.GetTextValue(card.cardInfo.DescriptionLanguageKey);

        if (card.cardInfo.Type == CardType.Room)
        {
            typeTag.tagText.text = LanguageManager.Instance.GetTextValue("CARD_ROOM_TYPE");
        }
        else if (card.cardInfo.Type == CardType.Consumable)
        {
            typeTag.tagText.text = LanguageManager.Instance.GetTextValue("CARD_CONSUMABLE_TYPE");
        }
        else
        {
            // The cast assumes that any card which is neither room nor consumable carries an
            // EquipmentCardInfo.
            EquipmentCardInfo cardInfo = (EquipmentCardInfo) card.cardInfo;
            // The key comes from the upper-cased enum name, for example Utility becomes
            // CARD_LABEL_UTILITY.
            typeTag.tagText.text = LanguageManager.Instance.GetTextValue("CARD_LABEL_" + cardInfo.equipmentType.ToString().ToUpper());

            // A copy, so removing used tags leaves the serialized array intact. More modifiers
            // than tags would index an empty list and throw.
            List<CardTag> currentlyUsedTags = new List<CardTag>(additionalTags);

            foreach (StatModifier modifier in cardInfo.statModifiers)
            {
                currentlyUsedTags[0].tagText.text = modifier.ToString();
                // tagsColors is indexed by the stat type's integer value, so it needs an entry for
                // every stat type in enum order.
                currentlyUsedTags[0].tagText.color = UIManager.AdjustTextColorToBackground(tagsColors[(int)modifier.statType]);
                currentlyUsedTags[0].tagImage.color = tagsColors[(int)modifier.statType];
                currentlyUsedTags[0].gameObject.SetActive(true);
                currentlyUsedTags.Remove(currentlyUsedTags[0]);
                additionalTagLine.SetActive(true);
            }

            foreach (CardTag tag in currentlyUsedTags)
            {
                tag.gameObject.SetActive(false);
            }
        }
    }
}
