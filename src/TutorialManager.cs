using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the tutorial slides in the tutorial popup as the game reports its tutorial events. The
/// tutorial runs once: it is done when every slide was shown or the player skips it.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    [SerializeField] private List<TutorialSlide> slides = new List<TutorialSlide>();
    [SerializeField] private TutorialPopup tutorialPopup;

    private TutorialSlide currentSlide;
    private List<TutorialSlide> shownSlides = new List<TutorialSlide>();

    private static TutorialManager instance;

    public static TutorialManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TutorialManager>();
            }

            return instance;
        }
    }

    private bool IsDone { get { return Utility.GetBoolPlayerPrefs("TUTORIAL_DONE", false); } set { Utility.SetBoolPlayerPrefs("TUTORIAL_DONE", value); } }

    public void OnTutorialEvent(TutorialEvent tutorialEvent)
    {
        if (IsDone)
            return;

        if (currentSlide == null)
        {
            TutorialSlide slide = slides.Find(s => s.ShowEvent == tutorialEvent && !shownSlides.Contains(s));
            if (slide != null)
            {
                Show(slide);
            }
        }
        else if (tutorialEvent == currentSlide.ActionEvent)
        {
            currentSlide.ActionsNumberMade++;
            if (currentSlide.ActionsNumberMade >= currentSlide.ActionsNumberToComplete)
            {
                ShowNext();
            }
            else
            {
                tutorialPopup.Refresh();
            }
        }
    }

    /// <summary>
    /// The popup's button: CONTINUE goes on to the next slide, SKIP ends the tutorial.
    /// </summary>
    public void OnSlideButton()
    {
        if (currentSlide.HasNoExit)
        {
            ShowNext();
        }
        else
        {
            CloseSlide();
            IsDone = true;
        }
    }

    /// <summary>
    /// A run that ends takes its open slide with it.
    /// </summary>
    public void CloseSlide()
    {
        currentSlide = null;
        tutorialPopup.Hide();
    }

    private void Show(TutorialSlide slide)
    {
        currentSlide = slide;
        shownSlides.Add(slide);
        tutorialPopup.Show(slide);
    }

    private void ShowNext()
    {
        int next = slides.IndexOf(currentSlide) + 1;
        CloseSlide();
        if (next < slides.Count && slides[next].ShowEvent == TutorialEvent.None)
        {
            Show(slides[next]);
        }
        else if (shownSlides.Count == slides.Count)
        {
            IsDone = true;
        }
    }
}
