/*
 * Base for full screens shown and hidden through a CanvasGroup, optionally fading alpha with
 * iTween. Show starts the screen's music, refreshes data through the subclass's UpdateData, sets
 * camera blur, then reveals the screen. Hide disables interaction first and deactivates the object
 * either at once or when the fade ends.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class UIScreen : MonoBehaviour, IMultilingual
{
    [SerializeField]
    protected CanvasGroup canvasGroup;
    [SerializeField]
    protected bool isBlurred;
    [SerializeField]
    protected UIScreen fallbackScreen;
    [SerializeField]
    protected SoundEntity backgroundMusic;

    [SerializeField]
    protected float showTime = 1f;
    [SerializeField]
    protected float showDelay = .2f;
    [SerializeField]
    protected float hideTime = .7f;

    protected virtual void Update()
    {
        // Escape is ignored while any popup is open, so the key only leaves the screen when
        // nothing covers it.
        if (fallbackScreen != null && UIPopup.activePopupsNum == 0 && Input.GetKeyDown(KeyCode.Escape))
        {
            UIManager.Instance.SetScreen(fallbackScreen.GetScreenType(), false);
        }
    }

    public abstract void UpdateLanguage();

    public abstract void UpdateData();

    public abstract ScreenType GetScreenType();

    public virtual void Show(bool isFading = false)
    {
        if(backgroundMusic != null)
        {
            SoundManager.PlayBackgroundMusic(backgroundMusic, null, false);
        }
        UpdateData();
        if (Settings.Blur)
        {
            UIManager.Instance.levelCamera.ToggleBlur(isBlurred);
        }
        // When hide fades are possible the object may still be active in mid fade-out, so it is
        // shown again even if already active.
        if(!gameObject.activeSelf || hideTime > 0f)
        {
            if(hideTime > 0f)
            {
                // Stopping the running tween keeps a pending fade-out from calling OnFadeOut and
                // deactivating the screen just shown.
                iTween.Stop(gameObject);
            }
            if (showTime > 0f && isFading)
            {
                // The fade starts from the current alpha, so a screen halfway out at 0.4 rises
                // from 0.4 to 1 after showDelay.
                iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", canvasGroup.alpha, "to", 1f, "delay", showDelay,
                    "time", showTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject));
            } else
            {
                canvasGroup.alpha = 1f;
            }
            canvasGroup.interactable = true;
            gameObject.SetActive(true);
        }
    }

    public virtual void Hide(bool isFading = false)
    {
        if (gameObject.activeSelf || showTime > 0f)
        {
            canvasGroup.interactable = false;
            if(showTime > 0f)
            {
                iTween.Stop(gameObject);
            }
            if (hideTime > 0f && isFading)
            {
                // Deactivation is left to OnFadeOut so the object stays visible while its alpha
                // falls.
                iTween.ValueTo(gameObject, iTween.Hash("easetype", iTween.EaseType.easeOutCubic, "from", canvasGroup.alpha, "to", 0f,
                    "time", hideTime, "onupdate", "UpdateAlpha", "onupdatetarget", gameObject, "oncomplete", "OnFadeOut", "oncompletetarget", gameObject));
            }
            else
            {
                canvasGroup.alpha = 0f;
                gameObject.SetActive(false);
            }
        }
    }

    protected void OnFadeOut()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// iTween calls this and OnFadeOut by name as its update and complete callbacks, so renaming
    /// either breaks the fades.
    /// </summary>
    protected void UpdateAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }

}
