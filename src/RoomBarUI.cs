/*
 * Shows one room type's bar in the roulette list, with its picture, color, label and chance. The
 * Init that takes a RoomType builds a preview that cannot be clicked, uses the selected sprite
 * frame and shows no card count. The public four-argument Init makes the bar clickable, shows the
 * card quantity and links a description panel. A click records the type in
 * RouletteUI.pickedRoomType, opens the description with the card and regenerates the roulette for
 * that type.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomBarUI : MonoBehaviour
{
    [Header("- References")]

    [SerializeField] private Text probabilityText;
    [SerializeField] private Text roomLabelText;

    [SerializeField] private GameObject cardsQuantityObject;
    [SerializeField] private Text cardsQuantityText;

    [Space]

    [SerializeField] private Image roomProbabilityImage;
    [SerializeField] private Image roomNameImage;
    [SerializeField] private Image roomBackgroundImage;

    [SerializeField] private Image roomImage;

    [SerializeField] private RoomType type;

    [SerializeField] private Button button;
    [SerializeField] private Sprite selectedSprite;

    private RoomDescriptionUI roomDescription = null;

    private Card associatedCard;

    public void OnClick()
    {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.RouletteBarSelect);

        RouletteUI.pickedRoomType = type;

        // Only the four-argument Init sets roomDescription, so a preview bar shows no panel.
        if(roomDescription != null)
        {
            roomDescription.Show(transform, type, true, associatedCard);
        }

        GameManager.Instance.roulette.Generate(type);
    }

    public void OnShowDescription()
    {
        if (roomDescription != null)
        {
            roomDescription.Show(transform, type);
        }
    }

    public void Init(RoomType roomType, float probability)
    {
       Init(GameManager.Instance.roulette.GetSectorInfo(roomType), probability);
    }

    private void Init(Roulette.SectorInfo info, float probability)
    {
        roomProbabilityImage.sprite = selectedSprite;
        roomNameImage.sprite = selectedSprite;
        roomBackgroundImage.sprite = selectedSprite;

        button.enabled = false;

        cardsQuantityObject.SetActive(false);

        gameObject.SetActive(true);

        type = info.type;

        roomBackgroundImage.color = info.color;
        roomImage.sprite = info.image;

        // The "0.#" format keeps at most one decimal: 33.33 shows as "33.3%" and 50 as "50%".
        probabilityText.text = probability.ToString("0.#") + "%";

        UpdateLanguage();
    }

    public void Init(Roulette.SectorInfo info, float probability, Card roomCard, RoomDescriptionUI roomDescription)
    {
        // Unlike the preview form, this form leaves the three frame sprites as they were.
        this.roomDescription = roomDescription;

        button.enabled = true;

        cardsQuantityObject.SetActive(true);

        associatedCard = roomCard;

        // A null card shows "-"; otherwise the quantity is shown, for example "x3".
        cardsQuantityText.text = roomCard == null ? "-" : "x" + roomCard.quantity;

        gameObject.SetActive(true);

        type = info.type;

        roomBackgroundImage.color = info.color;
        roomImage.sprite = info.image;

        probabilityText.text = probability.ToString("0.#") + "%";

        UpdateLanguage();
    }

    public void UpdateLanguage()
    {
        // The label key is the enum name in upper case; for example, RoomType.Cave gives "CAVE".
        roomLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(type.ToString().ToUpper());
    }
}
