/*
 * Runs the shop screen, where the player's inventory sits beside the shop's stock and a
 * highlighted offer view. UpdateData binds the shop and highlight views to the static
 * shopInventory and the player view to the active player's inventory, then refreshes all three.
 * That field must be assigned before the screen updates, and Back clears it on leaving. The
 * orientation switches replace a runtime-added layout group on the content object and swap
 * spacings, paddings and widths between the player and shop panels.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a shop screen.
/// </summary>
public class ShopUI : UIScreen, IAdaptiveUI
{
    [SerializeField] private UIInventory playerInventoryUI;
    [SerializeField] private UIInventory shopInventoryUI;
    [SerializeField] private UIInventory highlightInventoryUI;
    [SerializeField] private Text backButtonText;
    [SerializeField] private Text youText;
    [SerializeField] private Text shopText;
    [SerializeField] private Text bestOfferText;
    [SerializeField] private GameObject contentGameObject;
    [SerializeField] private LayoutElement playerContent;
    [SerializeField] private VerticalLayoutGroup playerPanel;
    [SerializeField] private HorizontalLayoutGroup playerPanelLayoutGroup;
    [SerializeField] private VerticalLayoutGroup shopContent;
    [SerializeField] private LayoutElement playerPanelElement;

    private VerticalLayoutGroup verticalLayoutGroup;
    private HorizontalLayoutGroup horizontalLayoutGroup;
    /// <summary>
    /// Static, so it is shared across instances; it is read by UpdateData and set to null by Back.
    /// </summary>
    public static ShopInventory shopInventory;

    #region UI_UPDATE
    public void SwitchToLandscape()
    {
        if (verticalLayoutGroup != null)
        {
            // DestroyImmediate removes the vertical group at once, so AddComponent below does not
            // find a second layout group still attached.
            DestroyImmediate(verticalLayoutGroup);
        }

        // These settings are applied only when the group is created, so repeated calls in the same
        // orientation change nothing.
        if (horizontalLayoutGroup == null)
        {
            horizontalLayoutGroup = contentGameObject.AddComponent<HorizontalLayoutGroup>();
            horizontalLayoutGroup.childAlignment = TextAnchor.UpperCenter;
            horizontalLayoutGroup.spacing = 35;
            horizontalLayoutGroup.childForceExpandHeight = true;
            horizontalLayoutGroup.childControlHeight = true;
            horizontalLayoutGroup.childForceExpandWidth = false;
            horizontalLayoutGroup.childControlWidth = false;
            // In landscape the 110 bottom padding sits on the player panel and the shop content
            // gets none; portrait reverses this.
            playerPanelLayoutGroup.spacing = 35;
            shopContent.padding.bottom = 0;
            playerPanel.padding.bottom = 110;
            playerPanelElement.preferredWidth = 380;
        }
    }

    public void SwitchToPortrait()
    {
        if (horizontalLayoutGroup != null)
        {
            DestroyImmediate(horizontalLayoutGroup);
        }

        if (verticalLayoutGroup == null)
        {
            // The vertical group is set up with the same alignment and child control as the
            // landscape group, but with 10 spacing instead of 35.
            verticalLayoutGroup = contentGameObject.AddComponent<VerticalLayoutGroup>();
            verticalLayoutGroup.spacing = 10;
            verticalLayoutGroup.childAlignment = TextAnchor.UpperCenter;
            verticalLayoutGroup.childForceExpandHeight = true;
            verticalLayoutGroup.childControlHeight = true;
            verticalLayoutGroup.childForceExpandWidth = false;
            verticalLayoutGroup.childControlWidth = false;

            verticalLayoutGroup.spacing = 10;
            // Only portrait sets this preferred height; landscape does not set it.
            playerContent.preferredHeight = 600;
            playerPanel.padding.bottom = 0;
            playerPanelElement.preferredWidth = 400;
            shopContent.padding.bottom = 110;
            playerPanelLayoutGroup.spacing = 10;
        }
    }
    #endregion

    #region OVERRIDES
    /// <summary>
    /// Gets type of the screen.
    /// </summary>
    /// <returns>Screen type.</returns>
    public override ScreenType GetScreenType()
    {
        return ScreenType.Shop;
    }

    /// <summary>
    /// Updates displayed data according to change of Player, Level or other objects.
    /// </summary>
    public override void UpdateData()
    {
        // The shop view and the highlight view share the same shop inventory owner.
        shopInventoryUI.SetOwner(shopInventory);
        playerInventoryUI.SetOwner(GameManager.Instance.ActivePlayer.inventory);
        highlightInventoryUI.SetOwner(shopInventory);
        playerInventoryUI.UpdateInventory(false);
        shopInventoryUI.UpdateInventory(false);
        highlightInventoryUI.UpdateInventory(false);
    }

    /// <summary>
    /// Updates UI texts with translations according to current language.
    /// </summary>
    public override void UpdateLanguage()
    {
        playerInventoryUI.UpdateLanguage();
        shopInventoryUI.UpdateLanguage();
        highlightInventoryUI.UpdateLanguage();
        backButtonText.text = LanguageManager.Instance.GetTextValue("BACK");
        youText.text = LanguageManager.Instance.GetTextValue("PLAYER");
        shopText.text = LanguageManager.Instance.GetTextValue("SHOP");
        bestOfferText.text = LanguageManager.Instance.GetTextValue("SHOP_BEST_OFFER");
    }
    #endregion

    /// <summary>
    /// Returns to the level scren.
    /// </summary>
    public void Back()
    {
        // The static shop reference is cleared before switching screens, so the next shop visit
        // needs a fresh assignment.
        shopInventory = null;
        UIManager.Instance.SetScreen(ScreenType.GameLevel);
    }
}
