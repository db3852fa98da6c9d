/*
 * Shows a battle item's card image in a popup that appears with a fade and hides itself again 1.2
 * seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleItemPopup : UIPopup
{
    [SerializeField]
    private Image itemImage;

    public override void UpdateData()
    {
    }

    public override void UpdateLanguage()
    {
    }
    
    public void ShowBattleItem(Card card)
    {
        itemImage.sprite = card.cardInfo.image;
        Show(true);
        GameManager.Instance.DelayFunction(() =>
        {
            Hide(true);
        }, 1.2f);
    }
}
