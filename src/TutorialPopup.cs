/*
 * Shows a tutorial slide in a box pinned to a top corner. Show places the box, stores the slide,
 * fills its texts and activates the object directly. Refresh() refills the texts from the stored
 * slide, and Hide deactivates without any fade or change to activePopupsNum.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : UIPopup
{
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text actionsNumberText;
    [SerializeField]
    private Text buttonText;
    [SerializeField]
    private RectTransform popupTransform;

    /// <summary>
    /// Stays null until the first Show, so Refresh() does nothing before then.
    /// </summary>
    private TutorialSlide currentSlide = null;

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }

    public override void UpdateData()
    { }

    public override void UpdateLanguage()
    { }

    public void Refresh()
    {
        if (currentSlide != null)
            Refresh(currentSlide);
    }

    private void Refresh(TutorialSlide slide)
    {
        messageText.text = slide.SlideText;

        // No counter is shown for no-exit slides or one-action slides; otherwise it shows actions
        // made over actions needed, e.g. 2 / 5.
        actionsNumberText.text = slide.HasNoExit || slide.ActionsNumberToComplete == 1 ? string.Empty : (slide.ActionsNumberMade + " / " + slide.ActionsNumberToComplete);
        buttonText.text = slide.HasNoExit ?
            SmartLocalization.LanguageManager.Instance.GetTextValue("CONTINUE") :
            SmartLocalization.LanguageManager.Instance.GetTextValue("SKIP");
    }

    public void Show(TutorialSlide slide)
    {
        // Pivot and anchors go to the same top corner, so the offset is measured from it: 50 units
        // in from the side and 80 down.
        if (slide.MirrorPosition)
        {
            popupTransform.anchorMin = new Vector2(0, 1);
            popupTransform.anchorMax = new Vector2(0, 1);
            popupTransform.pivot = new Vector2(0, 1);
            popupTransform.anchoredPosition = new Vector2(50, -80);
        }
        else
        {
            popupTransform.anchorMin = new Vector2(1, 1);
            popupTransform.anchorMax = new Vector2(1, 1);
            popupTransform.pivot = new Vector2(1, 1);
            popupTransform.anchoredPosition = new Vector2(-50, -80);
        }

        currentSlide = slide;
        Refresh(slide);

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
