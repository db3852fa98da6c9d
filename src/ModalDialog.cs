/*
 * Builds and shows a modal question dialog. EventButtonDetails pairs a button title with an
 * optional action, and ModalDialogDetails gathers the question, an optional image, extra content
 * objects and up to four buttons. ModalDialog.Show takes these details and reuses four fixed
 * buttons. It hides the unused ones and makes every shown button hide the dialog before its own
 * action runs. Content objects are reparented into the dialog, which then owns them and destroys
 * them when it hides or shows again. Buttons ignore clicks for CLICK_DELAY seconds after each
 * Show.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System.Collections;

/// <summary>
/// A null action gives a button that only closes the dialog.
/// </summary>
public class EventButtonDetails
{
    public string buttonTitle;
    public UnityEngine.Events.UnityAction action;

    public EventButtonDetails(string text)
    {
        this.buttonTitle = text;
    }

    public EventButtonDetails(string text, UnityEngine.Events.UnityAction callback)
    {
        this.buttonTitle = text;
        this.action = callback;
    }
}

/// <summary>
/// Fields left unset stay null, and Show treats a null button2 to button4 as absent; button1Details
/// must always be set, because Show uses it without a check.
/// </summary>
public class ModalDialogDetails
{
    public GameObject[] contentObjects;
    public Sprite questionSprite;
    public string question;
    public bool isFadingIn;
    public bool isCancelAllowed;
    public EventButtonDetails button1Details;
    public EventButtonDetails button2Details;
    public EventButtonDetails button3Details;
    public EventButtonDetails button4Details;
    
    public ModalDialogDetails(string text, EventButtonDetails button1, bool isFading = false, bool isCancelAllowed = false, Sprite questionSprite = null)
    {
        this.questionSprite = questionSprite;
        isFadingIn = isFading;
        this.isCancelAllowed = isCancelAllowed;
        question = text;
        button1Details = button1;
    }

    public ModalDialogDetails(string text, EventButtonDetails button1, EventButtonDetails button2, bool isFading = false, bool isCancelAllowed = false, Sprite questionSprite = null)
    {
        this.questionSprite = questionSprite;
        isFadingIn = isFading;
        this.isCancelAllowed = isCancelAllowed;
        question = text;
        button1Details = button1;
        button2Details = button2;
    }

    public ModalDialogDetails(string text, EventButtonDetails button1, EventButtonDetails button2, EventButtonDetails button3, bool isFading = false, bool isCancelAllowed = false, Sprite questionSprite = null)
    {
        this.questionSprite = questionSprite;
        isFadingIn = isFading;
        this.isCancelAllowed = isCancelAllowed;
        question = text;
        button1Details = button1;
        button2Details = button2;
        button3Details = button3;
    }

    /// <summary>
    /// At most the first four entries are used, and any further ones are ignored.
    /// </summary>
    public ModalDialogDetails(string text, EventButtonDetails[] buttons, bool isFading = false, bool isCancelAllowed = false, Sprite questionSprite = null)
    {
        this.questionSprite = questionSprite;
        isFadingIn = isFading;
        this.isCancelAllowed = isCancelAllowed;
        question = text;
        if (buttons.Length > 0)
        {
            button1Details = buttons[0];
        }
        if (buttons.Length > 1)
        {
            button2Details = buttons[1];
        }
        if (buttons.Length > 2)
        {
            button3Details = buttons[2];
        }
        if (buttons.Length > 3)
        {
            button4Details = buttons[3];
        }
    }
}

public class ModalDialog : UIPopup
{
    /// <summary>
    /// Seconds after Show during which none of the four buttons reacts to clicks.
    /// </summary>
    private const float CLICK_DELAY = 0.35f;
    /// <summary>
    /// Objects taken over from the last Show; the dialog destroys them, so callers must not reuse
    /// them afterwards.
    /// </summary>
    private GameObject[] displayedContent;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Image questionImage;
    [SerializeField]
    private Text question;
    [SerializeField]
    private GameObject questionHolder;
    [SerializeField]
    private GameObject contentHolder;
    [SerializeField]
    private GridLayoutGroup contentGrid;
    [SerializeField]
    private Button button1;
    [SerializeField]
    private Button button2;
    [SerializeField]
    private Button button3;
    [SerializeField]
    private Button button4;
    [SerializeField]
    private Text button1Text;
    [SerializeField]
    private Text button2Text;
    [SerializeField]
    private Text button3Text;
    [SerializeField]
    private Text button4Text;

    public override void UpdateLanguage()
    {
    }

    public override void UpdateData()
    {
    }

    /// <summary>
    /// Content is destroyed before the base hide runs, so a button that closes the dialog also
    /// disposes of its content.
    /// </summary>
    public override void Hide(bool isFading = false)
    {
        if (displayedContent != null)
        {
            foreach (GameObject item in displayedContent)
            {
                Destroy(item);
            }
        }

        base.Hide(isFading);
    }

    public void Show(ModalDialogDetails details)
    {
        // Without a sprite the image is turned off entirely rather than left blank.
        if(details.questionSprite == null)
        {
            questionImage.gameObject.SetActive(false);
        }
        else
        {
            questionImage.gameObject.SetActive(true);
            questionImage.sprite = details.questionSprite;
        }

        title.text = LanguageManager.Instance.GetTextValue("TITLE_MODAL_DIALOG");

        cancelButton.interactable = details.isCancelAllowed;
        // An open dialog shown again keeps the count of hideable popups true.
        if (gameObject.activeSelf && allowHide != details.isCancelAllowed)
            activePopupsNum += details.isCancelAllowed ? 1 : -1;
        allowHide = details.isCancelAllowed;
        // The content grid has 4 columns when the screen is wider than tall and 2 otherwise.
        contentGrid.constraintCount = Screen.width > Screen.height ? 4 : 2;

        // A second Show while the dialog is open first disposes of the earlier content.
        if (displayedContent != null)
        {
            foreach (GameObject item in displayedContent)
            {
                Destroy(item);
            }
        }

        contentHolder.SetActive(false);
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        button4.gameObject.SetActive(false);

        // The question row shows only when there is text to display.
        questionHolder.SetActive(!string.IsNullOrEmpty(details.question));
        question.text = details.question;       

        if (details.contentObjects != null)
        {
            displayedContent = new GameObject[details.contentObjects.Length];

            for (int i = 0; i < details.contentObjects.Length; i++)
            {
                // Passing false keeps each object's local layout, so the grid places it and not
                // its old world position.
                details.contentObjects[i].transform.SetParent(contentHolder.transform, false);
                displayedContent[i] = details.contentObjects[i];
            }

            contentHolder.gameObject.SetActive(true);
        }

        // Disabling the Button components, while their objects stay active, blocks clicks until
        // EnableButtons re-enables them.
        button1.enabled = false;
        button2.enabled = false;
        button3.enabled = false;
        button4.enabled = false;

        // Button1 is always shown. Its old listeners are cleared each time so actions from an
        // earlier Show don't carry over.
        button1Text.text = details.button1Details.buttonTitle;
        button1.gameObject.SetActive(true);
        button1.onClick.RemoveAllListeners();
        // The hide listener is added before the caller's action, so the dialog has already closed
        // and destroyed its content when that action runs.
        button1.onClick.AddListener(() =>
        {
            Hide();
        });
        if(details.button1Details.action!=null)
            button1.onClick.AddListener(details.button1Details.action);
        
        // Buttons 2 to 4 follow the same pattern but appear only when their details are set.
        if(details.button2Details != null)
        {
            button2.onClick.RemoveAllListeners();
            button2.onClick.AddListener(() =>
            {
                Hide();
            });
            if(details.button2Details.action != null)
                button2.onClick.AddListener(details.button2Details.action);
            button2Text.text = details.button2Details.buttonTitle;
            button2.gameObject.SetActive(true);
        }

        if(details.button3Details != null)
        {
            button3.onClick.RemoveAllListeners();
            button3.onClick.AddListener(() =>
            {
                Hide();
            });
            if (details.button3Details.action != null)
                button3.onClick.AddListener(details.button3Details.action);
            button3Text.text = details.button3Details.buttonTitle;
            button3.gameObject.SetActive(true);
        }

        if (details.button4Details != null)
        {
            button4.onClick.RemoveAllListeners();
            button4.onClick.AddListener(() =>
            {
                Hide();
            });
            if (details.button4Details.action != null)
                button4.onClick.AddListener(details.button4Details.action);
            button4Text.text = details.button4Details.buttonTitle;
            button4.gameObject.SetActive(true);
        }

        // Runs the base Show overload with the fade flag after all content and buttons are in
        // place.
        Show(details.isFadingIn);
        // Each Show starts its own delay, so an earlier delay can enable the buttons sooner after
        // a quick second Show.
        StartCoroutine(EnableButtons());
    }

    /// <summary>
    /// Enables all four buttons after the delay, even hidden ones, which stay inactive and so still
    /// ignore clicks.
    /// </summary>
    private IEnumerator EnableButtons()
    {
        yield return new WaitForSeconds(CLICK_DELAY);
        button1.enabled = true;
        button2.enabled = true;
        button3.enabled = true;
        button4.enabled = true;
    }
}
