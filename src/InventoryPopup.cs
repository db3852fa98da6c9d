/*
 * Shows the active player's inventory in two views, the equipment grid and the general grid. Both
 * views are bound to the same inventory object each time the popup refreshes. Menu or Tab closes
 * the popup, but only while it may be hidden. As an IAdaptiveUI, it swaps grid columns, panel size
 * and action padding when the screen orientation changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryPopup : UIPopup, IAdaptiveUI
{
    [SerializeField]
    private Text inventoryLabelText;
    [SerializeField]
    private Text filterAllText;
    [SerializeField]
    private Text filterItemsText;
    [SerializeField]
    private Text filterEquipText;
    [SerializeField]
    private Text filterCardsText;

    [SerializeField]
    private UIInventory playerEquipmentInventory;
    [SerializeField]
    private UIInventory playerInventory;
    [SerializeField]
    private GridLayoutGroup inventoryGridLayoutGroup;
    [SerializeField]
    private GridLayoutGroup inventoryEquipGridLayoutGroup;
    [SerializeField]
    private RectTransform contentTransform;    
    [SerializeField]
    private VerticalLayoutGroup actionLayoutGroup;
    
    /// <summary>
    /// Keeps the base per-frame handling and adds keyboard closing on top of it.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Closing by key follows the same allowHide flag that governs other ways of hiding the
        // popup.
        if (allowHide)
        {
            if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Tab))
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// Both views get the same inventory, so they are two presentations of one item list. The
    /// player is looked up again on every refresh, so a change of ActivePlayer is picked up the
    /// next time the popup refreshes.
    /// </summary>
    public override void UpdateData()
    {
        playerEquipmentInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);
        playerInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);

        playerInventory.UpdateInventory();
        playerEquipmentInventory.UpdateInventory();
    }

    public override void UpdateLanguage()
    {
        inventoryLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("LABEL_INVENTORY_POPUP");
        filterAllText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("INVENTORY_FILTER_ALL");
        filterItemsText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("INVENTORY_FILTER_ITEMS");
        filterEquipText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("INVENTORY_FILTER_EQUIP");
        filterCardsText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("INVENTORY_FILTER_CARDS");

        // The child inventories localize their own texts after the popup's labels are set.
        playerInventory.UpdateLanguage();
        playerEquipmentInventory.UpdateLanguage();
    }

    /// <summary>
    /// Landscape uses 6 grid columns in a wider, shorter panel (1340 x 895) with tighter action
    /// padding.
    /// </summary>
    public void SwitchToLandscape()
    {
        inventoryGridLayoutGroup.constraintCount = 6;
        inventoryEquipGridLayoutGroup.constraintCount = 6;
        contentTransform.sizeDelta = new Vector2(1340, 895);
        actionLayoutGroup.padding.top = 25;
        actionLayoutGroup.padding.bottom = 10;
    }

    /// <summary>
    /// Portrait uses 4 columns in a narrower, taller panel (1035 x 1200) with 55 padding above and
    /// below the actions.
    /// </summary>
    public void SwitchToPortrait()
    {
        inventoryGridLayoutGroup.constraintCount = 4;
        inventoryEquipGridLayoutGroup.constraintCount = 4;
        contentTransform.sizeDelta = new Vector2(1035, 1200);
        actionLayoutGroup.padding.top = 55;
        actionLayoutGroup.padding.bottom = 55;
    }
}
