/*
 * Drives the skill tree popup: the skill nodes, the info panel for the selected node and the learn
 * button. Awake, guarded by isInitialized, links each node's select callback to SelectSkill and
 * adds each node's connection under connectionsHolder once. UpdateData runs that setup if needed,
 * refreshes the point count and every node, then reselects the current node to rebuild the panel.
 * LearnSkill asks the active player to learn the selected skill and finishes with UpdateData in
 * every case.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillsPopup : UIPopup
{
    /// <summary>
    /// Set by Refresh from all child UISkill components, inactive ones included; it is kept in the
    /// serialized data and hidden in the Inspector.
    /// </summary>
    [SerializeField][HideInInspector]
    private UISkill[] uiSkills;
    [SerializeField]
    private Transform connectionsHolder;
    [SerializeField]
    private Text pointsText;
    [SerializeField]
    private Text skillNameText;
    [SerializeField]
    private Text skillDescriptionText;
    [SerializeField]
    private Button learnButton;
    [SerializeField]
    private Text learnButtonText;
    [SerializeField]
    private Text learnButtonCaptionText;
    [SerializeField]
    private GameObject skillPropertiesHolder;
    [SerializeField]
    private Text[] skillPropertiesText;
    [SerializeField]
    private UIRow[] levelRows;

    /// <summary>
    /// Null means nothing is selected; the value survives UpdateData calls, which reselect it.
    /// </summary>
    private UISkill selectedSkill = null;

    [SerializeField]
    private Text skillsLabelText;
    [SerializeField]
    private Text pointsLabelText;

    /// <summary>
    /// Awake runs both from Unity and from UpdateData. Without this flag, every call would
    /// subscribe SelectSkill and add connections again, so one click would select twice.
    /// </summary>
    private bool isInitialized = false;

    public void Refresh()
    {
        uiSkills = GetComponentsInChildren<UISkill>(true);
    }

    public override void UpdateLanguage()
    {
        skillsLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("LABEL_SKILLS_POPUP");

        learnButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("LEARN");
        pointsLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("LABEL_POINTS") + ":";

        // Only the selected skill's name and description are re-localized here. Property lines,
        // level rows and the no-selection texts keep their old language until the next
        // SelectSkill.
        if (selectedSkill != null)
        {
            skillNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.NameLanguageKey);
            skillDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.DescriptionLanguageKey);
        }
    }

    public override void UpdateData()
    {
        // Show calls UpdateData before activating the popup, which can come before Unity's Awake
        // on a popup that was never active. This call runs the one-time setup first.
        Awake();

        pointsText.text = GameManager.Instance.ActivePlayer.SkillPoints.ToString();

        foreach (UISkill skill in uiSkills)
            skill.Init();

        // Passing the current selection again skips its Deselect and only rebuilds the panel with
        // fresh points and levels.
        SelectSkill(selectedSkill);
    }

    public override void Show(bool isFading = false)
    {
        base.Show(isFading);
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.SkillsTreeOpened);
    }

    void Awake()
    {
        if (!isInitialized)
        {
            isInitialized = true;
            foreach (UISkill skill in uiSkills)
            {
                skill.onSelectCallback += SelectSkill;
                skill.AddConnection(connectionsHolder);
            }
        }
    }

    /// <summary>
    /// Clears the selection, returning the panel to the general skill text with the learn button
    /// hidden.
    /// </summary>
    public void DeselectSkill()
    {
        SelectSkill(null);
    }

    /// <summary>
    /// Only calls ResetSkill on each node; neither the points nor the info panel are refreshed
    /// here.
    /// </summary>
    public void ResetSkills()
    {
        foreach (UISkill skill in uiSkills)
            skill.ResetSkill();
    }

    private void SelectSkill(UISkill selectedSkill)
    {
        if (this.selectedSkill != null && this.selectedSkill != selectedSkill)  // if skill was previously selected and we're selecting new and not deselecting anything
        {
            this.selectedSkill.Deselect();
        }

        this.selectedSkill = selectedSkill;

        if (selectedSkill == null)  // deselect - hide all info
        {
            skillPropertiesHolder.SetActive(false);
            learnButton.interactable = false;
            learnButton.gameObject.SetActive(false);
            skillNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_SELECT_SKILL");
            skillDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_GENERAL_DESCRIPTION");
            for (int i = 0; i < skillPropertiesText.Length; i++)
                skillPropertiesText[i].enabled = false;
            for (int i = 0; i < levelRows.Length; i++)
                levelRows[i].Enabled = false;
        }
        else // show info about selected skill
        {
            skillPropertiesHolder.SetActive(true);
            skillNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.NameLanguageKey);
            skillDescriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.DescriptionLanguageKey);

            // Every property line and level row is hidden first, so rows left over from a skill
            // with more levels don't stay visible. Only the ones this skill uses are shown again.
            for (int i = 0; i < skillPropertiesText.Length; i++)
                skillPropertiesText[i].enabled = false;
            for (int i = 0; i < levelRows.Length; i++)
                levelRows[i].Enabled = false;

            if (selectedSkill.IsActive)
            {
                // A node reporting IsActive must carry an ActiveSkillInfo, or this cast throws.
                ActiveSkillInfo activeSkillInfo = (ActiveSkillInfo)selectedSkill.skillInfo;

                skillPropertiesText[0].text = SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_ACTIVE");
                if (activeSkillInfo.isAffectedByEvasion)
                {
                    skillPropertiesText[1].text = "* " + SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_AFFECTED_BY_EVASION");
                    skillPropertiesText[1].enabled = true;
                }
                if (activeSkillInfo.isAffectedByWeaponAccuracy)
                {
                    skillPropertiesText[2].text = "* " + SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_AFFECTED_BY_WEAPON");
                    skillPropertiesText[2].enabled = true;
                }

                // levelRows and skillLevels each need at least MaxLevel entries, and row i
                // describes level i + 1.
                for (int i = 0; i < activeSkillInfo.MaxLevel; i++)
                {
                    levelRows[i].Enabled = true;

                    string levelDescription = activeSkillInfo.skillLevels[i].pointsPrice + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_POINT_SHORT");
                    // Chance is listed for level 1 and afterwards only where it changes: chances
                    // 50, 50, 70 show it on levels 1 and 3 only. Cooldown below follows the same
                    // rule.
                    if (i == 0 || activeSkillInfo.skillLevels[i].successChance != activeSkillInfo.skillLevels[i - 1].successChance)
                        levelDescription += ", " + SmartLocalization.LanguageManager.Instance.GetTextValue("CHANCE") + ": " + activeSkillInfo.skillLevels[i].successChance + "%";
                    if (i == 0 || activeSkillInfo.skillLevels[i].coolDown != activeSkillInfo.skillLevels[i - 1].coolDown)
                        levelDescription += ", " + SmartLocalization.LanguageManager.Instance.GetTextValue("COOLDOWN") + ": " + activeSkillInfo.skillLevels[i].coolDown;

                    // The row of the level the player has learned is marked Positive and the rest
                    // DontCare; with the skill unlearned, every row is DontCare.
                    LearnedSkill learnedSkill = GameManager.Instance.ActivePlayer.GetSkill(activeSkillInfo.type);
                    // Extra per-level text is added only when a key exists for that level,
                    // numbered from 1.
                    if (SmartLocalization.LanguageManager.Instance.HasKey(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1)))
                        levelDescription += ", " + SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1));

                    levelRows[i].Init(
                        SmartLocalization.LanguageManager.Instance.GetTextValue("LEVEL") + " " + (i + 1),
                        levelDescription,
                        (learnedSkill != null && learnedSkill.level == i + 1) ? MessageType.Positive : MessageType.DontCare,
                        true);
                }
            }
            else
            {
                skillPropertiesText[0].text = SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_PASSIVE");

                for (int i = 0; i < selectedSkill.skillInfo.MaxLevel; i++)
                {
                    string levelDescription = selectedSkill.skillInfo.skillLevels[i].pointsPrice + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_POINT_SHORT");
                    LearnedSkill learnedSkill = GameManager.Instance.ActivePlayer.GetSkill(selectedSkill.skillInfo.type);

                    // Each modifier is printed with a sign or *, then a percent for Accuracy,
                    // CritChance, Luck and Evasion, then the lower-cased localized stat name.
                    foreach (StatModifier statModifier in selectedSkill.skillInfo.skillLevels[i].statModifiers)
                    {
                        // On level 1, or when GetStatModifier for index i returns null, the full
                        // value is printed, e.g. +2 before the stat name. Otherwise the difference
                        // from that modifier's value is printed. A negative number gets no added
                        // sign because it already carries a minus.
                        if (i == 0 || selectedSkill.skillInfo.GetStatModifier(statModifier.statType, i) == null)    // if previous value hasn't been printed
                            levelDescription += ", " + (statModifier.isMultiplier ? "*" : statModifier.value > 0 ? "+" : string.Empty) + statModifier.value +
                                (statModifier.statType == StatType.Accuracy || statModifier.statType == StatType.CritChance || statModifier.statType == StatType.Luck || statModifier.statType == StatType.Evasion ? "%" : string.Empty) + " " +
                                SmartLocalization.LanguageManager.Instance.GetTextValue(statModifier.statType.ToString().ToUpper()).ToLower();
                        else
                        {
                            float previousValue = selectedSkill.skillInfo.GetStatModifier(statModifier.statType, i).value;
                            // With a value of 2 from that lookup and 5 on this level, the text
                            // shows +3; an equal value adds nothing for that stat.
                            if (previousValue != statModifier.value)   // if previous level modifier was different from this one
                                levelDescription += ", " + (statModifier.isMultiplier ? "*" : statModifier.value - previousValue > 0 ? "+" : string.Empty) + (statModifier.value - previousValue) +
                                (statModifier.statType == StatType.Accuracy || statModifier.statType == StatType.CritChance || statModifier.statType == StatType.Luck || statModifier.statType == StatType.Evasion ? "%" : string.Empty) + " " +
                                SmartLocalization.LanguageManager.Instance.GetTextValue(statModifier.statType.ToString().ToUpper()).ToLower();
                        }
                    }

                    if (SmartLocalization.LanguageManager.Instance.HasKey(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1)))
                        levelDescription += ", " + SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.LevelDescriptionLanguageKey(i + 1));

                    levelRows[i].Enabled = true;
                    levelRows[i].Init(
                        SmartLocalization.LanguageManager.Instance.GetTextValue("LEVEL") + " " + (i + 1),
                        levelDescription,
                        (learnedSkill != null && learnedSkill.level == i + 1) ? MessageType.Positive : MessageType.DontCare,
                        true);
                }
            }
            
            // The active or passive label line is shown for every selected skill.
            skillPropertiesText[0].enabled = true;

            LearnedSkill learnedSkillInfo = GameManager.Instance.ActivePlayer.GetSkill(selectedSkill.SkillType);
            // An unlearned skill starts at level 1; a skill learned at level 2 would next learn
            // level 3.
            int levelToLearn = learnedSkillInfo == null ? 1 : learnedSkillInfo.level + 1;

            // The button hides only once the learned level has reached MaxLevel: MaxLevel 3 with
            // level 3 learned gives levelToLearn 4, which is above 3.
            learnButton.gameObject.SetActive(!(selectedSkill.IsLearned && levelToLearn > selectedSkill.skillInfo.MaxLevel));
            // The button can be pressed only with enough points for that next level and with
            // either no parent or a learned parent.
            learnButton.interactable = GameManager.Instance.ActivePlayer.SkillPoints >= selectedSkill.skillInfo.SkillPointsNeeded(levelToLearn) &&
                (selectedSkill.parentSkill == null || selectedSkill.parentSkill.IsLearned);
            // A locked parent takes priority in the caption over missing points; with neither, the
            // caption is empty.
            if (selectedSkill.parentSkill != null && !selectedSkill.parentSkill.IsLearned)
                learnButtonCaptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_UNLOCK_PARENT");
            else if (GameManager.Instance.ActivePlayer.SkillPoints < selectedSkill.skillInfo.SkillPointsNeeded(levelToLearn))
                learnButtonCaptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SKILL_NOT_ENOUGH_POINTS");
            else
                learnButtonCaptionText.text = string.Empty;
        }
    }

    /// <summary>
    /// Nothing is learned when there is no selection or when the player's LearnSkill returns false,
    /// yet UpdateData still runs in every case.
    /// </summary>
    public void LearnSkill()
    {
        if (selectedSkill != null && GameManager.Instance.ActivePlayer.LearnSkill(selectedSkill))
        {
            SoundManager.Play(GameManager.Instance.learnSkillSound);
            // The level in the message is read after the player's LearnSkill, so it is the newly
            // reached level.
            UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_LEARNED_SKILL",
                                                               new string[]
                                                               {
                                                                 SmartLocalization.LanguageManager.Instance.GetTextValue(selectedSkill.skillInfo.NameLanguageKey).ToLower(),
                                                                 GameManager.Instance.ActivePlayer.GetSkill(selectedSkill.SkillType).level.ToString()
                                                               },
                                                               MessageType.Positive));
            selectedSkill.Learn();
        }
        UpdateData();
    }
}
