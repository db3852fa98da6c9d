/*
 * Gives a room item a used or unused state. A click outside battle hands Use to the input
 * controller, and Use marks the item used and swaps every renderer to the used sprite. Update
 * pulses brightness while the item is accessible and can still be used. SetState and
 * CreateSnapshot carry the used flag through the inherited data object, so a restored item shows
 * its used sprite again. Subclasses override Use and call base.Use to get this marking.
 */
using DarkTonic.MasterAudio;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Item which activated by player once and stay in idle mode until next player's visit of the room.
/// </summary>
public class ActiveItem : Item
{
    [SerializeField]
    protected Sprite usedImage = null;
    [SerializeField]
    protected bool infiniteUse = false;
    [SerializeField]
    protected SoundEntity OnUseSound;

    protected bool isUsed = false;

    /// <summary>
    /// PingPong(time, 1) runs 0 to 1 and back every two seconds, so brightness falls from 1 to
    /// about 0.725 and rises again.
    /// </summary>
    private float time;
    /// <summary>
    /// Set while glowing so the colours are reset to white once, on the first frame after the glow
    /// conditions stop holding.
    /// </summary>
    private bool isDirty = false;

    public override void SetState(IData _data) {
        base.SetState(_data);

        if (data.isUsed) {
            isUsed = true;
            if (usedImage != null) {
                foreach (SpriteRenderer sr in spriteRenderers) {
                    sr.sprite = usedImage;
                }
            }
        }
    }

    /// <summary>
    /// Save the state of item into a data struct, and store it in data variable.
    /// </summary>
    public override void CreateSnapshot() {
        base.CreateSnapshot();

        data.isUsed = isUsed;
    }

    private void OnClick() {
        if (GameManager.Instance.IsInBattle) return;
        InputController.Instance.RegisterOnClickAction(Use);
    }

    private void Update() {
        if (Settings.GlowActiveItems && accessibleByPlayer && (!isUsed || infiniteUse) && !GameManager.Instance.IsInBattle) {
            // glow lamellas
            isDirty = true;
            time += Time.deltaTime;
            foreach (SpriteRenderer sr in spriteRenderers) {
                sr.color = Color.HSVToRGB(0, 0, Mathf.Lerp(1, 0.7254902f, Mathf.PingPong(time, 1f)));
            }
        }
        else if (isDirty) {
            foreach (SpriteRenderer sr in spriteRenderers) {
                sr.color = Color.white;
            }
            time = 0f;
            isDirty = false;
        }
    }

    public override bool IsActive => true;

    protected virtual void Use() {
        // The sound plays only when the item was not used yet and an audio source is present.
        if (!isUsed && audioSource != null)
            SoundManager.Play(OnUseSound);
        isUsed = true;
        if (usedImage != null) {
            foreach (SpriteRenderer sr in spriteRenderers) {
                sr.sprite = usedImage;
            }
        }
    }
}
