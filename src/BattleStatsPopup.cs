/*
 * Fills and places a stats popup for one battle character. Init stores the character, and
 * UpdateData then writes its localized name and rebuilds its stat and trait rows through the
 * StatsPopup helpers. UpdatePosition attaches the popup to that character and sets its pivot,
 * mirroring and offset from the screen's orientation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleStatsPopup : StatsPopup
{
    [SerializeField]
    private Transform statsTransform;
    [SerializeField]
    private Transform traitsTransform;
    [SerializeField]
    private Text titleText;
    private Character owner;
    /// <summary>
    /// Row lists are kept between updates and passed by ref to the inherited helpers, which may
    /// replace them.
    /// </summary>
    private List<UIRow> statRows = new List<UIRow>();
    private List<UIRow> traitRows = new List<UIRow>();

    public override void UpdateLanguage()
    {
        // The title is a localized name, so a language change simply rebuilds everything.
        UpdateData();
    }

    public override void UpdateData()
    {
        // Nothing is drawn until Init has supplied an owner.
        if (owner == null)
            return;

        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(owner.NameLanguageKey);
        UpdateStats(owner, ref statRows, statsTransform, true);
        UpdateTraits(owner, ref traitRows, traitsTransform);
    }

    public void Init(Character owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Requires Init first, since owner is used without a null check.
    /// </summary>
    public void UpdatePosition()
    {
        transform.SetParent(owner.transform, false);
        // Pivot y is 1 (top) in landscape and 0 (bottom) in portrait.
        GetComponent<RectTransform>().pivot = new Vector2(0.5f, Screen.width > Screen.height ? 1 : 0);
        // X scale is -0.1 unless the owner faces Left, which mirrors the popup horizontally.
        transform.localScale = new Vector3(owner.RoomOrientation == Direction.Left ? 0.1f : -0.1f, 0.1f, 0.1f);
        transform.localPosition = Screen.width > Screen.height ? new Vector3(-40, 70) : new Vector3(0, 65);
    }
}
