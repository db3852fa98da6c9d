/*
 * Lets the player pick the head, body or legs as the battle target. Each toggle handler acts only
 * when its toggle turns on, raising a tutorial event and setting the active player's target.
 * SetTarget turns on the toggle for a given target.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectTargetPopup : UIPopup
{
    [SerializeField]
    private Toggle headToggle;
    [SerializeField]
    private Toggle bodyToggle;
    [SerializeField]
    private Toggle legsToggle;

    public override void UpdateData()
    { }

    public override void UpdateLanguage()
    { }

    public void OnSelectHead(bool isSelected)
    {
        // Calls with false, such as a toggle being turned off, are ignored.
        if (isSelected)
        {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.SwitchBattleTarget);
            GameManager.Instance.ActivePlayer.Target = TargetType.Head;
        }
    }

    public void OnSelectTorso(bool isSelected)
    {
        if (isSelected)
        {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.SwitchBattleTarget);
            GameManager.Instance.ActivePlayer.Target = TargetType.Body;
        }
    }

    public void OnSelectLegs(bool isSelected)
    {
        if (isSelected)
        {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.SwitchBattleTarget);
            GameManager.Instance.ActivePlayer.Target = TargetType.Legs;
        }
    }

    public void SetTarget(TargetType target)
    {
        switch (target)
        {
            case TargetType.Head: { headToggle.isOn = true; break; }
            case TargetType.Body: { bodyToggle.isOn = true; break; }
            // Any target other than Head or Body turns on the legs toggle.
            default: { legsToggle.isOn = true; break; }
        }
    }
}
