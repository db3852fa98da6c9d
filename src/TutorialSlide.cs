using System;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// One tutorial slide: the event that shows it (None: it follows the slide before it), its text,
/// and the event the player raises ActionsNumberToComplete times to finish it.
/// </summary>
[Serializable]
public class TutorialSlide
{
    [SerializeField] private TutorialEvent showEvent;
    [SerializeField] private string textLanguageKey;
    [SerializeField] private bool hasNoExit;
    [SerializeField] private bool mirrorPosition;
    [SerializeField] private TutorialEvent actionEvent;
    [SerializeField] private int actionsNumberToComplete = 1;

    public TutorialEvent ShowEvent { get { return showEvent; } }
    public TutorialEvent ActionEvent { get { return actionEvent; } }
    public string SlideText { get { return LanguageManager.Instance.GetTextValue(textLanguageKey); } }
    public bool HasNoExit { get { return hasNoExit; } }
    public bool MirrorPosition { get { return mirrorPosition; } }
    public int ActionsNumberToComplete { get { return actionsNumberToComplete; } }
    public int ActionsNumberMade { get; set; }
}
