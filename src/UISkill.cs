/*
 * Drives one node of a skill tree: it reads its SkillInfo from the Spawner and colors itself as
 * learned, available or locked from the active player's skills and its parent node. Level pips and
 * the cost of the next level are shown too. Learning and selecting also recolor the UIConnection
 * line to the parent, which AddConnection creates and those paths rely on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISkill : MonoBehaviour
{
    [SerializeField]
    private SkillType skillType;

    [HideInInspector]
    public SkillInfo skillInfo;

    [SerializeField]
    public UISkill parentSkill;

    [SerializeField]
    private Image buttonRenderer;
    [SerializeField]
    private Image imageRenderer;
    [SerializeField]
    private Image frameRenderer;
    [SerializeField]
    private Image[] levelRenderers;

    [SerializeField]
    private Color buttonColor;
    [SerializeField]
    private Color lightGrayscaleColor;
    [SerializeField]
    private Color darkGrayscaleColor;
    [SerializeField]
    private Color lineDeselectColor;

    [SerializeField]
    private GameObject pointsHolder;
    [SerializeField]
    private Image pointsImage;
    [SerializeField]
    private Image pointsBorder;
    [SerializeField]
    private Text pointsText;

    /// <summary>
    /// Counts learned levels from 0; LevelUp sets it and the public Learn advances it by one.
    /// </summary>
    private int level;
    private UIConnection connectionToParent;
    private bool isLearned;

    public Action<UISkill> onSelectCallback;

    public SkillType SkillType
    {
        get
        {
            return skillType;
        }
    }

    public bool IsActive
    {
        get
        {
            return skillInfo.IsSkillActive;
        }
    }

    public bool IsLearned
    {
        get
        {
            return isLearned;
        }
    }

    public void AddConnection(Transform holder)
    {
        if(parentSkill != null)
        {
            // Only child nodes get a line, drawn from the parent's world position to this node's.
            connectionToParent = Instantiate(PrefabManager.Instance.connectionPrefab, holder, true).GetComponent<UIConnection>();
            connectionToParent.Generate(parentSkill.transform.position, this.transform.position);
        }
    }

    public void ResetSkill()
    {
        isLearned = false;
        level = 0;
        if(connectionToParent != null)
        {
            connectionToParent.ResetConnection(lineDeselectColor);
        }
    }

    public void Init() 
    {
        skillInfo = Spawner.Instance.GetSkillInfo(this.SkillType);
        imageRenderer.sprite = skillInfo.pic;
        Deselect();
        foreach (Image levelRenderer in levelRenderers)
        {
            levelRenderer.enabled = false;
        }

        // Pips appear only for multi-level skills, one dimmed pip per possible level.
        if (skillInfo.MaxLevel > 1)
        {
            for (int i = 0; i < skillInfo.MaxLevel; i++)
            {
                levelRenderers[i].color = new Color(0.6f, 0.6f, 0.6f, 0.5f);
                levelRenderers[i].enabled = true;
            }
        }

        // A skill the player lacks counts as level 0, so the cost shown below is for level 1.
        int playerSkillLevel = GameManager.Instance.ActivePlayer.GetSkill(this.SkillType) == null ? 0 : GameManager.Instance.ActivePlayer.GetSkill(this.SkillType).level;
        if (GameManager.Instance.ActivePlayer.HasSkill(this.SkillType))
        {
            Learn(playerSkillLevel);
        }
        else if (parentSkill == null || GameManager.Instance.ActivePlayer.HasSkill(parentSkill.SkillType))
        {
            // Light gray marks a skill that can be learned now because it is a root or its parent
            // is owned; dark gray means locked.
            imageRenderer.color = lightGrayscaleColor;
            buttonRenderer.color = lightGrayscaleColor;
            pointsImage.color = lightGrayscaleColor;
        }
        else
        {
            imageRenderer.color = darkGrayscaleColor;
            buttonRenderer.color = darkGrayscaleColor;
            pointsImage.color = darkGrayscaleColor;
        }

        // At max level there is nothing left to buy, so the cost badge is hidden.
        if (skillInfo.MaxLevel == playerSkillLevel)
        {
            pointsHolder.SetActive(false);
        }
        else
        {
            pointsText.text = skillInfo.SkillPointsNeeded(playerSkillLevel + 1).ToString();
            pointsHolder.SetActive(true);
            // The cost reads bright only when points suffice and the parent node is learned;
            // parentSkill.isLearned reflects the parent's Init only if that ran first.
            if (GameManager.Instance.ActivePlayer.SkillPoints >= skillInfo.SkillPointsNeeded(playerSkillLevel + 1)
                && (parentSkill == null || parentSkill.isLearned))
            {
                pointsText.color = new Color(0.7f, 0.7f, 0.7f, 1f);
            }
            else
            {
                pointsText.color = new Color(0.35f, 0.35f, 0.35f, 1f);
            }
        }
    }

    /// <summary>
    /// Advances one level, for example level 2 calls Learn(3), which lights pips 0 to 2.
    /// </summary>
    public void Learn()
    {
        Learn(level + 1);        
    }

    private void Learn(int toLevel)
    {
        // Colors switch to the learned look only on the first learn; later calls just add levels.
        if (!isLearned)
        {
            isLearned = true;
            buttonRenderer.color = buttonColor;
            pointsImage.color = buttonColor;
            imageRenderer.color = skillInfo.picColor;

            // The line to the parent is colored only when both ends are learned.
            if (parentSkill != null && parentSkill.IsLearned)
            {
                connectionToParent.Learn(buttonColor);
            }
        }

        LevelUp(toLevel);
    }

    private void LevelUp(int toLevel)
    {
        // Pips below toLevel are brightened; higher pips keep their dimmed Init color.
        for (int i = 0; i < toLevel; i++)
        {
            levelRenderers[i].color = new Color(0.8f, 0.8f, 0.8f, 1f);
        }
        level = toLevel;
    }

    public void Deselect()
    {
        frameRenderer.enabled = false;
        pointsBorder.enabled = false;

        if(parentSkill != null && parentSkill.IsLearned)
        {
            connectionToParent.Deselect(buttonColor, lineDeselectColor);
        }
    }

    public void Select()
    {
        frameRenderer.enabled = true;
        pointsBorder.enabled = true;
        // The callback must be assigned before Select, since it is invoked without a null check.
        onSelectCallback(this);


        // The line is highlighted only toward a skill that is available but not yet learned.
        if (parentSkill != null && parentSkill.IsLearned && !IsLearned)
        {
            connectionToParent.Select();
        }
    }
}
