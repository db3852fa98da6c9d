/*
 * Renders one list row made of an icon, a title and a value, set up by one of several Init forms.
 * The status and passive skill forms show the icon and title. The two text forms show the title
 * and value in one of three configured colors. Each form switches on its own parts and switches
 * off the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRow : MonoBehaviour
{
    [Header("- References")]

    [SerializeField] Image image;
    [SerializeField] Text title;
    [SerializeField] Text value;

    [Header("- Settings")]

    [SerializeField] Color neutralColor;
    [SerializeField] Color positiveColor;
    [SerializeField] Color negativeColor;

    /// <summary>
    /// Enabled can only be written. No Init form turns the row back on, so a row hidden for a
    /// decayed status needs Enabled set to true before it shows again.
    /// </summary>
    public bool Enabled { set => gameObject.SetActive(value); }

    public void Init(CharacterStatus status)
    {
        if (status.IsDecayed)
        {
            gameObject.SetActive(false);

            return;
        }

        image.sprite = status.info.pic;

        image.color = status.info.picColor;

        // A status that is not permanent shows its remaining duration after the name, for example
        // " (3)".
        title.text = SmartLocalization.LanguageManager.Instance.GetTextValue(status.info.NameLanguageKey) +
                     (status.info.isPermanent ? string.Empty : " (" + status.CurrentDuration + ")");

        title.color = neutralColor;

        image.gameObject.SetActive(true);
        title.gameObject.SetActive(true);
        value.gameObject.SetActive(false);
    }

    public void Init(PassiveSkillInfo info)
    {
        image.sprite = info.pic;

        image.color = info.picColor;

        title.text = SmartLocalization.LanguageManager.Instance.GetTextValue(info.NameLanguageKey);

        title.color = neutralColor;

        image.gameObject.SetActive(true);
        title.gameObject.SetActive(true);
        value.gameObject.SetActive(false);
    }

    public void Init(string titleText, string valueText)
    {
        Init(titleText, valueText, MessageType.Neutral, true);
    }

    public void Init(string titleText, string valueText, MessageType messageType, bool addSemicolon)
    {
        // Neutral and Positive map to their own colors; any other message type falls through to
        // the negative color.
        title.color = messageType == MessageType.Neutral ? neutralColor : (messageType == MessageType.Positive ? positiveColor : negativeColor);
        value.color = messageType == MessageType.Neutral ? neutralColor : (messageType == MessageType.Positive ? positiveColor : negativeColor);

        // addSemicolon appends a colon, so "Speed" becomes "Speed:".
        title.text = titleText + (addSemicolon ? ":" : string.Empty);
        value.text = valueText;
        
        title.gameObject.SetActive(true);
        value.gameObject.SetActive(true);

        // Only this form checks for a missing image, so rows built without one must use it; the
        // other forms use image directly.
        if (image != null)
        {
            image.gameObject.SetActive(false);
        }
    }

    public void Init(string titleString, string valueString, float bonusStatsValue, float targetBonusValue = 0f)
    {
        // The sign of bonusStatsValue picks the color: -2 gives negative, 0 gives neutral and 1.5
        // gives positive.
        if (bonusStatsValue < 0f)
        {
            title.color = negativeColor;
            value.color = negativeColor;
        }
        else if (bonusStatsValue > 0f)
        {
            title.color = positiveColor;
            value.color = positiveColor;
        }
        else
        {
            title.color = neutralColor;
            value.color = neutralColor;
        }

        // A nonzero targetBonusValue marks the title with "* ", as in "* Attack:". The colon is
        // added in every case.
        title.text = (targetBonusValue != 0f ? "* " : string.Empty) + titleString + ":";
        value.text = valueString;

        image.gameObject.SetActive(false);
        title.gameObject.SetActive(true);
        value.gameObject.SetActive(true);
    }
}
