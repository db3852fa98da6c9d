/*
 * Shows the room the roulette rolled, using its upper-cased name as the localization key and the
 * roulette's sector image; a language change waits for the next UpdateData.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomRolledPopup : UIPopup
{
    [SerializeField]
    private Image roomImage;
    [SerializeField]
    private Text roomName;

    public override void UpdateData()
    {
        roomName.text = SmartLocalization.LanguageManager.Instance.GetTextValue(Roulette.rolledRoom.ToString().ToUpper());
        roomImage.sprite = GameManager.Instance.roulette.GetSectorInfo(Roulette.rolledRoom).image;
    }

    public override void UpdateLanguage()
    { }
}
