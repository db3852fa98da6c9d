/*
 * Base for popups shown and hidden on a CanvasGroup. Show refreshes the content through
 * UpdateData; if the popup is hidden or fading out, it makes it visible, optionally fading alpha
 * in with iTween through UpdateAlpha. Hide either deactivates at once or starts a fade-out whose
 * OnFadeOut deactivates it. isFadingOut marks a running fade-out.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class UIPopup : MonoBehaviour, IMultilingual
{
    [SerializeField]
    protected float showTime = 1f;
    [SerializeField]
    protected float hideTime = 0.7f;
    [SerializeField]
    protected CanvasGroup canvasGroup;
    [SerializeField]
    protected bool allowHide;
    [SerializeField]
    protected bool downScaleOnDesktop;

    /// <summary>
    /// Counts only popups with allowHide; Show and Hide change it only when the popup is shown or
    /// hidden, and a popup still fading out counts as hidden.
    /// </summary>
    public static int activePopupsNum = 0;

    /// <summary>
    /// True from the start of a fade-out until OnFadeOut or a Show that stops it; while it is set,
    /// Hide does nothing.
    /// </summary>
    private bool isFadingOut;

    public abstract void UpdateLanguage();

    public abstract void UpdateData();

    protected virtual void Update()
    {
        // Update runs only on active popups, so Escape hides, without fading, an open popup that
        // has allowHide.
        if (allowHide && Input.GetKeyDown(KeyCode.Escape))
            Hide();
    }

    public virtual void Show(bool isFading = false)
    {
        // UpdateData runs on every Show, even when the popup is already visible.
        UpdateData();
        if (!gameObject.activeSelf || isFadingOut)
        {
            // A fade-out still running is stopped, so its OnFadeOut does not hide the popup again.
            if (isFadingOut)
                iTween.Stop(gameObject);
            isFadingOut = false;

            // Fades in only when showTime is above 0 and isFading is set. Alpha is set to 0 before
            // the object is activated, so the popup doesn't appear fully opaque first.
            if (showTime > 0 && isFading)
            {
                canvasGroup.alpha = 0;
                iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", 0f, "to", 1f, "time", showTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject));
            }
            else
            {
                canvasGroup.alpha = 1;
            }

            gameObject.SetActive(true);
            if (allowHide)
                activePopupsNum++;
        }
    }

    public virtual void Hide(bool isFading = false)
    {
        if (gameObject.activeSelf && !isFadingOut)
        {
            if (hideTime > 0 && isFading)
            {
                isFadingOut = true;
                iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", 1f, "to", 0f, "time", hideTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject,
                    "oncomplete", "OnFadeOut", "oncompletetarget", gameObject));
            }
            else
            {
                gameObject.SetActive(false);
            }

            if (allowHide)
                activePopupsNum--;
        }
    }

    protected void OnFadeOut()
    {
        isFadingOut = false;
        gameObject.SetActive(false);
    }

    protected void UpdateAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }
}
