/*
 * Drives a character's on-screen look in battle: body-part sprites, equipment images, animator
 * triggers, a scaled health bar, floating texts and three popups for stats, targeting and used
 * items. Init binds the visuals to a Character, creates each popup once and reuses it on later
 * calls, sets facing, and leaves everything hidden until ToggleVisuals(true). Awake must run
 * before EquipArmor, because it records the starting sprites that armor falls back to. Health-bar
 * and popup methods read the owner set by Init, so Init must come first.
 */
using UnityEngine;
using SmartLocalization;

public class CharacterVisuals : MonoBehaviour
{
    [SerializeField] private GameObject healthBarHolder = null;
    [SerializeField] private GameObject healthBar = null;
    [SerializeField] private Animator animator = null;
    [SerializeField] private SpriteRenderer weaponRenderer = null;
    [SerializeField] private SpriteRenderer headRenderer = null;
    [SerializeField] private SpriteRenderer bodyRenderer = null;
    [SerializeField] private SpriteRenderer legsRenderer = null;
    [SerializeField] private SpriteRenderer handsRenderer = null;

    /// <summary>
    /// Head, body and legs sprites as set on the renderers at Awake, in that order, so removing
    /// armor restores the bare look.
    /// </summary>
    private Sprite[] defaultArmorSprites = null;
    /// <summary>
    /// Copied from owner.IsPlayer in Init; it flips the colour of damage and miss texts.
    /// </summary>
    private bool playerVisuals = false;
    private BattleStatsPopup statsPopup = null;
    private SelectTargetPopup targetPopup = null;
    private Character owner = null;
    private BattleItemPopup battleItemPopup = null;

    private void Awake()
    {
        defaultArmorSprites = new Sprite[] { headRenderer.sprite, bodyRenderer.sprite, legsRenderer.sprite };
    }

    public void Init(Character owner)
    {
        this.owner = owner;
        iTween.Init(gameObject);

        // Popups persist across repeated Init calls; on reuse only the stats popup is rebound to
        // the new owner.
        if (statsPopup == null) {
            statsPopup = Instantiate(PrefabManager.Instance.statsPopupPrefab).GetComponent<BattleStatsPopup>();
            statsPopup.Init(owner);
            statsPopup.UpdatePosition();
        } else {
            statsPopup.Init(owner);
        }

        // Only hostile owners get a target popup; for other characters it stays null, and the
        // target methods then do nothing.
        if (targetPopup == null && owner.IsHostile)
        {
            targetPopup = Instantiate(PrefabManager.Instance.targetPopupPrefab).GetComponent<SelectTargetPopup>();
            // make ui and popup child of the character so that the positioning in iso space remains intact
            targetPopup.transform.SetParent(transform);
            // make parent free again so that scaling with orientation does not mess up the targeting popup
            targetPopup.transform.localPosition = new Vector3(0f, 10f);
            // Passing true keeps the world position worked out under this transform while the
            // popup moves under the owner.
            targetPopup.transform.SetParent(owner.transform, true);
        }

        if (battleItemPopup == null) {
            battleItemPopup = Instantiate(PrefabManager.Instance.battleItemPrefab).GetComponent<BattleItemPopup>();
            battleItemPopup.Hide();
            battleItemPopup.transform.SetParent(transform);
            // The item popup stays under this transform, 12 units up, so it flips with the
            // character's facing.
            battleItemPopup.transform.localPosition = new Vector3(0f, 12f);
        }

        UpdateOrientation(owner.RoomOrientation);

        playerVisuals = owner.IsPlayer;

        // Start hidden; battle code shows the visuals later with ToggleVisuals(true).
        ToggleVisuals(false);
    }

    public void EquipWeapon(EquipmentCardInfo equipmentCard)
    {
        if (equipmentCard == null) {
            weaponRenderer.sprite = null;
        } else {
            // A weapon card with no world images clears the weapon sprite instead of failing.
            weaponRenderer.sprite = equipmentCard.worldImages.Length > 0 ? equipmentCard.worldImages[0] : null;
        }
    }

    public void EquipArmor(EquipmentCardInfo equipmentCard)
    {
        if (equipmentCard == null) {
            headRenderer.sprite = defaultArmorSprites[0];
            bodyRenderer.sprite = defaultArmorSprites[1];
            legsRenderer.sprite = defaultArmorSprites[2];
        } else {
            // Each slot falls back on its own. For example, a card with two images, or with null
            // in slot 2, still shows the default legs.
            headRenderer.sprite = equipmentCard.worldImages.Length > 0 && equipmentCard.worldImages[0] != null ? equipmentCard.worldImages[0] : defaultArmorSprites[0];
            bodyRenderer.sprite = equipmentCard.worldImages.Length > 1 && equipmentCard.worldImages[1] != null ? equipmentCard.worldImages[1] : defaultArmorSprites[1];
            legsRenderer.sprite = equipmentCard.worldImages.Length > 2 && equipmentCard.worldImages[2] != null ? equipmentCard.worldImages[2] : defaultArmorSprites[2];
        }
    }

    public void UpdateOrientation(Direction orientation)
    {
        // Mirroring on x flips every child renderer, so facing Right shows the sprites reversed.
        transform.localScale = new Vector3(orientation == Direction.Right ? -1f : 1f, 1f, 1f);
        if (targetPopup != null)
            targetPopup.transform.localScale = new Vector3(orientation == Direction.Right ? -0.2f : 0.2f, 0.2f, 0.2f); // Scales back to its default scale
    }

    public void ShowMessage(string message, bool isPositive = false, float delay = 0f, int layer = 0)
    {
        // Even a zero delay goes through DelayFunction, so the text is spawned by that helper
        // rather than inside this call.
        GameManager.Instance.DelayFunction(() => SpawnMessage(message, isPositive, layer), delay);
    }

    private void SpawnMessage(string message, bool isPositive = false, int layer = 0)
    {
        VisualsText visualsText = Instantiate(PrefabManager.Instance.visualsTextPrefab).GetComponent<VisualsText>();
        // False keeps the text's own local offset relative to the character instead of its prefab
        // world position.
        visualsText.transform.SetParent(transform, false);
        visualsText.Init(message, isPositive, layer);
    }

    public void ToggleVisuals(bool active, bool isSoft = false)
    {
        // Position the stats popup before showing it so it does not appear at an old spot.
        if (active) { statsPopup.UpdatePosition(); }
        healthBarHolder.SetActive(active);
        ToggleStatsPopup(active, isSoft);
        ToggleTargetPopup(active, isSoft); 
    }

    #region Target

    public void ToggleTargetPopup(bool active, bool isSoft = false)
    {
        if (targetPopup != null)
        {
            if (active) { targetPopup.Show(isSoft); }
            else { targetPopup.Hide(isSoft); }
        }
    }

    public void SetTarget(TargetType target)
    {
        if (targetPopup != null)
        {
            targetPopup.SetTarget(target);
        }
    }

    #endregion
    #region Stats

    private void ToggleStatsPopup(bool active, bool isSoft = false)
    {
        // This relies on Init having created statsPopup.
        if (active) { statsPopup.Show(isSoft); }
        else { statsPopup.Hide(isSoft); }
    }

    public void UpdateStatsPopup()
    {
        // Skips hidden popups so they are only repositioned and refreshed while on screen.
        if (statsPopup != null && statsPopup.isActiveAndEnabled)
        {
            statsPopup.UpdatePosition();
            statsPopup.UpdateData();
        }
    }

    #endregion
    #region Health Bar

    public void UpdateHealthBar(bool animate = false)
    {
        // Clamped to 0..1, so health above the maximum still shows a full bar and negative health
        // shows an empty one.
        float value = Mathf.Clamp(owner.Health / owner.MaxHealth, 0f, 1f);
        UpdateHealthBar(value, animate);
    }

    private void UpdateHealthBar(float value, bool animate = false)
    {
        // Only the x scale changes, so the bar shrinks in width. The animated version eases there
        // over 0.35 seconds.
        if (animate) { iTween.ScaleTo(healthBar, iTween.Hash("scale", new Vector3(value, 1f, 1f), "time", 0.35f, "easeType", iTween.EaseType.easeOutQuad)); }
        else { healthBar.transform.localScale = new Vector3(value, 1f, 1f); }
    }

    #endregion
    #region Character Animations

    public void ShowDeath(System.Action callback)
    {
        // If the animator is not ready yet, the trigger is deferred through DelayFunction. The 1.5
        // s callback delay then counts from the deferred trigger.
        if (!animator.isInitialized) 
        {
            GameManager.Instance.DelayFunction(() => {
                animator.SetTrigger("die");
                GameManager.Instance.DelayFunction(callback, 1.5f);
            });
            return;
        }
        animator.SetTrigger("die");
        GameManager.Instance.DelayFunction(callback, 1.5f);
    }

    public void ShowStun()
    {
        // This flag stays set until ShowIdle, ShowAttack or ResetToIdle clears it.
        animator.SetBool("isStunned", true);

        animator.SetTrigger("stun");
    }

    public void ShowIdle()
    {
        animator.SetBool("isStunned", false);
        animator.SetTrigger("idle");
    }

    public void ShowSpawn()
    {
        // Clear the flag and jump straight into the spawn state with no blend.
        animator.SetBool("isSpawned", false);
        animator.CrossFade("spawn", 0f);
    }

    public void ShowSwitch(float resetDelay)
    {
        animator.SetTrigger("switch");
        GameManager.Instance.DelayFunction(ResetToIdle, resetDelay);
    }

    public void ShowPunch()
    {
        animator.SetTrigger("punch");
    }

    public void ToggleHighlight(bool isOn)
    {
        // Disabling the animator freezes the current pose while highlighted. Every part, including
        // hands and weapon, is tinted light grey, and turning it off restores white.
        animator.enabled = !isOn;
        legsRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        headRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        handsRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        bodyRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
        weaponRenderer.color = isOn ? new Color(0.8235294f, 0.8235294f, 0.8235294f) : Color.white;
    }

    public void ShowAttack(TargetType type = TargetType.Body)
    {
        animator.SetBool("isStunned", false);
        // Head and Legs get their own triggers; any other target, Body by default, uses the plain
        // attack.
        if (type == TargetType.Head)
        {
            animator.SetTrigger("headshot");
        }
        else if (type == TargetType.Legs)
        {
            animator.SetTrigger("legshot");
        }
        else
        {
            animator.SetTrigger("attack");
        }
    }

    public void ShowRetreat()
    {
        animator.SetTrigger("retreat");
    }

    public void ShowTakeDamage()
    {
        // If the hit animation is already playing, snap to idle first so the new trigger replays
        // it from the start.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName("take damage"))
        {
            animator.SetTrigger("take damage");
        }
        else
        {
            animator.CrossFade("idle", 0f);
            animator.SetTrigger("take damage");
        }
    }

    public void ShowDamage(float damage, System.Action callback)
    {
        // The bar previews health after the damage, based on the current Health. For example,
        // Health 30, damage 10 and MaxHealth 40 give (30-10)/40 = 0.5.
        UpdateHealthBar(Mathf.Clamp((owner.Health - damage) / owner.MaxHealth, 0f, 1f), true);
        // Damage text counts as positive when it lands on a non-player character.
        ShowMessage(damage.ToString(), !playerVisuals);

        ShowTakeDamage();
        // The callback runs before the stats refresh, so the popup shows whatever the callback
        // changed.
        callback?.Invoke();
        UpdateStatsPopup();
    }


    public void ShowMiss(float delay)
    {
        // A miss is shown as positive on the player's own visuals, since the player avoided the
        // hit.
        ShowMessage(LanguageManager.Instance.GetTextValue("MISS"), playerVisuals, delay);
    }

    public void ShowRoar()
    {
        animator.SetTrigger("action");
    }

    public void ShowItem(Card card)
    {
        animator.SetTrigger("action");
        battleItemPopup.ShowBattleItem(card);
    }

    public void ResetToIdle()
    {
        animator.SetBool("isStunned", false);
        // Zero-length crossfade jumps to idle at once and clears any stun pose.
        animator.CrossFade("idle", 0f);
    }

    #endregion
    #region Shaders

    public void ToggleGrayscale(bool isOn)
    {
        // Every part swaps between the two shared materials on GameManager; nothing here creates
        // its own material.
        weaponRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        bodyRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        legsRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        headRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
        handsRenderer.material = isOn ? GameManager.Instance.grayscaleMaterial : GameManager.Instance.colorfulMaterial;
    }

    #endregion
}
